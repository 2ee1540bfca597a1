/*
 * Drop target that unpairs a hierarchy row: dropping a child row's object here removes its element
 * from its parent.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI.Panels.StudioEvents;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyUnpairEntry : MonoBehaviour, IHandleDrop
    {
        public bool AllowDrop(GameObject gameObject)
        {
            // Only a dragged object that carries a wrapper entry with a parent can be dropped
            // here.
            var toRemove = gameObject.GetComponentPerformance<HierarchyWrapperRowEntry>();
            return toRemove != null && toRemove.Value.Parent != null;
        }

        public void PrepareForDrop(GameObject gameObject)
        {
        }

        public void StopPrepareForDrop(GameObject gameObject)
        {
        }

        public void HandleDrop(GameObject gameObject)
        {
            var toRemove = gameObject.GetComponentPerformance<HierarchyWrapperRowEntry>();
            if (toRemove != null)
            {
                // Parent is not checked here, so this call expects the parented entry that
                // AllowDrop accepts.
                toRemove.Value.Parent.RemoveChild(toRemove.Value.Element);
            }
        }

        GameObject IHandleDrop.gameObject => gameObject;
    }
}
