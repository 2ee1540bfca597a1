// Stand-in for Unity's animation module: humanoid bone lookup through an avatar's bone map, kept human poses and parameters; nothing is animated or retargeted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }

    public struct HumanBone
    {
        public string humanName;
        public string boneName;
    }

    public struct HumanDescription
    {
        public HumanBone[] human;
    }

    // Maps HumanBodyBones names (spaces ignored) to the names of transforms in the rig.
    public class Avatar : Object
    {
        internal readonly Dictionary<HumanBodyBones, string> bones = new Dictionary<HumanBodyBones, string>();
        public bool isHuman { get; internal set; }
        public bool isValid { get; internal set; }
    }

    public static class AvatarBuilder
    {
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription)
        {
            // isValid and isHuman are set true whatever bones are given, and names that do not
            // parse are skipped silently; Unity checks the description and can return an avatar
            // that is not valid.
            var avatar = new Avatar { name = go.name, isValid = true, isHuman = true };
            foreach (var b in humanDescription.human ?? new HumanBone[0])
            {
                if (Enum.TryParse((b.humanName ?? "").Replace(" ", ""), out HumanBodyBones bone) && bone != HumanBodyBones.LastBone)
                {
                    avatar.bones[bone] = b.boneName;
                }
            }
            return avatar;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public Avatar avatar;
        public float speed = 1f;

        public bool isHuman => avatar != null && avatar.isHuman;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (!isHuman || !avatar.bones.TryGetValue(humanBoneId, out var boneName))
            {
                return null;
            }
            return Find(transform, boneName);
        }

        static Transform Find(Transform t, string name)
        {
            if (t.name == name)
            {
                return t;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                var found = Find(t.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Any name is stored here, and an unset or wrongly typed name reads as false or 0; Unity
        /// only sets parameters defined in the controller and warns on other names.
        /// </summary>
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
    }

    public struct HumanPose
    {
        public Vector3 bodyPosition;
        public Quaternion bodyRotation;
        public float[] muscles;
    }

    // Keeps the last pose set; a new handler starts at the rest pose.
    public class HumanPoseHandler : IDisposable
    {
        Vector3 _position;
        Quaternion _rotation = Quaternion.identity;
        readonly float[] _muscles = new float[HumanTrait.MuscleCount];

        /// <summary>
        /// avatar and root are ignored, and no transform is read or moved; Unity's GetHumanPose
        /// reads the pose from the hierarchy under root, and SetHumanPose moves those transforms.
        /// </summary>
        public HumanPoseHandler(Avatar avatar, Transform root)
        {
        }

        public void GetHumanPose(ref HumanPose humanPose)
        {
            humanPose.bodyPosition = _position;
            humanPose.bodyRotation = _rotation;
            if (humanPose.muscles == null || humanPose.muscles.Length != _muscles.Length)
            {
                humanPose.muscles = new float[_muscles.Length];
            }
            Array.Copy(_muscles, humanPose.muscles, _muscles.Length);
        }

        public void SetHumanPose(ref HumanPose humanPose)
        {
            _position = humanPose.bodyPosition;
            _rotation = humanPose.bodyRotation;
            if (humanPose.muscles != null)
            {
                Array.Copy(humanPose.muscles, _muscles, Math.Min(_muscles.Length, humanPose.muscles.Length));
            }
        }

        public void Dispose()
        {
        }
    }

    public static class HumanTrait
    {
        static readonly string[] _muscleNames = BuildMuscleNames();

        public static int MuscleCount => _muscleNames.Length;
        public static string[] MuscleName => (string[])_muscleNames.Clone();

        static string[] BuildMuscleNames()
        {
            var n = new List<string>();
            foreach (var part in new[] { "Spine", "Chest", "UpperChest" })
            {
                n.AddRange(new[] { part + " Front-Back", part + " Left-Right", part + " Twist Left-Right" });
            }
            foreach (var part in new[] { "Neck", "Head" })
            {
                n.AddRange(new[] { part + " Nod Down-Up", part + " Tilt Left-Right", part + " Turn Left-Right" });
            }
            n.AddRange(new[] { "Left Eye Down-Up", "Left Eye In-Out", "Right Eye Down-Up", "Right Eye In-Out", "Jaw Close", "Jaw Left-Right" });
            foreach (var side in new[] { "Left", "Right" })
            {
                n.AddRange(new[] { side + " Upper Leg Front-Back", side + " Upper Leg In-Out", side + " Upper Leg Twist In-Out", side + " Lower Leg Stretch",
                    side + " Lower Leg Twist In-Out", side + " Foot Up-Down", side + " Foot Twist In-Out", side + " Toes Up-Down" });
            }
            foreach (var side in new[] { "Left", "Right" })
            {
                n.AddRange(new[] { side + " Shoulder Down-Up", side + " Shoulder Front-Back", side + " Arm Down-Up", side + " Arm Front-Back",
                    side + " Arm Twist In-Out", side + " Forearm Stretch", side + " Forearm Twist In-Out", side + " Hand Down-Up", side + " Hand In-Out" });
            }
            foreach (var side in new[] { "Left", "Right" })
            {
                foreach (var finger in new[] { "Thumb", "Index", "Middle", "Ring", "Little" })
                {
                    var f = side + " " + finger;
                    n.AddRange(new[] { f + " 1 Stretched", f + " Spread", f + " 2 Stretched", f + " 3 Stretched" });
                }
            }
            return n.ToArray();
        }
    }

    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
    }

    // Legacy Animation component: remembers which clip was asked for; plays nothing.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        string _playing;
        /// <summary>
        /// This stays true until Stop is called; in Unity it turns false once the clip has
        /// finished.
        /// </summary>
        public bool isPlaying => _playing != null;

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        /// <summary>
        /// Any name succeeds and returns true; Unity returns false when the component has no clip
        /// of that name.
        /// </summary>
        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }

        public void Stop()
        {
            _playing = null;
        }
    }
}
