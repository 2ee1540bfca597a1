/*
 * Builds TransformRelative records that link each walked transform to the record of its parent. It
 * can optionally drop the root and promote the root's direct children to roots.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio
{
    public class HierarchyRelativeEnumerator : HierarchyEnumeratorBase<TransformRelative>
    {
        private readonly bool ignoreRoot;

        public HierarchyRelativeEnumerator(Transform root, List<Transform> ignore, int level = 0, bool onlyActive = false,
            bool ignoreRoot = false) : base(root, ignore, level, onlyActive)
        {
            this.ignoreRoot = ignoreRoot;
        }

        protected override TransformRelative CreateEntry(TransformRelative parent, Transform trans, int level)
        {
            // The root record has no parent and bone type NONE, while every other record gets
            // LIMP.
            if (trans == root)
            {
                return new TransformRelative() {
                    transform = trans, isRoot = true, parent = null, boneType = CloneExporter.BoneType.NONE
                };
            }

            // With ignoreRoot set, UseEntry skips the root, so its children would receive a null
            // parent anyway; this branch also marks them isRoot.
            if (ignoreRoot && trans.parent == root)
            {
                return new TransformRelative()
                {
                    transform = trans, isRoot = true, parent = null, boneType = CloneExporter.BoneType.LIMP
                };
            }

            return new TransformRelative()
            {
                transform = trans, isRoot = false, parent = parent, boneType = CloneExporter.BoneType.LIMP
            };
        }

        protected override bool UseEntry(Transform trans, int level)
        {
            if (ignoreRoot && trans == root)
                return false;
            return true;
        }
    }

    public class HierarchyRelativeHumanoidEnumerator
    {
        public HierarchyRelativeHumanoidEnumerator()
        {
        }
    }

    /// <summary>
    /// One node of the walk: parent is the record built for the transform's parent, or null for
    /// roots.
    /// </summary>
    public class TransformRelative
    {
        public Transform transform;
        public bool isRoot;
        public TransformRelative parent;
        public CloneExporter.BoneType boneType;
    }
}
