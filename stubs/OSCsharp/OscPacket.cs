// Stand-in for the OSCsharp library (OSCsharp.Data): OSC 1.0 messages and bundles with their arguments, encoded big-endian and padded to 4 bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OSCsharp.Data
{
    public abstract class OscPacket
    {
        protected readonly List<object> data = new List<object>();

        /// <summary>
        /// A message's arguments, or a bundle's packets.
        /// </summary>
        public IList<object> Data
        {
            get { return data; }
        }

        public abstract byte[] ToByteArray();

        protected static void WriteInt(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        protected static void WriteString(Stream stream, string value)
        {
            var bytes = Encoding.ASCII.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
            // At least one terminating zero, then zeros up to a multiple of 4.
            int zeros = 4 - bytes.Length % 4;
            for (int i = 0; i < zeros; i++)
            {
                stream.WriteByte(0);
            }
        }

        protected static void WriteBlob(Stream stream, byte[] value)
        {
            WriteInt(stream, value.Length);
            stream.Write(value, 0, value.Length);
            for (int i = value.Length; i % 4 != 0; i++)
            {
                stream.WriteByte(0);
            }
        }
    }

    public class OscMessage : OscPacket
    {
        public OscMessage(string address)
        {
            if (string.IsNullOrEmpty(address) || address[0] != '/')
            {
                throw new ArgumentException("An OSC address starts with '/': " + address);
            }
            Address = address;
        }

        public string Address { get; }

        /// <summary>
        /// Takes int, float, string, byte[] (a blob) and packets (sent as a blob of their bytes).
        /// </summary>
        public void Append(object value)
        {
            if (!(value is int || value is float || value is string || value is byte[] || value is OscPacket))
            {
                throw new ArgumentException("OSC 1.0 has no type for " + (value == null ? "null" : value.GetType().Name));
            }
            data.Add(value);
        }

        public override byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            WriteString(stream, Address);
            var tags = new StringBuilder(",");
            foreach (var value in data)
            {
                tags.Append(value is int ? 'i' : value is float ? 'f' : value is string ? 's' : 'b');
            }
            WriteString(stream, tags.ToString());
            foreach (var value in data)
            {
                switch (value)
                {
                    case int i:
                        WriteInt(stream, i);
                        break;
                    case float f:
                        WriteInt(stream, BitConverter.SingleToInt32Bits(f));
                        break;
                    case string s:
                        WriteString(stream, s);
                        break;
                    case byte[] b:
                        WriteBlob(stream, b);
                        break;
                    case OscPacket p:
                        WriteBlob(stream, p.ToByteArray());
                        break;
                }
            }
            return stream.ToArray();
        }
    }

    public class OscBundle : OscPacket
    {
        public void Append(OscPacket packet)
        {
            data.Add(packet);
        }

        /// <summary>
        /// "#bundle", the time tag 1 (immediately), then each packet after its size.
        /// </summary>
        public override byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            WriteString(stream, "#bundle");
            WriteInt(stream, 0);
            WriteInt(stream, 1);
            foreach (OscPacket packet in data)
            {
                WriteBlob(stream, packet.ToByteArray());
            }
            return stream.ToArray();
        }
    }
}
