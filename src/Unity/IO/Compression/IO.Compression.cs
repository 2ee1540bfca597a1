/*
 * Compression direction, where Decompress is 0 and the default, and Compress is 1.
 */
namespace Unity.IO.Compression {
    public enum CompressionMode {
        Decompress,
        Compress
    }
}
