using System;
using K4os.Compression.LZ4;

namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// Compresses a payload into one raw LZ4 block (no frame header), at the given LZ4 level:
    /// 0 is the fast compressor, 3 to 12 the high-compression ones.
    /// </summary>
    public static class LZ4Wrapper
    {
        public static byte[] Compress(byte[] data, int level)
        {
            var target = new byte[LZ4Codec.MaximumOutputSize(data.Length)];
            int length = LZ4Codec.Encode(data, 0, data.Length, target, 0, target.Length, (LZ4Level) level);
            Array.Resize(ref target, length);
            return target;
        }
    }
}
