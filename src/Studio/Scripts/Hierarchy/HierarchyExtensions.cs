/*
 * Supplies default parent-child bookkeeping for IHierarchyElement implementations. Adding detaches
 * the element from its old parent before placing it under the new owner. Removing clears Parent
 * only when the element really was a child. Clearing removes each child through owner.RemoveChild.
 * The root helpers climb Parent links to the topmost ancestor.
 */
using Studio.Scripts.Definitions.Valuables;
using System.Collections.Generic;

namespace Studio.Scripts.Hierarchy
{
    public static class HierarchyExtensions
    {
        public static void AddChildDefault(this IHierarchyElement owner, IHierarchyElement element)
        {
            // When the owner refuses the child, nothing changes and the element keeps its old
            // parent.
            if (owner.AcceptsChild(element))
            {
                if (element.Parent != null)
                {
                    element.Parent.RemoveChild(element); // Unregister from current parent first
                }

                owner.Children.AddAndWrap(element); // Register to local parent
                element.Parent = owner; // Set new parent
            }
        }

        public static void RemoveChildDefault(this IHierarchyElement owner, IHierarchyElement element)
        {
            if (owner.Children.ContainsWrapped(element))
            {
                owner.Children.RemoveWrapped(element);
                element.Parent = null;
            }
        }

        public static void ClearChildrenDefault(this IHierarchyElement owner)
        {
            // The children are copied first because RemoveChild changes Children while they are
            // being visited.
            new List<IHierarchyElement>(owner.Children.DataList).ForeachAct(owner.RemoveChild);
        }

        public static IHierarchyElement HierarchyRoot(this IHierarchyElement owner)
        {
            IHierarchyElement temp = owner;
            while (temp.Parent != null)
            {
                temp = temp.Parent;
            }

            return temp;
        }

        /// <summary>
        /// For a chain A above B above C, C gives A while A itself gives null, unlike
        /// HierarchyRoot.
        /// </summary>
        public static IHierarchyElement HierarchyRootExcludeSelf(this IHierarchyElement owner)
        {
            if (owner.Parent == null)
                return null;

            return owner.Parent.HierarchyRootRecursive();
        }

        /// <summary>
        /// Returns the topmost ancestor, the same as HierarchyRoot, found by recursion.
        /// </summary>
        public static IHierarchyElement HierarchyRootRecursive(this IHierarchyElement owner)
        {
            if (owner.Parent == null)
                return owner;

            return owner.Parent.HierarchyRootRecursive();
        }
    }
}
