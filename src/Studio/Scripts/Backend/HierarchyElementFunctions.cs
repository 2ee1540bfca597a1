/*
 * Finds the hierarchy element exposed by the caller's parents and either detaches it from its
 * parent or empties its children.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix;
using UnityEngine;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "HierarchyFunctions.asset", menuName = "Studio/Backend/Hierarchy Functions")]
    public class HierarchyElementFunctions : ScriptableObject
    {
        public void RemoveFromParent(GameObject caller)
        {
            if (caller.GetComponentInParentPerformance<IHaveHierarchyElement>()?.HierarchyElement is {} element)
            {
                // An element without a parent is left in place.
                element.Parent?.RemoveChild(element);
            }
        }

        public void ClearAllChildren(GameObject caller)
        {
            if (caller.GetComponentInParentPerformance<IHaveHierarchyElement>()?.HierarchyElement is { } element)
            {
                element.ClearChildren();
            }
            else
            {
                // RemoveFromParent does nothing for such a caller, but this path logs an error.
                Debug.LogError("Invalid caller, expected IHaveHierarchyElement caller");
            }
        }
    }
}
