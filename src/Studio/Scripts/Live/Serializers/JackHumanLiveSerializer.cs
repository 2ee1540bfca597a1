using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// Streams every forwarded actor as a human: one 4096-byte type 1 frame per actor, live actors
    /// first, with every field big-endian.
    /// </summary>
    public class JackHumanLiveSerializer : JackLiveSerializer
    {
        /// <summary>
        /// Bones after the hips, in the order they follow in a frame, each with its conversion to
        /// Jack's axes. Lower bones of a limb take the conversion of the limb's first bone.
        /// </summary>
        private static readonly (HumanBodyBones bone, Func<Quaternion, Quaternion> toJack)[] Joints =
        {
            (HumanBodyBones.Spine, LiveFrameExtensions.ToJackSpine),
            (HumanBodyBones.Chest, LiveFrameExtensions.ToJackSpine),
            (HumanBodyBones.Neck, LiveFrameExtensions.ToJackSpine),
            (HumanBodyBones.Head, LiveFrameExtensions.ToJackSpine),
            (HumanBodyBones.LeftShoulder, LiveFrameExtensions.ToJackLeftShoulder),
            (HumanBodyBones.LeftUpperArm, LiveFrameExtensions.ToJackLeftUpperArm),
            (HumanBodyBones.LeftLowerArm, LiveFrameExtensions.ToJackLeftUpperArm),
            (HumanBodyBones.LeftHand, LiveFrameExtensions.ToJackLeftUpperArm),
            (HumanBodyBones.RightShoulder, LiveFrameExtensions.ToJackRightShoulder),
            (HumanBodyBones.RightUpperArm, LiveFrameExtensions.ToJackRightUpperArm),
            (HumanBodyBones.RightLowerArm, LiveFrameExtensions.ToJackRightUpperArm),
            (HumanBodyBones.RightHand, LiveFrameExtensions.ToJackRightUpperArm),
            (HumanBodyBones.LeftUpperLeg, LiveFrameExtensions.ToJackLeftUpperLeg),
            (HumanBodyBones.LeftLowerLeg, LiveFrameExtensions.ToJackLeftUpperLeg),
            (HumanBodyBones.LeftFoot, LiveFrameExtensions.ToJackLeftFoot),
            (HumanBodyBones.RightUpperLeg, LiveFrameExtensions.ToJackRightUpperLeg),
            (HumanBodyBones.RightLowerLeg, LiveFrameExtensions.ToJackRightUpperLeg),
            (HumanBodyBones.RightFoot, LiveFrameExtensions.ToJackLeftFoot),
        };

        public override string AsValue()
        {
            return "Jack Human";
        }

        public override List<byte[]> Serialize(StudioInputData input)
        {
            List<byte[]> payloads = new List<byte[]>();
            if (input.ForwardLive)
                AddFrames(payloads, input.LiveActors);
            if (input.ForwardPlayback)
                AddFrames(payloads, input.PlaybackActors);
            return payloads;
        }

        private static void AddFrames(List<byte[]> payloads, DataSourceActors actors)
        {
            foreach (SmartsuitStudioActorValuable entry in actors)
            {
                if (entry.forward)
                    payloads.Add(SerializeActor(entry.Actor));
            }
        }

        /// <summary>
        /// Type 1, the actor's name (as registered), the hip position in centimetres and the hip
        /// rotation, then the rotation of each bone of Joints, all rotations as Jack radians.
        /// </summary>
        private static byte[] SerializeActor(SmartsuitStudioActor actor)
        {
            byte[] message = new byte[4096];
            int offset = message.AppendInt(IPAddress.HostToNetworkOrder(1), 0);
            offset = message.AppendString(actor.name, Encoding.UTF8, offset);

            Transform hip = actor.Bone(HumanBodyBones.Hips);
            offset = message.AppendVector3(hip.position.ToJackPosition().Multiply(100).HostToNetworkOrder(), offset);
            offset = message.AppendVector3(hip.rotation.ToJackRoot().ToJackRadians().HostToNetworkOrder(), offset);
            foreach (var joint in Joints)
            {
                Quaternion rotation = joint.toJack(actor.Bone(joint.bone).rotation);
                offset = message.AppendVector3(rotation.ToJackRadians().HostToNetworkOrder(), offset);
            }
            return message;
        }

        /// <summary>
        /// Type 0, the name, the entity kind (0, a human; the object serializer sends 1), 0, and the
        /// name again as the display name.
        /// </summary>
        public override byte[] SerializeRegistration(string entityName)
        {
            byte[] message = new byte[4096];
            int offset = message.AppendInt(IPAddress.HostToNetworkOrder(0), 0);
            offset = message.AppendString(entityName, Encoding.UTF8, offset);
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(0), offset);
            offset = message.AppendInt(IPAddress.HostToNetworkOrder(0), offset);
            offset = message.AppendString(entityName, Encoding.UTF8, offset);
            return message;
        }
    }
}
