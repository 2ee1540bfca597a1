/*
 * Snapshots the local position, rotation and scale of an avatar root and of every transform
 * beneath it at construction; RestoreTPose writes those snapshots back through the same tree.
 * Restoring expects the same hierarchy: a transform added after construction has no entry, and the
 * dictionary lookup throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal class AvatarTPose
    {
        private Transform avatarRoot;

        private Dictionary<Transform, TPoseTransform> transformTPoses = new Dictionary<Transform, TPoseTransform>();

        public AvatarTPose(Transform avatarRoot)
        {
            this.avatarRoot = avatarRoot;
            RecordTPose(avatarRoot);
        }

        /// <summary>
        /// Depth-first walk. The recorded pose is whatever the hierarchy holds when the constructor
        /// runs.
        /// </summary>
        private void RecordTPose(Transform transform)
        {
            transformTPoses.Add(transform, new TPoseTransform(transform));
            for (var i = 0; i < transform.childCount; i++)
            {
                RecordTPose(transform.GetChild(i));
            }
        }

        public void RestoreTPose()
        {
            RestoreTPose(avatarRoot);
        }

        private void RestoreTPose(Transform transform)
        {
            // The values are local, so each transform is restored relative to its parent.
            transform.localPosition = transformTPoses[transform].position;
            transform.localRotation = transformTPoses[transform].rotation;
            transform.localScale = transformTPoses[transform].scale;

            for (var i = 0; i < transform.childCount; i++)
            {
                RestoreTPose(transform.GetChild(i));
            }
        }

        private struct TPoseTransform
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;

            public TPoseTransform(Transform transform)
            {
                this.position = transform.localPosition;
                this.rotation = transform.localRotation;
                this.scale = transform.localScale;
            }
        }
    }
}
