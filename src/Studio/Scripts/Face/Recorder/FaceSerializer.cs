/*
 * Stores per-face frame recordings and appends them to, or reads them from, a block in a recording
 * file. FaceRecording keeps one face's frames, with timestamps rebased to its first frame, and
 * packs them as fixed-size FaceInput records. FaceSerializer writes a tagged block of such
 * recordings, records its start offset in the header pointers, and reads the block back from that
 * offset.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Studio.Scripts.Definitions.Face;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Face.Recorder;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.API;
using Studio.Scripts.NorreNix.API;
using UnityEngine;

namespace Studio.Scripts.Face.Recorder
{
    [System.Serializable]
    public class FaceRecording
    {
        public string faceName;
        public string connectionId;

        public List<FaceInput> rawData = new List<FaceInput>();

        /// <summary>
        /// Set from the first frame's timestamp and subtracted from every frame, e.g. frames at
        /// 12.5 and 12.6 are stored as 0 and 0.1.
        /// </summary>
        [System.NonSerialized]
        private float timeOffset;

        public void AddRawData(FaceInput face)
        {
            // Only frames from one face id may be added, and the first frame added fixes faceName.
            if (!string.IsNullOrEmpty(faceName) && faceName != face.faceId)
                throw new UnityException("Can't append face raw input to face recording as this is a different face: " + faceName + " != " + face.faceId);

            faceName = face.faceId;

            if (rawData.Count == 0)
                timeOffset = face.timestamp;

            face.timestamp -= timeOffset;
            
            rawData.Add(face);
        }

        public int ByteArrayLength => CalculateByteArrayLength(rawData.Count);

        /// <summary>
        /// Frames are fixed-size, so the length is the frame count times FaceInput.ByteArrayLength.
        /// </summary>
        public static int CalculateByteArrayLength(int frameCount) 
            => frameCount * FaceInput.ByteArrayLength;

        public byte[] ToByteArray()
        {
            byte[] bytes = new byte[ByteArrayLength];
            int offset = 0;
            foreach (var faceInput in rawData)
                offset = bytes.AppendByteArray(faceInput.ToByteArray(), offset);

            return bytes;
        }

        /// <summary>
        /// Trailing bytes shorter than one frame are ignored. The result has no faceName or
        /// connectionId, and timestamps are taken as stored, without rebasing.
        /// </summary>
        public static FaceRecording FromBytes(byte[] source)
        {
            var recording = new FaceRecording();
            int arrayCount = source.Length / FaceInput.ByteArrayLength;
            int offset = 0;

            for (int i = 0; i < arrayCount; ++i)
            {
                recording.rawData.Add(FaceInput.FromBytes(ref source, offset));
                offset += FaceInput.ByteArrayLength;
            }


            return recording;
        }
    }

    public class FaceSerializer
    {
        public static void WriteFaceRecording(string filepath, List<FaceRecording> recordings)
        {
            long facePointer = 0;

            using (var stream = new FileStream(filepath, FileMode.Append, FileAccess.Write))
            using (var writer = new BinaryWriter(stream))
            {
                // Append mode puts the stream at the end of the file, so this is the block's
                // start, which is later saved as pointers.faceData.
                facePointer = writer.BaseStream.Position;
                writer.Write("fcrcdng".ToByteArray(20));
                writer.Write(1);

                writer.Write(recordings.Count);
                foreach (var recording in recordings)
                {
                    // Each recording is written as a 20-byte faceName, a 40-byte connectionId, the
                    // frame count, then the packed frames; ReadFaceRecording reads these in the
                    // same order.
                    writer.Write(recording.faceName.ToByteArray(20));
                    writer.Write(recording.connectionId.ToByteArray(40));

                    writer.Write(recording.rawData.Count);
                    writer.Write(recording.ToByteArray());
                }
            }
            
            // Header pointers are rewritten only after the stream is closed, so the appended block
            // is on disk first.
            var pointers = HeaderSerializer13.GetPointers(filepath);
            pointers.faceData = facePointer;
            HeaderSerializer13.WritePointers(filepath, pointers);
            
            var sneakpeak = HeaderSerializer.SneakPeak(filepath);
            // The count is cast to a byte, so more than 255 recordings wrap around.
            sneakpeak.faces = (byte) recordings.Count;
            HeaderSerializer.WriteSneakPeak(filepath, sneakpeak); // Write the new with updated count
        }

        public static List<FaceRecording> ReadFaceRecording(string filepath, long startOffset)
        {
            var recordings = new List<FaceRecording>();

            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            using (var reader = new BinaryReader(stream))
            {
                reader.BaseStream.Seek(startOffset, SeekOrigin.Begin);

                // An offset at the end of the file means no face block was appended there.
                if (reader.BaseStream.Position == reader.BaseStream.Length)
                {
                    Debug.Log("No faces included...");
                    return recordings;
                }
                
                var headerString = Encoding.ASCII.GetString(reader.ReadBytes(20));
                // The padded tag is cut at its first '.'; one with no '.' makes Remove throw.
                headerString = headerString.Remove(headerString.IndexOf('.'));
                if (headerString != "fcrcdng")
                    throw new UnityException(headerString + " is a bad face header, aborting");

                int version = reader.ReadInt32();
                int recordingCount = reader.ReadInt32();
                for (int i = 0; i < recordingCount; ++i)
                {
                    var uid = Encoding.ASCII.GetString(reader.ReadBytes(20));
                    // Padding dots are trimmed from the end of the stored id.
                    uid = uid.TrimEnd('.');
                    
                    var connectionId = Encoding.ASCII.GetString(reader.ReadBytes(40));
                    connectionId = connectionId.TrimEnd('.');

                    // The frame count written by WriteFaceRecording.
                    int frameCount = reader.ReadInt32();
                    if (frameCount < 0)
                        throw new UnityException(frameCount + " is a bad face frame count, aborting");

                    // The count is cut down to the whole frames left in the file, e.g. 1000 bytes
                    // left with 100-byte frames allows at most 10.
                    long availableFrames = (reader.BaseStream.Length - reader.BaseStream.Position) / FaceInput.ByteArrayLength;
                    if (frameCount > availableFrames)
                        frameCount = (int) availableFrames;
                    
                    var recording = FaceRecording.FromBytes(reader.ReadBytes(FaceRecording.CalculateByteArrayLength(frameCount)));
                    // The name comes from the first frame's id, falling back to the stored uid for
                    // an empty recording.
                    recording.faceName = recording.rawData.Count > 0 ? recording.rawData[0].faceId : uid; // NOT A PRETTY TRICK
                    recording.connectionId = connectionId;

                    recordings.Add(recording);
                }
            }
            return recordings;
        }
    }
}
