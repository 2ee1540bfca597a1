// Stand-in for the Xsens MVN network-streaming packet base (namespace xsens): reads the 24-byte datagram header and hands the payload to the packet type; values are big-endian.
using System;
using System.IO;

namespace xsens
{
    public static class XsMvnPose
    {
        /// <summary>
        /// Segments of an MVN body: pelvis, spine, neck, head, arms and legs.
        /// </summary>
        public const int MvnSegmentCount = 23;
    }

    public abstract class XsDataPacket
    {
        const int HeaderSize = 24;

        protected XsDataPacket(byte[] readData)
        {
            using (var br = new BinaryReader(new MemoryStream(readData)))
            {
                // "MXTP" and a two-digit message type, then the sample counter, datagram counter,
                // item count, time code, character id and reserved bytes.
                var id = new string(br.ReadChars(6));
                if (!id.StartsWith("MXTP"))
                {
                    throw new InvalidDataException("Not an MVN datagram: " + id);
                }
                br.ReadBytes(HeaderSize - 6);
                payload = parsePayload(br);
            }
        }

        protected readonly double[] payload;

        protected abstract double[] parsePayload(BinaryReader br);

        protected static int convert32BitInt(byte[] bytes)
        {
            return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
        }

        protected static float convert32BitFloat(byte[] bytes)
        {
            return BitConverter.Int32BitsToSingle(convert32BitInt(bytes));
        }
    }
}
