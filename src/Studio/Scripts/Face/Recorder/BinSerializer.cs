/*
 * Writes and reads the block of body profiles (bins) that is appended to a recording file.
 * WriteBins appends a tagged block of fixed-width records and then stores its start offset in the
 * header pointers. ReadBins seeks to that offset, checks the tag and rebuilds Bin objects. The two
 * methods must keep the same field order, because the records carry no field markers.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.API;
using Studio.Scripts.NorreNix.API;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Face.Recorder
{
    using Bin = global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
    public class BinSerializer
    {
        public static void WriteBins(string filepath, IReadOnlyList<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> bins)
        {
            long binPointer = 0;

            using (var stream = new FileStream(filepath, FileMode.Append, FileAccess.Write))
            using (var writer = new BinaryWriter(stream))
            {
                // In append mode the stream starts at the end of the file, so this position is
                // where the block begins. It later goes into pointers.binData, which ReadBins
                // receives as startOffset.
                binPointer = writer.BaseStream.Position;
                // ReadBins cuts this padded tag at its first '.', so the bytes after the tag must
                // contain one.
                writer.Write("binrcdng".ToByteArray(20));
                writer.Write(1);
                
                // Only bins with children are counted, matching the skip in the loop below; if the
                // two disagreed, ReadBins would read past or short of the records.
                writer.Write(bins.Count(b => b.Children.Count > 0));

                foreach (var bin in bins)
                {
                    if (bin.Children.Count == 0)
                        continue;

                    writer.Write(bin.ElementUid.ToByteArray(40));
                    writer.Write(bin.profileName.ToByteArray(40));

                    // ReadBins takes the colour as 4 bytes, so this array has to be that long to
                    // keep the floats after it aligned.
                    writer.Write(bin.ElementColor.ToByteArray());
                    Debug.Log("BinSerializer: Writting body profile " + bin.ElementColor);

                    // Fourteen floats follow, with AnkleHeight among them twice; ReadBins reads
                    // the same sequence, so any change here must be mirrored there.
                    writer.Write(bin.Model.AnkleHeight);

                    writer.Write(bin.Model.TotalHeight);
                    
                    writer.Write(bin.Model.ShoulderHeight);

                    writer.Write(bin.Model.HipHeight);

                    writer.Write(bin.Model.HipWidth);

                    writer.Write(bin.Model.ShoulderWidth);
                    
                    writer.Write(bin.Model.ArmSpan);

                    writer.Write(bin.Model.AnkleHeight);

                    writer.Write(bin.Model.FootLength);
                    writer.Write(bin.Model.HeelOffset);
                    writer.Write(bin.Model.KneeHeight);
                    writer.Write(bin.Model.ManusLength);

                    writer.Write(bin.Model.HipHeight2);
                    
                    writer.Write(bin.Model.HipWidth2);
                }
            }

            // The header is updated only after the using block has closed the stream, so the
            // appended block is flushed before the pointers are rewritten.
            var pointers = HeaderSerializer13.GetPointers(filepath);
            pointers.binData = binPointer;
            HeaderSerializer13.WritePointers(filepath, pointers);

            var sneakpeak = HeaderSerializer.SneakPeak(filepath);
            // The count is cast to a byte, so more than 255 bins wrap around, e.g. 300 is stored
            // as 44.
            sneakpeak.bins = (byte) bins.Count;
            HeaderSerializer.WriteSneakPeak(filepath, sneakpeak);
        }

        public static IList<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin> ReadBins(string filepath, long startOffset)
        {
            var bins = new List<Bin>();

            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            using (var reader = new BinaryReader(stream))
            {
                reader.BaseStream.Seek(startOffset, SeekOrigin.Begin);

                // An offset at the end of the file means nothing was appended there, and an empty
                // list is returned.
                if (reader.BaseStream.Position == reader.BaseStream.Length)
                {
                    Debug.Log("No bins included...");
                    return bins;
                }

                var headerString = Encoding.ASCII.GetString(reader.ReadBytes(20));
                // A tag with no '.' gives IndexOf -1, which makes Remove throw before the
                // comparison below is reached.
                headerString = headerString.Remove(headerString.IndexOf('.'));
                if (headerString != "binrcdng")
                    throw new UnityException(headerString + " is a bad face header, aborting");

                int version = reader.ReadInt32();
                int binCount = reader.ReadInt32();
                for (int i = 0; i < binCount; ++i)
                {
                    var uid = (reader.ReadBytes(40).BytesToString());

                    // Each record is rebuilt in the order WriteBins wrote it: uid, name, 4 colour
                    // bytes, then the fourteen floats.
                    var bin = new Bin(uid);
                    bin.Model.name = (reader.ReadBytes(40).BytesToString());

                    bin.Model._Color = (reader.ReadBytes(4).BytesToColor());
                    bin.Model.AnkleHeight = reader.ReadSingle();

                    bin.Model.TotalHeight = reader.ReadSingle();

                    bin.Model.ShoulderHeight = reader.ReadSingle();
                    
                    bin.Model.HipHeight = reader.ReadSingle();

                    bin.Model.HipWidth = reader.ReadSingle();
                    
                    bin.Model.ShoulderWidth = reader.ReadSingle();

                    bin.Model.ArmSpan = reader.ReadSingle();

                    bin.Model.AnkleHeight = reader.ReadSingle();
                    
                    bin.Model.FootLength = reader.ReadSingle();

                    bin.Model.HeelOffset = reader.ReadSingle();

                    bin.Model.KneeHeight = reader.ReadSingle();

                    bin.Model.ManusLength = reader.ReadSingle();

                    bin.Model.HipHeight2 = reader.ReadSingle();

                    bin.Model.HipWidth2 = reader.ReadSingle();

                    bins.Add(bin);
                }
            }

            return bins;
        }
    }
}
