/*
 * Packs the poses of up to three forwarded actors into fixed 352-byte Jack V2 packets, one per
 * actor. Serialize numbers the forwarded live actors and then the forwarded playback actors. The
 * private overload writes a 40-byte header and then 26 points, each taken from a JackTransform
 * that finds a named child under a humanoid bone. The frameCount field keeps its value across
 * calls.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.Animations;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Live.Serializers
{
    public class JackLiveSerializerV2 : ILiveSerializer
    {
        /// <summary>
        /// Frame number written into every header. It is incremented once per call before any
        /// packet is built, so the first call sends 1 and every actor in a call shares the same
        /// number.
        /// </summary>
        private uint frameCount;

        public string AsValue()
        {
            return "Jack V2";
        }

        public List<byte[]> Serialize(StudioInputData input)
        {
            List<byte[]> payloads = new List<byte[]>();
            // Actor numbers start at 1 and continue from the live list into the playback list.
            // Because the index is a byte, it wraps to 0 after 255 increments.
            byte index = 1;
            frameCount += 1;
            if (input.ForwardLive)
            {
                foreach (SmartsuitStudioActorValuable entry in input.LiveActors)
                {
                    if (entry.forward)
                    {
                        payloads.Add(Serialize(entry.Actor, index));
                        index++;
                    }
                }
            }
            if (input.ForwardPlayback)
            {
                foreach (SmartsuitStudioActorValuable entry in input.PlaybackActors)
                {
                    if (entry.forward)
                    {
                        payloads.Add(Serialize(entry.Actor, index));
                        index++;
                    }
                }
            }
            // Only three packets are kept; the extra packets are still built and numbered, then
            // removed from the end. Example: two live and two playback actors are forwarded and
            // get indices 1 to 4, and the packet with index 4 is dropped. Because live actors come
            // first, playback actors are the ones lost.
            while (payloads.Count > 3)
            {
                payloads.RemoveAt(payloads.Count - 1);
            }
            return payloads;
        }

        /// <summary>
        /// Writes one actor's packet. It reads the frameCount field, so the public Serialize must
        /// increment it before calling this method.
        /// </summary>
        private byte[] Serialize(SmartsuitStudioActor actor, byte index)
        {
            // The 40 header bytes and 26 vectors fill 352 bytes exactly if each vector takes three
            // 4-byte values (40 + 26 × 12). Adding or removing a jack means changing this size.
            byte[] message = new byte[352];
            int offset = 0;
            // Each Append returns the next free offset, which must be passed to the next call.
            offset = message.AppendByte(1, offset);
            offset = message.AppendByte(index, offset);

                             offset = message.AppendByte(0x01, offset);
                             offset = message.AppendByte( 0x4E, offset); // 78
                             offset = message.AppendUint(frameCount.HostToNetworkOrder(), offset);
                             // These zero fills total 1 + 12 + 1 + 12 + 6 = 32 bytes. With the 8
                             // bytes written above, the header is 40 bytes.
                             offset = message.AppendByte(0x00, offset);
            offset = message.AppendByteArray(new byte[12], offset);
                             offset = message.AppendByte( 0x00, offset);
            offset = message.AppendByteArray(new byte[12], offset);
            offset = message.AppendByteArray(new byte[6], offset);

            // The order of these calls sets the wire order, jack01 to jack26; the order of the
            // field declarations does not. If any jack's node is missing, an exception is thrown
            // and the whole Serialize call is aborted.
            offset = message.AppendVector3(jack01_HeadTop.Evaluate(actor), offset);
            offset = message.AppendVector3(jack02_HeadLeft.Evaluate(actor), offset);
            offset = message.AppendVector3(jack03_HeadRight.Evaluate(actor), offset);
            offset = message.AppendVector3(jack04_NeckBack.Evaluate(actor), offset);
            offset = message.AppendVector3(jack05_LeftUpperArm.Evaluate(actor), offset);
            offset = message.AppendVector3(jack06_LeftLowerArm.Evaluate(actor), offset);
            offset = message.AppendVector3(jack07_LeftHand.Evaluate(actor), offset);
            offset = message.AppendVector3(jack08_LeftHandMCP2.Evaluate(actor), offset);
            offset = message.AppendVector3(jack09_LeftHandMCP5.Evaluate(actor), offset);
            offset = message.AppendVector3(jack10_RightUpperArm.Evaluate(actor), offset);
            offset = message.AppendVector3(jack11_RightLowerArm.Evaluate(actor), offset);
            offset = message.AppendVector3(jack12_RightHand.Evaluate(actor), offset);
            offset = message.AppendVector3(jack13_RightHandMCP2.Evaluate(actor), offset);
            offset = message.AppendVector3(jack14_RightHandMCP5.Evaluate(actor), offset);
            offset = message.AppendVector3(jack15_LeftUpperLegFront.Evaluate(actor), offset);
            offset = message.AppendVector3(jack16_LeftUpperLegBack.Evaluate(actor), offset);
            offset = message.AppendVector3(jack17_RightUpperLegFront.Evaluate(actor), offset);
            offset = message.AppendVector3(jack18_RightUpperLegBack.Evaluate(actor), offset);
            offset = message.AppendVector3(jack19_LeftKnee.Evaluate(actor), offset);
            offset = message.AppendVector3(jack20_LeftAnkle.Evaluate(actor), offset);
            offset = message.AppendVector3(jack21_LeftFootMTP1.Evaluate(actor), offset);
            offset = message.AppendVector3(jack22_LeftFootMTP2.Evaluate(actor), offset);
            offset = message.AppendVector3(jack23_RightKnee.Evaluate(actor), offset);
            offset = message.AppendVector3(jack24_RightAnkle.Evaluate(actor), offset);
            offset = message.AppendVector3(jack25_RightFootMTP1.Evaluate(actor), offset);
            offset = message.AppendVector3(jack26_RightFootMTP2.Evaluate(actor), offset);
            return message;
        }


        /// <summary>
        /// Head, LeftHand, RightHand, LeftFoot and RightFoot each have three jacks and Hips has
        /// four, so jacks on the same bone differ only by node name. The rig must contain child
        /// transforms with exactly these names.
        /// </summary>
        private readonly JackTransform jack01_HeadTop = new JackTransform(HumanBodyBones.Head, "jack01_HeadTop");
        private readonly JackTransform jack02_HeadLeft = new JackTransform(HumanBodyBones.Head, "jack02_HeadLeft");
        private readonly JackTransform jack03_HeadRight = new JackTransform(HumanBodyBones.Head, "jack03_HeadRight");
        private readonly JackTransform jack04_NeckBack = new JackTransform(HumanBodyBones.UpperChest, "jack04_NeckBack");
        private readonly JackTransform jack05_LeftUpperArm = new JackTransform(HumanBodyBones.LeftUpperArm, "jack05_LeftUpperArm");
        private readonly JackTransform jack06_LeftLowerArm = new JackTransform(HumanBodyBones.LeftLowerArm, "jack06_LeftLowerArm");
        private readonly JackTransform jack07_LeftHand = new JackTransform(HumanBodyBones.LeftHand, "jack07_LeftHand");
        private readonly JackTransform jack08_LeftHandMCP2 = new JackTransform(HumanBodyBones.LeftHand, "jack08_LeftHandMCP2");
        private readonly JackTransform jack09_LeftHandMCP5 = new JackTransform(HumanBodyBones.LeftHand, "jack09_LeftHandMCP5");
        private readonly JackTransform jack10_RightUpperArm = new JackTransform(HumanBodyBones.RightUpperArm, "jack10_RightUpperArm");
        private readonly JackTransform jack11_RightLowerArm = new JackTransform(HumanBodyBones.RightLowerArm, "jack11_RightLowerArm");
        private readonly JackTransform jack12_RightHand = new JackTransform(HumanBodyBones.RightHand, "jack12_RightHand");
        private readonly JackTransform jack13_RightHandMCP2 = new JackTransform(HumanBodyBones.RightHand, "jack13_RightHandMCP2");
        private readonly JackTransform jack14_RightHandMCP5 = new JackTransform(HumanBodyBones.RightHand, "jack14_RightHandMCP5");
        private readonly JackTransform jack15_LeftUpperLegFront = new JackTransform(HumanBodyBones.Hips, "jack15_LeftUpperLegFront");
        private readonly JackTransform jack16_LeftUpperLegBack = new JackTransform(HumanBodyBones.Hips, "jack16_LeftUpperLegBack");
        private readonly JackTransform jack17_RightUpperLegFront = new JackTransform(HumanBodyBones.Hips, "jack17_RightUpperLegFront");
        private readonly JackTransform jack18_RightUpperLegBack = new JackTransform(HumanBodyBones.Hips, "jack18_RightUpperLegBack");
        private readonly JackTransform jack19_LeftKnee = new JackTransform(HumanBodyBones.LeftLowerLeg, "jack19_LeftKnee");
        private readonly JackTransform jack20_LeftAnkle = new JackTransform(HumanBodyBones.LeftFoot, "jack20_LeftAnkle");
        private readonly JackTransform jack21_LeftFootMTP1 = new JackTransform(HumanBodyBones.LeftFoot, "jack21_LeftFootMTP1");
        private readonly JackTransform jack22_LeftFootMTP2 = new JackTransform(HumanBodyBones.LeftFoot, "jack22_LeftFootMTP2");
        private readonly JackTransform jack23_RightKnee = new JackTransform(HumanBodyBones.RightLowerLeg, "jack23_RightKnee");
        private readonly JackTransform jack24_RightAnkle = new JackTransform(HumanBodyBones.RightFoot, "jack24_RightAnkle");
        private readonly JackTransform jack25_RightFootMTP1 = new JackTransform(HumanBodyBones.RightFoot, "jack25_RightFootMTP1");
        private readonly JackTransform jack26_RightFootMTP2 = new JackTransform(HumanBodyBones.RightFoot, "jack26_RightFootMTP2");

        /// <summary>
        /// Names one point on the body as a humanoid bone plus a child transform below it.
        /// </summary>
        class JackTransform
        {
            private readonly HumanBodyBones parentBone;
            private readonly string nodeName;

            public JackTransform(HumanBodyBones parentBone, string nodeName)
            {
                this.parentBone = parentBone;
                this.nodeName = nodeName;
            }

            /// <summary>
            /// Returns the point's world position after ToJackPosition, then scaled by 100 (1.25
            /// becomes 125), then passed through HostToNetworkOrder. In this file the result goes
            /// only to AppendVector3.
            /// </summary>
            public Vector3 Evaluate(Animator animator)
            {
                // The message includes ToString, for example "Jack bone [JackBone: Head ->
                // jack01_HeadTop] not found".
                if (GetBone(animator) == null)
                    throw new UnityException(string.Format("Jack bone {0} not found", this));

                return GetBone(animator)
                                        .position
                                        .ToJackPosition()
                                        .Multiply(100)
                                        .HostToNetworkOrder()
                                        ;
            }

            /// <summary>
            /// Transform.Find searches only the bone's direct children, or a slash-separated path.
            /// A null or empty name returns the bone itself.
            /// </summary>
            private Transform GetBone(Animator animator)
            {
                if (!string.IsNullOrEmpty(nodeName))
                    return animator.GetBoneTransform(parentBone).Find(nodeName);

                return animator.GetBoneTransform(parentBone);
            }

            /// <summary>
            /// Reads the Animator from the given component's GameObject.
            /// </summary>
            public Vector3 Evaluate(Component actor)
            {
                return Evaluate(actor.GetComponent<Animator>());
            }

            public override string ToString()
            {
                return string.Format("[JackBone: {0} -> {1}]", parentBone, nodeName);
            }
        }
    }
}
