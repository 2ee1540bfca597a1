/*
 * Converts a face frame between its struct form and a flat byte record, with ToByteArray and
 * FromBytes acting as the matching writer and reader of one layout. The 52 blend-shape floats are
 * reached by reflection through one shared field table, so both directions walk them in the same
 * enum order and the struct needs no per-field code.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Studio.Scripts.Definitions.Face
{
    /// <summary>
    /// One face frame as a phone sends it (JSON, read with JsonUtility), and as one fixed-size
    /// record of a recording's face block: type (20 bytes), provider (20), faceId (40), each an
    /// ASCII string padded with '.' and cut to fit, then version (int), timestamp and the 52
    /// blend-shape values in BlendShapes order (floats), in machine byte order.
    /// </summary>
    [Serializable]
    public struct FaceInput : IFloatSearchable
    {
        public string type;
        public string provider;
        public string faceId;
        public int version;
        public float timestamp;

        public float eyeBlinkLeft, eyeLookDownLeft, eyeLookInLeft, eyeLookOutLeft, eyeLookUpLeft, eyeSquintLeft, eyeWideLeft;
        public float eyeBlinkRight, eyeLookDownRight, eyeLookInRight, eyeLookOutRight, eyeLookUpRight, eyeSquintRight, eyeWideRight;
        public float jawForward, jawLeft, jawRight, jawOpen;
        public float mouthClose, mouthFunnel, mouthPucker, mouthLeft, mouthRight;
        public float mouthSmileLeft, mouthSmileRight, mouthFrownLeft, mouthFrownRight, mouthDimpleLeft, mouthDimpleRight, mouthStretchLeft, mouthStretchRight;
        public float mouthRollLower, mouthRollUpper, mouthShrugLower, mouthShrugUpper, mouthPressLeft, mouthPressRight;
        public float mouthLowerDownLeft, mouthLowerDownRight, mouthUpperUpLeft, mouthUpperUpRight;
        public float browDownLeft, browDownRight, browInnerUp, browOuterUpLeft, browOuterUpRight;
        public float cheekPuff, cheekSquintLeft, cheekSquintRight;
        public float noseSneerLeft, noseSneerRight;
        public float tongueOut;

        private const int TypeLength = 20;
        private const int ProviderLength = 20;
        private const int FaceIdLength = 40;

        /// <summary>
        /// Each BlendShapes value from 0 to 51 is looked up as the field of the same name, so the
        /// table's order is the enum's order; every enum name must match a field exactly, or its
        /// entry is null.
        /// </summary>
        private static readonly FieldInfo[] ShapeFields = Enumerable.Range(0, 52)
            .Select(i => typeof(FaceInput).GetField(((BlendShapes) i).ToString()))
            .ToArray();

        /// <summary>
        /// 20 + 20 + 40 string bytes, 4 for version, 4 for timestamp, then 52 × 4 for the shapes,
        /// which makes 296 bytes.
        /// </summary>
        public static int ByteArrayLength => TypeLength + ProviderLength + FaceIdLength + 8 + ShapeFields.Length * 4;

        /// <summary>
        /// Frames are searched by their timestamp.
        /// </summary>
        public float GetValue() => timestamp;

        public byte[] ToByteArray()
        {
            var bytes = new byte[ByteArrayLength];
            int offset = bytes.AppendString(Fit(type, TypeLength), 0, TypeLength);
            offset = bytes.AppendString(Fit(provider, ProviderLength), offset, ProviderLength);
            offset = bytes.AppendString(Fit(faceId, FaceIdLength), offset, FaceIdLength);
            offset = bytes.AppendInt32(version, offset);
            offset = bytes.AppendFloat(timestamp, offset);
            // Boxed once, so reflection reads every field from the same copy without boxing again
            // for each field.
            object boxed = this;
            foreach (var field in ShapeFields)
                offset = bytes.AppendFloat((float) field.GetValue(boxed), offset);
            return bytes;
        }

        /// <summary>
        /// Reads one record written by ToByteArray, starting at offset.
        /// </summary>
        public static FaceInput FromBytes(ref byte[] src, int offset)
        {
            const int strings = TypeLength + ProviderLength + FaceIdLength;
            // Held as object so that FieldInfo.SetValue writes into this single box; setting
            // fields on an unboxed struct would change only a temporary copy.
            object face = new FaceInput
            {
                type = ReadString(src, offset, TypeLength),
                provider = ReadString(src, offset + TypeLength, ProviderLength),
                faceId = ReadString(src, offset + TypeLength + ProviderLength, FaceIdLength),
                version = BitConverter.ToInt32(src, offset + strings),
                timestamp = BitConverter.ToSingle(src, offset + strings + 4),
            };
            // Skips the 80 string bytes and the 8 bytes of version and timestamp, so the shapes
            // start 88 bytes in.
            offset += strings + 8;
            foreach (var field in ShapeFields)
            {
                field.SetValue(face, BitConverter.ToSingle(src, offset));
                offset += 4;
            }
            return (FaceInput) face;
        }

        private static string Fit(string value, int length)
        {
            // Null is written as an empty string, and a longer value is cut: a 25-character type
            // keeps its first 20 characters.
            value ??= "";
            return value.Length > length ? value.Substring(0, length) : value;
        }

        private static string ReadString(byte[] src, int offset, int length)
        {
            // Copies exactly the field's fixed width, so a string never reads into the next field.
            var bytes = new byte[length];
            Buffer.BlockCopy(src, offset, bytes, 0, length);
            return bytes.BytesToString();
        }
    }
}
