/*
 * Hashes files with SHA1, SHA256 or MD5 by streaming each file through a newly created algorithm
 * that is disposed after the call. It also computes a bit-by-bit CRC-32 by hand and makes a SHA1
 * from random bytes. Each file method opens its own read stream, so a missing or locked file
 * throws from the open and is not caught here.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Checksums of files: recordings are known in the project database by their SHA1.
    /// </summary>
    public static class HashComputer
    {
        public static byte[] ComputeSHA1(string path)
        {
            return ComputeSHA1(new FileInfo(path));
        }

        public static byte[] ComputeSHA1(FileInfo file)
        {
            using (var algorithm = SHA1.Create())
            {
                return Compute(algorithm, file);
            }
        }

        public static byte[] ComputeSHA256(FileInfo file)
        {
            using (var algorithm = SHA256.Create())
            {
                return Compute(algorithm, file);
            }
        }

        public static byte[] ComputeMD5(FileInfo file)
        {
            using (var algorithm = MD5.Create())
            {
                return Compute(algorithm, file);
            }
        }

        /// <summary>
        /// CRC-32 (polynomial 0xEDB88320), big-endian bytes.
        /// </summary>
        public static byte[] ComputeCrc32(FileInfo file)
        {
            // The register starts as all ones and is inverted at the end, so an empty file gives
            // 0x00000000.
            uint crc = 0xFFFFFFFF;
            using (var stream = file.OpenRead())
            {
                // The file is read in fixed chunks, so memory use does not grow with file size.
                var buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        crc ^= buffer[i];
                        for (int bit = 0; bit < 8; bit++)
                        {
                            // Reflected update, one bit at a time: shift right, and XOR in the
                            // polynomial when the bit shifted out was 1.
                            crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                        }
                    }
                }
            }
            crc = ~crc;
            // Most significant byte first. For example, a CRC of 0x12345678 gives the bytes 12 34
            // 56 78.
            return new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
        }

        /// <summary>
        /// SHA1 of random bytes, for rows that have no file.
        /// </summary>
        public static byte[] RandomSHA1()
        {
            var bytes = new byte[64];
            // Fills the 64 bytes from the cryptographic generator. Hashing them gives a 20-byte
            // value, the same length as a file's SHA1.
            RandomNumberGenerator.Fill(bytes);
            using (var algorithm = SHA1.Create())
            {
                return algorithm.ComputeHash(bytes);
            }
        }

        static byte[] Compute(HashAlgorithm algorithm, FileInfo file)
        {
            // The stream is closed once the hash is done, even if reading throws.
            using (var stream = file.OpenRead())
            {
                return algorithm.ComputeHash(stream);
            }
        }
    }
}
