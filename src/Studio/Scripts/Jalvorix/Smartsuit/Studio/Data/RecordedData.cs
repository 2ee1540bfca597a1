/*
 * Holds the counts of suits, trackers, props, faces, gloves and bins in a recording plus its
 * length, and packs them into a fixed 10-byte array and back.
 */
using System;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data
{
    [Serializable]
    public struct RecordedData
    {
        public byte suits;
        public byte trackers;
        public byte props;
        public byte faces;
        public byte gloves;
        public byte bins;
        public float recordingLength;
        public bool HasVideo { get; set; }


        public byte[] ToByteArray()
        {
            // Layout: bytes 0 to 5 hold the six counts in field order and bytes 6 to 9 the float
            // length in the platform's byte order; HasVideo has no byte.
            var data = new byte[10];
            data[0] = suits;
            data[1] = trackers;
            data[2] = props;
            data[3] = faces;
            data[4] = gloves;
            data[5] = bins;
            Buffer.BlockCopy(BitConverter.GetBytes(recordingLength), 0, data, 6, sizeof(float));
            return data;
        }

        /// <summary>
        /// Reads the same layout, so data needs at least 10 bytes; HasVideo comes back false.
        /// </summary>
        public static RecordedData FromByteArray(byte[] data)
        {
            return new RecordedData
            {
                suits = data[0], trackers = data[1], props = data[2], faces = data[3], gloves = data[4], bins = data[5],
                recordingLength = BitConverter.ToSingle(data, 6),
            };
        }
    }
}
