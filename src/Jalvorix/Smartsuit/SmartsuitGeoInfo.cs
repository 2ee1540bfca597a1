using System;
using Jalvorix.Smartsuit.Commands;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Where the suit is: latitude, longitude, the earth's magnetic field and gravity. On the wire
    /// it is 4 header bytes and then the five floats, in the order SmartsuitHubInfo ends with.
    /// A struct like SmartsuitHubInfo, so a suit that has not answered yet reads as zeros.
    /// </summary>
    [Serializable]
    public struct SmartsuitGeoInfo
    {
        public float latitude;
        public float longitude;
        public float earthMagFieldX;
        public float earthMagFieldZ;
        public float gravity;

        private byte[] header;

        public static SmartsuitGeoInfo Parse(byte[] data)
        {
            int offset = 4;
            var info = new SmartsuitGeoInfo { header = new byte[4] };
            Buffer.BlockCopy(data, 0, info.header, 0, 4);
            info.latitude = BitConverter.ToSingle(data, offset);
            info.longitude = BitConverter.ToSingle(data, offset + 4);
            info.earthMagFieldX = BitConverter.ToSingle(data, offset + 8);
            info.earthMagFieldZ = BitConverter.ToSingle(data, offset + 12);
            info.gravity = BitConverter.ToSingle(data, offset + 16);
            return info;
        }

        /// <summary>
        /// The header is the command byte four times, as Body.ToByteArray marks its packet.
        /// </summary>
        public void SetHeader(SmartsuitCommandMSG command)
        {
            header = new[] { (byte)command, (byte)command, (byte)command, (byte)command };
        }

        public byte[] ToBytes(byte[] header)
        {
            byte[] bytes = new byte[24];
            int offset = 0;
            (header ?? new byte[4]).AddToBuffer(bytes, ref offset);
            offset = 4;
            latitude.AddToBuffer(bytes, ref offset);
            longitude.AddToBuffer(bytes, ref offset);
            earthMagFieldX.AddToBuffer(bytes, ref offset);
            earthMagFieldZ.AddToBuffer(bytes, ref offset);
            gravity.AddToBuffer(bytes, ref offset);
            return bytes;
        }

        public byte[] ByteArray()
        {
            return ToBytes(header);
        }

        public override string ToString()
        {
            return "Lat:" + latitude + ", Lon:" + longitude + ", mag:" + earthMagFieldX + "," + earthMagFieldZ + ", g:" + gravity;
        }
    }
}
