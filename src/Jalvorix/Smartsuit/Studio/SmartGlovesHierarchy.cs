/*
 * Adds hierarchy members to two partial classes. The gloves take children through the shared
 * default helper, and the dummy body's label uses its selectable position and element colour.
 */
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;
using Studio.Scripts.Definitions.Valuables;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class SmartGloves
    {
        public void AddChild(IHierarchyElement element) => HierarchyExtensions.AddChildDefault(this, element);
    }

    public partial class SmartGlovesDummyBody
    {
        public Vector3 LabelPosition => SelectablePosition;

        public Color LabelColor => ElementColor;
    }
}
