/*
 * Collects frames and parameters in memory and writes the whole C3D file on Close. Set and Get
 * keep parameters in an ordered list of groups. Close fills in the POINT and ANALOG values it
 * needs and measures the parameter section once to find where the frame data starts. It then
 * writes the header block, the parameter section and the frames. Open must come first, because
 * without a path Close writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Jalvorix.Smartsuit.Studio.C3DExporting
{
    /// <summary>
    /// Writes a C3D motion file (Intel byte order): a header block, the parameter section
    /// (groups POINT and ANALOG, plus any parameter set here) and one record per frame of
    /// PointsCount markers. Frames are kept until Close, which writes the whole file, so the
    /// header and POINT:FRAMES hold the frame count. With isFloat the coordinates are stored as
    /// floats, else as 16-bit integers of whole millimetres.
    /// </summary>
    public class C3dWriter
    {
        private const byte Key = 0x50;
        private const int BlockSize = 512;

        private readonly bool isFloat;
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, object>>>> groups =
            new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();
        private readonly List<Vector3C3D[]> frames = new List<Vector3C3D[]>();
        private string path;
        private float frameRate = 30;

        public C3dWriter(bool isFloat)
        {
            this.isFloat = isFloat;
        }

        /// <summary>
        /// Frames per second, written to the header and to POINT:RATE.
        /// </summary>
        public float FrameRate
        {
            get { return frameRate; }
            set
            {
                frameRate = value;
                // Keeps POINT:RATE in step, so Close's default for it is used only when FrameRate
                // was never set.
                SetParameter("POINT:RATE", value);
            }
        }

        public short PointsCount { get; set; }

        public void SetParameter(string name, string[] value)
        {
            Set(name, value);
        }

        public void SetParameter(string name, float value)
        {
            Set(name, value);
        }

        public void Open(string path)
        {
            this.path = path;
            frames.Clear();
        }

        public void WriteFloatFrame(Vector3C3D[] points)
        {
            frames.Add(points);
        }

        public void Close()
        {
            if (path == null)
            {
                return;
            }
            // The sign of the scale marks the storage: -1 with isFloat, 1 for integer millimetres.
            // The same value goes to POINT:SCALE and to the header.
            float scale = isFloat ? -1f : 1f;
            Set("POINT:USED", PointsCount);
            Set("POINT:SCALE", scale);
            Set("POINT:FRAMES", (short)frames.Count);
            if (Get("POINT:UNITS") == null)
            {
                Set("POINT:UNITS", new[] { "mm" });
            }
            if (Get("POINT:RATE") == null)
            {
                Set("POINT:RATE", frameRate);
            }
            if (Get("ANALOG:USED") == null)
            {
                Set("ANALOG:USED", (short)0);
            }
            // Set to 0 first so DATA_START already has a record when the section is measured; the
            // real value is also a short, so the size stays the same. For example, 700 bytes of
            // parameters take 2 blocks, so data starts at block 4.
            Set("POINT:DATA_START", (short)0);
            int paramBlocks = (ParameterBytes(0).Length + BlockSize - 1) / BlockSize;
            short dataStart = (short)(2 + paramBlocks);
            Set("POINT:DATA_START", dataStart);

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                var header = new short[BlockSize / 2];
                // BinaryWriter writes the low byte first, so the file starts with 2, the block
                // where parameters begin, and then Key.
                header[0] = (short)(2 | (Key << 8));
                header[1] = PointsCount;
                header[3] = 1;
                header[4] = (short)frames.Count;
                header[5] = 10;
                foreach (short word in header.Take(6))
                {
                    writer.Write(word);
                }
                // The scale, the data start, a zero word and the rate take bytes 12 to 23; the
                // rest of the 512-byte block is zeros.
                writer.Write(scale);
                writer.Write(dataStart);
                writer.Write((short)0);
                writer.Write(frameRate);
                writer.Write(new byte[BlockSize - 24]);

                writer.Write(ParameterBytes(paramBlocks));
                foreach (var frame in frames)
                {
                    for (int i = 0; i < PointsCount; i++)
                    {
                        // Each frame is written with exactly PointsCount points: missing points
                        // become zero and extra points are dropped.
                        Vector3C3D p = i < frame.Length ? frame[i] : default;
                        if (isFloat)
                        {
                            writer.Write(p.x);
                            writer.Write(p.y);
                            writer.Write(p.z);
                            writer.Write(0f);
                        }
                        else
                        {
                            // Math.Round rounds halves to even, so 2.5 mm is written as 2 and 3.5
                            // mm as 4.
                            writer.Write((short)Math.Round(p.x));
                            writer.Write((short)Math.Round(p.y));
                            writer.Write((short)Math.Round(p.z));
                            writer.Write((short)0);
                        }
                    }
                }
                long size = writer.BaseStream.Length;
                // Pads the file to a whole block; the outer modulo gives 0 when the file already
                // ends on a block boundary.
                writer.Write(new byte[(BlockSize - size % BlockSize) % BlockSize]);
            }
            // A second Close does nothing, and the frames stay in memory until the next Open.
            path = null;
        }

        private void Set(string fullName, object value)
        {
            // Names are upper-cased and must have the form GROUP:NAME; without a colon, parts[1]
            // throws.
            string[] parts = fullName.ToUpperInvariant().Split(':');
            var group = groups.FirstOrDefault(g => g.Key == parts[0]);
            // FirstOrDefault on a list of KeyValuePairs gives a pair with a null Value when no
            // group matches, which is how a missing group is detected.
            if (group.Value == null)
            {
                group = new KeyValuePair<string, List<KeyValuePair<string, object>>>(parts[0], new List<KeyValuePair<string, object>>());
                groups.Add(group);
            }
            int index = group.Value.FindIndex(p => p.Key == parts[1]);
            var entry = new KeyValuePair<string, object>(parts[1], value);
            if (index < 0)
            {
                group.Value.Add(entry);
            }
            else
            {
                group.Value[index] = entry;
            }
        }

        private object Get(string fullName)
        {
            string[] parts = fullName.ToUpperInvariant().Split(':');
            var group = groups.FirstOrDefault(g => g.Key == parts[0]);
            return group.Value?.FirstOrDefault(p => p.Key == parts[1]).Value;
        }

        /// <summary>
        /// The parameter section, padded to whole blocks. Each record's offset points at the
        /// next record; the last one's is 0.
        /// </summary>
        private byte[] ParameterBytes(int blocks)
        {
            var records = new List<byte[]>();
            for (int g = 0; g < groups.Count; g++)
            {
                // Groups are numbered from 1 in the order they were first set. Each group's own
                // record carries the negative id, and its parameters carry the positive one.
                sbyte id = (sbyte)(g + 1);
                records.Add(Record(groups[g].Key, (sbyte)-id, new byte[0]));
                foreach (var parameter in groups[g].Value)
                {
                    records.Add(Record(parameter.Key, id, Data(parameter.Value)));
                }
            }
            // The third byte is the number of parameter blocks; Close first passes 0 only to
            // measure the section's length.
            var bytes = new List<byte> { 1, Key, (byte)blocks, 84 };
            for (int i = 0; i < records.Count; i++)
            {
                if (i == records.Count - 1)
                {
                    // The offset field follows the name-length byte, the id byte and the name, so
                    // it starts at name length + 2. Writing zero there marks the end of the list.
                    int at = records[i][0] + 2;
                    records[i][at] = 0;
                    records[i][at + 1] = 0;
                }
                bytes.AddRange(records[i]);
            }
            // The section is never shorter than the block count passed in, so it fills exactly the
            // blocks that DATA_START counted.
            int padded = Math.Max(blocks, (bytes.Count + BlockSize - 1) / BlockSize) * BlockSize;
            bytes.AddRange(new byte[padded - bytes.Count]);
            return bytes.ToArray();
        }

        private static byte[] Record(string name, sbyte id, byte[] data)
        {
            var bytes = new List<byte> { (byte)name.Length, (byte)id };
            bytes.AddRange(Encoding.ASCII.GetBytes(name));
            // The offset counts its own 2 bytes, the data and the trailing zero byte, so it
            // reaches the start of the next record. A short parameter has 4 data bytes, which
            // gives an offset of 7.
            bytes.AddRange(BitConverter.GetBytes((short)(2 + data.Length + 1)));
            bytes.AddRange(data);
            bytes.Add(0);
            return bytes.ToArray();
        }

        /// <summary>
        /// Type, dimensions and values of a parameter: a float, a short, or a character array
        /// padded to its longest string.
        /// </summary>
        private static byte[] Data(object value)
        {
            var bytes = new List<byte>();
            switch (value)
            {
                case float f:
                    bytes.Add(4);
                    bytes.Add(0);
                    bytes.AddRange(BitConverter.GetBytes(f));
                    break;
                case short s:
                    bytes.Add(2);
                    bytes.Add(0);
                    bytes.AddRange(BitConverter.GetBytes(s));
                    break;
                case string[] strings:
                    // Starts at 1 so an empty array, or one holding only empty strings, still gets
                    // a width of one character.
                    int length = 1;
                    foreach (string text in strings)
                    {
                        length = Math.Max(length, text.Length);
                    }
                    // Type -1 marks characters, followed by 2 dimensions: the string width and the
                    // string count. Each string is then padded with spaces to that width.
                    bytes.Add(unchecked((byte)-1));
                    bytes.Add(2);
                    bytes.Add((byte)length);
                    bytes.Add((byte)strings.Length);
                    foreach (string text in strings)
                    {
                        bytes.AddRange(Encoding.ASCII.GetBytes(text.PadRight(length)));
                    }
                    break;
            }
            return bytes.ToArray();
        }
    }
}
