/*
 * Lazily walks a Transform tree depth-first and yields one entry per visited node. Subclasses
 * choose the entry type through CreateEntry and decide through UseEntry whether a node yields.
 * HierarchyEnumerator simply yields the transforms themselves. Each GetEnumerator call walks the
 * live hierarchy again, so changes made between enumerations are picked up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio
{
    public class HierarchyEnumerator : HierarchyEnumeratorBase<Transform>
    {
        public HierarchyEnumerator(Transform root, List<Transform> ignore, int level = 0, bool onlyActive = false) :
            base(root, ignore, level, onlyActive)
        {
        }

        protected override Transform CreateEntry(Transform parent, Transform trans, int level)
        {
            return trans;
        }
    }

    public abstract class HierarchyEnumeratorBase<T> : IEnumerable<T>
    {
        protected readonly Transform root;
        /// <summary>
        /// Must not be null, because every visited node is checked against it with Contains.
        /// </summary>
        private readonly List<Transform> ignore;
        private int searchLevel;
        private bool onlyActiveObjects;

        public HierarchyEnumeratorBase(Transform root, List<Transform> ignore, int level = 0, bool onlyActive = false)
        {
            this.root = root;
            this.ignore = ignore;
            this.searchLevel = level;
            // A level of 0 means no depth limit. With level 1, the root (depth 0) and its direct
            // children are yielded, but grandchildren are not.
            if (searchLevel == 0) searchLevel = 99999;
            this.onlyActiveObjects = onlyActive;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var val in ChildEnum(default(T), root))
            {
                yield return val;
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk. A transform in ignore, or (when onlyActive is set) one whose
        /// GameObject is inactive by activeSelf, is skipped together with its whole subtree.
        /// </summary>
        private IEnumerable<T> ChildEnum(T parent, Transform trans, int level = 0)
        {
            if (ignore.Contains(trans)) yield break;
            if (onlyActiveObjects && !trans.gameObject.activeSelf) yield break;

            // When UseEntry rejects a node, its children receive default(T) as their parent rather
            // than any ancestor's entry.
            var futureParent = default(T);
            if (UseEntry(trans, level))
            {
                futureParent = CreateEntry(parent, trans, level);
                yield return futureParent;
            }

            // The depth check comes after yielding, so nodes at exactly searchLevel are still
            // returned but their children are never visited.
            if (level + 1 > searchLevel) yield break;

            for (int i = 0; i < trans.childCount; i++)
            {
                foreach (var val in ChildEnum(futureParent, trans.GetChild(i), level + 1))
                {
                    yield return val;
                }
            }
        }

        protected abstract T CreateEntry(T parent, Transform trans, int level);

        protected virtual bool UseEntry(Transform trans, int level)
        {
            return true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
