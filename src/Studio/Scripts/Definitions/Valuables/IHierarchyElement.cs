/*
 * A hierarchy node with a name, colour, uid, settable parent and a HierarchyDataSource of
 * children. It has calls to add, remove or clear children and to ask whether a given element may
 * become a child. Because HierarchyDataSource removes and looks up by ElementUid, Children treats
 * elements that share a uid as one.
 */
using System.Security.Principal;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;

namespace Studio.Scripts.Definitions.Valuables
{
    public interface IHierarchyElement: IValuable, IControlDrag
    {
        string ElementName { get; }
        IHierarchyElement Parent { get; set; }
        HierarchyDataSource Children { get; }
        void AddChild(IHierarchyElement element);
        void RemoveChild(IHierarchyElement element);
        void ClearChildren();
        bool AcceptsChild(IHierarchyElement element);
        bool CanBeChild { get; }
        Color ElementColor { get; }
        string ElementUid { get; }
    }
}
