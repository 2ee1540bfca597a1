/*
 * Converts the suit's room placement between a position and rotation pair and its 32-byte packet.
 * Parse reads a received packet and the setters change the values. ByteArray writes the values
 * back behind the header that SetHeader chose, which is four zero bytes until SetHeader is called.
 */
using System;
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// The suit's placement in the room. On the wire: 4 header bytes, the position x, y, z, then
    /// the rotation w, x, y, z, as the suit sends sensor quaternions; 32 bytes.
    /// </summary>
    public class SmartsuitTransform
    {
        private byte[] header = new byte[4];

        public Vector3 Position { get; private set; }

        public Quaternion Rotation { get; private set; } = Quaternion.identity;

        public static SmartsuitTransform Parse(byte[] data)
        {
            var t = new SmartsuitTransform();
            Buffer.BlockCopy(data, 0, t.header, 0, 4);
            t.Position = new Vector3(BitConverter.ToSingle(data, 4), BitConverter.ToSingle(data, 8), BitConverter.ToSingle(data, 12));
            // Unity's constructor takes x, y, z, w, but the packet holds w first: bytes 16-19 are
            // w and go into the last argument, while bytes 20-31 are x, y and z.
            t.Rotation = new Quaternion(BitConverter.ToSingle(data, 20), BitConverter.ToSingle(data, 24), BitConverter.ToSingle(data, 28), BitConverter.ToSingle(data, 16));
            return t;
        }

        public void SetHeader(SmartsuitCommandMSG command)
        {
            header = new[] { (byte)command, (byte)command, (byte)command, (byte)command };
        }

        public void SetPosition(Vector3 position)
        {
            Position = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            Rotation = rotation;
        }

        public byte[] ToBytes(byte[] header)
        {
            byte[] bytes = new byte[32];
            int offset = 0;
            header.AddToBuffer(bytes, ref offset);
            // Reset to 4 so the position always starts at byte 4, however far the header write
            // moved the offset.
            offset = 4;
            Position.x.AddToBuffer(bytes, ref offset);
            Position.y.AddToBuffer(bytes, ref offset);
            Position.z.AddToBuffer(bytes, ref offset);
            // w is written before x, y and z, the same order Parse reads, so a parsed packet
            // written out again keeps its float layout.
            Rotation.w.AddToBuffer(bytes, ref offset);
            Rotation.x.AddToBuffer(bytes, ref offset);
            Rotation.y.AddToBuffer(bytes, ref offset);
            Rotation.z.AddToBuffer(bytes, ref offset);
            return bytes;
        }

        public byte[] ByteArray()
        {
            return ToBytes(header);
        }
    }
}
