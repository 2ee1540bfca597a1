/*
 * Reads a recording file's header to find its format version. For versions 19 and 20 it reads or
 * overwrites the recorded-data summary block through HeaderSerializer13; other versions give
 * default on read and leave the file untouched on write. The async variant runs the read on a
 * thread pool thread. It reports failures by logging and completing with default, so the task does
 * not fault.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.NorreNix.API
{
    public static class HeaderSerializer
    {
        /// <summary>
        /// The bytes a recording file is expected to start with.
        /// </summary>
        private static readonly byte[] rec_magic_number = {82, 75, 75, 33, 83, 82};

        public static Task<RecordedData> SneakPeakAsync(string path)
        {
            var tcs = new TaskCompletionSource<RecordedData>();
            ThreadPool.QueueUserWorkItem(delegate(object _)
            {
                try
                {
                    tcs.SetResult(SneakPeak(path));
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                    // Callers see default rather than an exception when the read fails.
                    tcs.SetResult(default);
                }
            });
            return tcs.Task;
        }

        public static RecordedData SneakPeak(string path)
        {
            var version = ReadRecordingFileVersion(path);
            if (version is 19 or 20)
            {
                var recordedData = HeaderSerializer13.SneakPeak(path, version);
                // Video presence is inferred from a sibling file named as the path plus ".MP4".
                recordedData.HasVideo = File.Exists(path + ".MP4");
                return recordedData;
            }

            return default;
        }

        public static void WriteSneakPeak(string path, RecordedData data)
        {
            var version = ReadRecordingFileVersion(path);
            if (version is 19 or 20)
            {
                HeaderSerializer13.WriteSneakPeak(path, data, version);
            }
        }

        public static byte ReadRecordingFileVersion(string path)
        {
            using (FileStream source = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(source))
                {
                    RecInfo recInfo = new RecInfo();
                    recInfo.fullpath = path;
                    // A mismatched start returns 0, which neither version branch accepts.
                    if (!SameMagic(reader.ReadBytes(rec_magic_number.Length), rec_magic_number))
                        return 0;
                    // Layout: six magic bytes, one byte, four bytes, then the version byte at
                    // offset 11.
                    reader.ReadByte();
                    reader.ReadBytes(4);
                    return reader.ReadByte();
                }
            }
        }

        public static bool SameMagic(byte[] magic1, byte[] magic2)
        {
            // ReadBytes returns fewer bytes at the end of a stream, so a file shorter than the
            // magic fails here on length.
            if (magic1.Length != magic2.Length)
            {
                Debug.LogError("Wrong length" + magic1.Length + " - " + magic2.Length);
                return false;
            }

            for (int index = 0; index < magic1.Length; ++index)
            {
                if (magic1[index] != magic2[index])
                {
                    Debug.LogError("Failed at : " + index + " : " + magic1[index] + " == " + magic2[index]);
                    return false;
                }
            }

            return true;
        }
    }
}
