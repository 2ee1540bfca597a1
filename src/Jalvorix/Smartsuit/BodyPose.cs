using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// A pose of the body's bones as world rotations, in the order of BoneMapping.Bones, with the
    /// body's forward direction and the hip position.
    /// </summary>
    public class BodyPose
    {
        public string name;
        public Quaternion[] rotation = new Quaternion[0];
        public Vector3 forward = Vector3.forward;
        public Vector3 hip;

        /// <summary>
        /// Resizes the pose; every rotation starts as identity.
        /// </summary>
        public int Length
        {
            get { return rotation.Length; }
            set
            {
                rotation = new Quaternion[value];
                for (int i = 0; i < value; i++)
                {
                    rotation[i] = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Takes the bones' current world rotations; a missing bone keeps identity.
        /// </summary>
        public void store(Transform[] bones)
        {
            Length = bones.Length;
            for (int i = 0; i < bones.Length; i++)
            {
                if (bones[i] != null)
                {
                    rotation[i] = bones[i].rotation;
                }
            }
            if (bones.Length > 0 && bones[0] != null)
            {
                hip = bones[0].position;
            }
        }

        public void applyPoseTo(Transform[] bones)
        {
            for (int i = 0; i < bones.Length && i < rotation.Length; i++)
            {
                if (bones[i] != null)
                {
                    bones[i].rotation = rotation[i];
                }
            }
        }

        /// <summary>
        /// The rotation that takes each bone of the other pose to this one, so that
        /// other.rotation[i] * offset[i] == rotation[i]. Bones the other pose lacks take this
        /// pose's rotation as their offset.
        /// </summary>
        public Quaternion[] ExtractRotationOffsets(BodyPose other)
        {
            var offsets = new Quaternion[rotation.Length];
            for (int i = 0; i < rotation.Length; i++)
            {
                Quaternion from = i < other.rotation.Length ? other.rotation[i] : Quaternion.identity;
                offsets[i] = Quaternion.Inverse(from) * rotation[i];
            }
            return offsets;
        }
    }
}
