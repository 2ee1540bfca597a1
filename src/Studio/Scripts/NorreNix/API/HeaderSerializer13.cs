/*
 * Reads and writes fixed-position sections of a recording file header. A pointer table starts at
 * byte 19 and its size depends on the version, and a 10-byte recorded-data block follows right
 * after it. Reads and writes compute offsets the same way, so both land on the same bytes.
 * Overloads without a version assume version 20.
 */
using System.IO;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.NorreNix.API
{
    public static class HeaderSerializer13
    {
        public static RecordedData SneakPeak(string path, byte version)
        {
            RecordedData recordedData;
            using (FileStream source = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(source))
                {
                    // Skips the 19 fixed header bytes plus the version-dependent pointer table to
                    // read the 10 recorded-data bytes.
                    reader.BaseStream.Seek(RecInfo.FilePointers.GetPointerDataSize(version) + 19, SeekOrigin.Begin);
                    recordedData = RecordedData.FromByteArray(reader.ReadBytes(10));
                }
            }

            return recordedData;
        }

        public static void WriteSneakPeak(string filepath, RecordedData data, byte version)
        {
            // FileMode.Open without truncation replaces only the bytes at the seek position and
            // throws if the file is missing.
            using (FileStream output = new FileStream(filepath, FileMode.Open, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(output))
                {
                    writer.Seek(RecInfo.FilePointers.GetPointerDataSize(version) + 19, SeekOrigin.Begin);
                    // Writes as many bytes as ToByteArray returns, while the reader always takes
                    // 10.
                    writer.Write(data.ToByteArray());
                }
            }
        }

        public static RecInfo.FilePointers GetPointers(string filepath)
        {
            return GetPointers(filepath, 20);
        }

        public static RecInfo.FilePointers GetPointers(string filepath, byte version)
        {
            RecInfo.FilePointers recordingHeader;
            using (FileStream source = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(source))
                {
                    reader.BaseStream.Seek(19, SeekOrigin.Begin);
                    // Passes the table's file offset, 19, along with its bytes and version.
                    recordingHeader = RecInfo.FilePointers.FromByteArray(
                        reader.ReadBytes(
                            RecInfo.FilePointers.GetPointerDataSize(version)),
                        19, version);
                }
            }

            return recordingHeader;
        }

        public static void WritePointers(string filepath, RecInfo.FilePointers pointers)
        {
            WritePointers(filepath, pointers, 20);
        }

        public static void WritePointers(string filepath, RecInfo.FilePointers pointers, byte version)
        {
            using (FileStream output = new FileStream(filepath, FileMode.Open, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(output))
                {
                    // The version given must match the file's, because both the table size and the
                    // position of the data block after it derive from it.
                    writer.Seek(19, SeekOrigin.Begin);
                    writer.Write(pointers.ToBytesArray(version));
                }
            }
        }
    }
}
