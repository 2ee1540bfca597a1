/*
 * Writes and reads the glove block of a take file. Writing appends an identifier, format version 1
 * and a recording count. Then, for each recording, it writes a fixed-width name, a connection ID,
 * a frame count and a length-prefixed MessagePack payload. After that it stores the block's start
 * offset in the header pointers and the recording count in the sneak-peek mask. Reading seeks to a
 * given offset, checks the identifier, and rebuilds each recording from its payload.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.NorreNix.API;
using UnityEngine;

namespace Studio.Scripts.Gloves.Recorder
{
    public static class SmartGlovesSerializer
    {
        private const string identifier = "smrtglvrcdng";

        public static void WriteGlovesRecording(string filepath, List<SmartGlovesRecording> recordings)
        {
            long startOffset = 0;
            using (FileStream stream = new FileStream(filepath, FileMode.Append, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Append mode opens at the end of the file, so this position is the old file
                // length, which is where the block starts.
                startOffset = writer.BaseStream.Position;
                // The reader takes 20 bytes here and accepts any that contain the identifier.
                writer.Write(identifier.ToByteArray(20));
                // Format version; ReadGlovesRecording reads it but does not branch on it.
                writer.Write(1);
                writer.Write(recordings.Count);
                foreach (var recording in recordings)
                {
                    writer.Write(recording.gloveName.ToByteArray(20));
                    writer.Write(recording.connectionId.ToByteArray(40));
                    writer.Write(recording.rawData.Count);
                    var data = MessagePackWrapper.Serialize(recording);
                    writer.Write(data.Length);
                    writer.Write(data);
                }
            }

            // Runs after the using blocks have disposed the writer, so the appended bytes are
            // written before the header is opened.
            var pointers = HeaderSerializer13.GetPointers(filepath);
            pointers.gloveData = startOffset;
            HeaderSerializer13.WritePointers(filepath, pointers);
            var mask = HeaderSerializer.SneakPeak(filepath);
            // The count is stored as a byte, so, for example, 256 recordings become 0.
            mask.gloves = (byte) recordings.Count;
            HeaderSerializer.WriteSneakPeak(filepath, mask);
        }

        public static List<SmartGlovesRecording> ReadGlovesRecording(string filepath, long startOffset)
        {
            List<SmartGlovesRecording> retVal = new List<SmartGlovesRecording>();
            using (FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                reader.BaseStream.Seek(startOffset, SeekOrigin.Begin);
                // An offset equal to the file length means no glove block follows, and an empty
                // list is returned.
                if (reader.BaseStream.Position == reader.BaseStream.Length)
                {
                    Debug.Log("No gloves included...");
                    return retVal;
                }

                string recordingIdentifier = Encoding.ASCII.GetString(reader.ReadBytes(20));
                // Contains is used rather than equality, so trailing bytes in the 20-byte field
                // don't fail the check.
                if (!recordingIdentifier.Contains(identifier))
                {
                    throw new UnityException(recordingIdentifier + " is a bad smartgloves header, aborting");
                }

                var version = reader.ReadInt32();
                int NumberOfGloves = reader.ReadInt32();
                for (int i = 0; i < NumberOfGloves; i++)
                {
                    // Name, connection ID and frame count are read only to move past them; the
                    // returned recording comes from the payload alone.
                    var gloveName = Encoding.ASCII.GetString(reader.ReadBytes(20));
                    var connetionId = Encoding.ASCII.GetString(reader.ReadBytes(40));
                    var count = reader.ReadInt32();

                    int length = reader.ReadInt32();
                    // The length must fit in the bytes still left. For example, with 100 bytes
                    // remaining, a length of 500 throws before anything is read.
                    if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                    {
                        throw new UnityException(length + " is a bad smartgloves data length, aborting");
                    }

                    var data = reader.ReadBytes(length);
                    var recording = MessagePackWrapper.Deserialize<SmartGlovesRecording>(data);

                    retVal.Add(recording);
                }
            }

            return retVal;
        }
    }
}
