/*
 * Builds versioned snapshots of studio input for live streaming, plus helpers that reorder bytes
 * and convert positions and rotations into the jack axis system. LiveFrame_v3 calls the
 * LiveFrame_v2 constructor, which calls the LiveFrame_v1 constructor, so the base lists fill
 * first. Each derived constructor then adds its own lists and overwrites version, leaving the most
 * derived number. Every Append overload copies only entries whose forward flag is set, and none of
 * them clears the target list, so live and playback sources accumulate in one list.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Studio.Scripts.Live.Serializers;

namespace Studio.Scripts.Live
{
    public static class LiveFrameExtensions
    {
        /// <summary>
        /// Adds each entry's Actor only when its forward flag is true. An empty source leaves the
        /// list unchanged.
        /// </summary>
        public static void Append(this List<ActorFrame> frame, DataSourceActors actors)
        {
            foreach (var value in actors)
            {
                if (value.forward)
                    frame.Add(value.Actor);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one adds the source entry itself rather than a member
        /// of it.
        /// </summary>
        public static void Append(this List<PropFrame> frame, DataSourceProp props)
        {
            foreach (var value in props)
            {
                if (value.forward)
                    frame.Add(value);
            }
        }

        public static void Append(this List<TrackerFrame> frame, DataSourceVr trackers)
        {
            foreach (var value in trackers)
            {
                if (value.forward)
                    frame.Add(value.Tracker);
            }
        }

        public static void Append(this List<FaceInput> frame, FaceDataSource faces)
        {
            foreach (var value in faces)
            {
                if (value.forward)
                    frame.Add(value.rawInput);
            }
        }

        public static void Append(this List<SmartGlovesRaw> frame, DataSourceSmartGloves gloves) {
            foreach (var value in gloves)
            {
                if (value.forward)
                    frame.Add(value.RawData);
            }
        }

        // We convert our host order to network order:
        // https://en.wikipedia.org/wiki/Endianness#Networking

        public static Vector3Frame HostToNetworkOrder(this Vector3Frame val) =>
            new Vector3(
                HostToNetworkOrder(val.x),
                HostToNetworkOrder(val.y),
                HostToNetworkOrder(val.z)
            );

        // Converts Axis system to jack positional: Y axis up - Z axis front
        public static Vector3Frame ToJackPosition(this Vector3Frame val) =>
            new Vector3Frame { x = -val.x, y = val.y, z = val.z };

        // Converts Unities axis system to jack positional: Y axis up - Z axis front
        public static Vector3Frame ToJackPosition(this Vector3 val) =>
            new Vector3Frame { x = -val.x, y = val.y, z = val.z };

        public static Vector3Frame Multiply(this Vector3Frame frame, float value) => new Vector3Frame
        {
            x = frame.x * value,
            y = frame.y * value,
            z = frame.z * value,
        };

        /// <summary>
        /// Private and not read by any method here.
        /// </summary>
        private static int[] BoneOfAddr =
        {
            160, 1, 129, 2, 130, 3, 131, 161, 162, 163, 64, 33, 97, 34, 98, 35, 99, 36, 100, 4, 132,
        };

        /// <summary>
        /// Reverses the four bytes only on little-endian hosts, so big-endian hosts get the value
        /// back unchanged. The result only makes sense as a bit pattern to be serialized, not as a
        /// number to compute with. Applying the method twice restores the input.
        /// </summary>
        public static float HostToNetworkOrder(float host)
        {
            var bytes = BitConverter.GetBytes(host);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Same byte reversal as the float overload. For example, 0x01020304 becomes 0x04030201 on
        /// a little-endian host.
        /// </summary>
        public static uint HostToNetworkOrder(this uint host)
        {
            var bytes = BitConverter.GetBytes(host);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Writes x, then y, then z, feeding each offset returned by AppendFloat into the next
        /// call. It returns the offset just past z so callers can keep writing from there.
        /// </summary>
        public static int AppendVector3(this byte[] destination, Vector3Frame val, int offset)
        {
            offset = ByteArrayExtension.AppendFloat(destination, val.x, offset);
            offset = ByteArrayExtension.AppendFloat(destination, val.y, offset);
            offset = ByteArrayExtension.AppendFloat(destination, val.z, offset);
            return offset;
        }

        /// <summary>
        /// Negating x and w gives the same rotation as negating y and z, because q and -q are equal
        /// rotations. That is the rotation mirrored across the x axis, matching the x negation in
        /// ToJackPosition.
        /// </summary>
        public static Quaternion ConvertToJack(this Quaternion rotation) => new Quaternion(
            -rotation.x,
            rotation.y,
            rotation.z,
            -rotation.w
        );

        public static Quaternion ToJack(this Quaternion frame) => ConvertToJack(frame);

        public static Quaternion ToJackRoot(this Quaternion frame) => ConvertToJack(frame);

        /// <summary>
        /// Mirrors the rotation, then multiplies on the right by a 180° turn about z. Because the
        /// extra turn is on the right, it is applied in the bone's own local frame.
        /// </summary>
        public static Quaternion ToJackSpine(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, 0f, 180f);

        // It should be noted that these are converting Unitys rotation axis (x, y, z) to jacks
        // preferred rotation axis syntax (y, z, x). Because we want the resulting quaternion to inherit
        // the correct axis system, the conversion order needs to be x = z, y = x, z = y.
        public static Vector3Frame ToJackRadians(this Quaternion frame) => frame.ToEuler(QuaternionExtensions.RotSeq.yzx);

        /// <summary>
        /// Both shoulders use the same correction as the spine.
        /// </summary>
        public static Quaternion ToJackLeftShoulder(this Quaternion frame) => ToJackSpine(frame);

        public static Quaternion ToJackRightShoulder(this Quaternion frame) => ToJackSpine(frame);

        /// <summary>
        /// The arm and upper-leg variants differ only in the sign of the 90° y turn: +90 for left,
        /// -90 for right.
        /// </summary>
        public static Quaternion ToJackLeftUpperArm(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, 90f, 180f); // Weird parent mismatch

        public static Quaternion ToJackRightUpperArm(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, -90f, 180f); // Weird parent mismatch

        public static Quaternion ToJackLeftUpperLeg(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, 90f, 180f);

        public static Quaternion ToJackRightUpperLeg(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, -90f, 180f);

        /// <summary>
        /// Turns 180° about y with no z roll, unlike the spine-based corrections.
        /// </summary>
        public static Quaternion ToJackLeftFoot(this Quaternion frame) => ConvertToJack(frame) *
            Quaternion.Euler(0f, 180f, 0f);
    }
    [Serializable]
    public class LiveFrame_v1
    {
        /// <summary>
        /// Each constructor that takes StudioInputData sets this field; the parameterless
        /// constructors leave it at 0.
        /// </summary>
        public int version;

        public float timestamp;

        public float playbackTimestamp;

        public List<PropFrame> props = new();

        public List<TrackerFrame> trackers = new();

        public List<FaceInput> faces = new();

        public LiveFrame_v1()
        {
        }

        /// <summary>
        /// Both timestamps are copied whatever the forward flags are. If both flags are false the
        /// lists stay empty but the frame still carries times.
        /// </summary>
        public LiveFrame_v1(StudioInputData input)
        {
            version = 1;

            playbackTimestamp = input.PlaybackTime;
            timestamp = input.LiveTime;

            // Live entries go in before playback entries, so each list is ordered live first.
            if (input.ForwardLive)
            {
                props.Append(input.LiveProps);
                trackers.Append(input.LiveVr);
                faces.Append(input.LiveFaces);
            }

            if (input.ForwardPlayback)
            {
                props.Append(input.PlaybackProps);
                trackers.Append(input.PlaybackVr);
                faces.Append(input.PlaybackFaces);
            }
        }
    }
    [Serializable]
    public class LiveFrame_v2 : LiveFrame_v1
    {
        public List<ActorFrame> actors = new();

        public LiveFrame_v2()
        {
        }

        /// <summary>
        /// Runs after the base constructor has filled props, trackers and faces.
        /// </summary>
        public LiveFrame_v2(StudioInputData input) : base(input)
        {
            version = 2;

            // Here playback actors come before live actors, the reverse of the order the base
            // class uses.
            if (input.ForwardPlayback)
            {
                actors.Append(input.PlaybackActors);
            }

            if (input.ForwardLive)
            {
                actors.Append(input.LiveActors);
            }
        }
    }

    [Serializable]
    public class LiveFrame_v3 : LiveFrame_v2
    {
        public List<SmartGlovesRaw> gloves = new();

        public LiveFrame_v3() {}

        /// <summary>
        /// Glove data and dummy bodies are added after LiveFrame_v2 has already filled actors, so
        /// converted dummy bodies sit at the end of that list.
        /// </summary>
        public LiveFrame_v3(StudioInputData input) : base(input)
        {
            version = 3;

            if (input.ForwardLive)
            {
                gloves.Append(input.LiveGloves);

                // Each dummy body becomes an ActorFrame through FromDummyBody. Unlike the Append
                // overloads, this loop checks no per-entry forward flag.
                foreach (var dummyBody in input.LiveDummyBodies)
                {
                    this.actors.Add(ActorFrame.FromDummyBody(dummyBody));
                }
            }

            if (input.ForwardPlayback)
            {
                gloves.Append(input.PlaybackGloves);

                foreach (var dummyBody in input.PlaybackDummyBodies)
                {
                    this.actors.Add(ActorFrame.FromDummyBody(dummyBody));
                }
            }
        }
    }
}
