/*
 * Saves a body model profile in a fixed binary layout (format version 5) and reads it back.
 * Writing moves any existing file aside as a backup and writes the record. It then reads the
 * record back through ReadBodyModel and compares the name and arm span, retrying up to ten times.
 * At the end it either deletes the backup or puts it back in place. Reading checks the leading
 * signature and falls back to BodyModel.Default() for a missing file, a wrong signature or a parse
 * error. Both methods walk the fields in the same order, and that order must stay identical for a
 * profile to round-trip.
 */
using System;
using System.IO;
using System.Text;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace NorreNix
{
    // Serialization dedicated for body model and studio profiles
    public class BodyModelSerializer5
    {
        /// <summary>
        /// Written right after the signature as a 32-bit int, and StudioSerializer.ReadBodyModel
        /// sends files carrying this value to this class's reader.
        /// </summary>
        public const int currentProfileFileVersion = 5;

        /// <summary>
        /// Six-byte signature at the start of each profile this class writes; ReadBodyModel rejects
        /// a file whose first six bytes differ.
        /// </summary>
        protected static readonly byte[] profiles_magic_number = {
            (byte)'R', (byte)'K', (byte)'K', (byte)'!', (byte)'S', (byte)'S'
        };


        /// <summary>
        /// A profile is written even if none existed before, but then no backup is made, so a write
        /// that never verifies leaves no file at all.
        /// </summary>
        public static void WriteBodyModel(string path, BodyModel profile)
        {
            Debug.Log("Writing with BodyModelSerializer5");
            bool writing = false;

            // Allows at most ten attempts, and trial counts down so trial == 9 marks the first
            // pass and 10 - trial is the number of attempts made.
            int trial = 10;
            while (!writing && trial > 0)
            {
                trial--;
                // Only the first attempt moves the original profile to the backup; later attempts
                // overwrite the failed write and keep the backup.
                if (trial == 9 && File.Exists(path))
                {
                    // File.Move throws when the destination exists, so any older backup is removed
                    // first.
                    if (File.Exists(path + ".backup"))
                    {
                        File.Delete(path + ".backup");
                    }
                    File.Move(path, path + ".backup");
                }

                // FileMode.Create truncates what a previous attempt left behind. FileShare.None
                // keeps other handles out until the using block closes the file, and that close
                // must happen before the read-back below.
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = new BinaryWriter(file))
                {
                    // Layout starts with the 6-byte signature, the int32 version, the int32 uuid
                    // byte count and the ASCII uuid, then the name; for uuid "abc" the name field
                    // begins at byte 6 + 4 + 4 + 3 = 17.
                    writer.Write(profiles_magic_number);
                    writer.Write(currentProfileFileVersion);
                    var uuidBytes = Encoding.ASCII.GetBytes(profile.uuid);
                    writer.Write(uuidBytes.Length);
                    writer.Write(uuidBytes);
                    // The name is stored in a fixed 32-byte field padded with zeros; a longer name
                    // is cut to 32 bytes.
                    var nameBytes = new byte[32];
                    var profBytes = Encoding.UTF8.GetBytes(profile.name);
                    Buffer.BlockCopy(profBytes, 0, nameBytes, 0, Math.Min(profBytes.Length, 32));
                    writer.Write(nameBytes, 0, 32);
                    // The reader takes exactly three raw bytes here, so color must be three bytes
                    // long or every later field is read from the wrong offset.
                    writer.Write(profile.color);
                    writer.Write(profile.TotalHeight);
                    writer.Write(profile.ShoulderHeight);
                    writer.Write(profile.HipHeight);
                    writer.Write(profile.HipWidth);
                    writer.Write(profile.ShoulderWidth);
                    writer.Write(profile.ArmSpan);
                    writer.Write(profile.FootLength);
                    writer.Write(profile.AnkleHeight);
                    writer.Write(profile.HeelOffset);
                    // Stored as one byte, 1 for true and 0 for false; the reader treats only 1 as
                    // true.
                    writer.Write((byte)(profile.HasShoes ? 1 : 0));
                    writer.Write(profile.KneeHeight);
                    writer.Write(profile.ManusLength);
                    writer.Write(profile.HipHeight2);
                    writer.Write(profile.HipWidth2);
                    writer.Write(profile.HandLength);
                    writer.Write(profile.HandWidth);
                    writer.Write(profile.IndexLength);
                    writer.Write(profile.RingLength);
                    writer.Write(profile.PinkyLength);
                    writer.Write(profile.ThumbLength);
                    writer.Write(profile.Male);
                    writer.Write(profile.Female);
                    writer.Write(profile.Weight);
                }
                // Only the name and arm span are compared. A read error yields
                // BodyModel.Default(), and the loop runs again whenever either value differs.
                BodyModel readModel = ReadBodyModel(path);
                writing = (readModel.name == profile.name && readModel.ArmSpan == profile.ArmSpan);
            }

            // Decides the outcome for both ways out of the loop, including the case where all ten
            // attempts ran without a match.
            BodyModel tmpRead = ReadBodyModel(path);
            writing = (tmpRead.name == profile.name && tmpRead.ArmSpan == profile.ArmSpan);

            // The logged attempt count is 1 after a first-try success and 10 when every attempt
            // was used.
            Debug.Log("File written successfully " + writing + " on trial " + (10 - trial));

            if (writing)
            {
                if (File.Exists(path + ".backup"))
                {
                    Debug.Log("Cleaning backup " + path + ".backup");
                    File.Delete(path + ".backup");
                }

            }
            else
            {
                Debug.Log("Failed... restoring backup.");
                // The file at path must go first because File.Move will not overwrite it; if no
                // backup exists, the unverified file is just removed.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (File.Exists(path + ".backup"))
                {
                    File.Move(path + ".backup", path);
                }
            }
        }

        public static BodyModel ReadBodyModel(string path)
        {
            
            if (!File.Exists(path))
            {
                return BodyModel.Default();
            }

            // Opening the file sits outside the try, so only errors raised while parsing are
            // turned into the default model.
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var reader = new BinaryReader(file))
            {
                try
                {
                    var magicNumber = reader.ReadBytes(profiles_magic_number.Length);
                    // A short file gives fewer than six bytes here, which fails the comparison
                    // rather than throwing.
                    if (!StudioSerializer.SameMagic(magicNumber, profiles_magic_number))
                    {
                        Debug.LogError("Invalid file format");
                        return BodyModel.Default();
                    }
                    // The version is read to step past it; the rest of the record is parsed the
                    // same way whatever its value.
                    var version = reader.ReadInt32();
                    BodyModel body = new BodyModel();
                    
                    var uuidsize = reader.ReadInt32();
                    body.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidsize));
                    // Trailing zero padding from the fixed field is trimmed, so a 5-byte name
                    // comes back without its 27 padding bytes.
                    body.name = Encoding.UTF8.GetString(reader.ReadBytes(32)).TrimEnd((char) 0);
                    body.color = reader.ReadBytes(3);
                    body.TotalHeight = reader.ReadSingle();
                    body.ShoulderHeight = reader.ReadSingle();
                    body.HipHeight = reader.ReadSingle();
                    body.HipWidth = reader.ReadSingle();
                    body.ShoulderWidth = reader.ReadSingle();
                    body.ArmSpan = reader.ReadSingle();
                    body.FootLength = reader.ReadSingle();
                    body.AnkleHeight = reader.ReadSingle();
                    body.HeelOffset = reader.ReadSingle();
                    body.HasShoes = reader.ReadByte() == 1;
                    body.KneeHeight = reader.ReadSingle();
                    body.ManusLength = reader.ReadSingle();
                    body.HipHeight2 = reader.ReadSingle();
                    body.HipWidth2 = reader.ReadSingle();
                    body.HandLength = reader.ReadSingle();
                    body.HandWidth = reader.ReadSingle();
                    body.IndexLength = reader.ReadSingle();
                    body.RingLength = reader.ReadSingle();
                    body.PinkyLength = reader.ReadSingle();
                    body.ThumbLength = reader.ReadSingle();
                    body.Male = reader.ReadSingle();
                    body.Female = reader.ReadSingle();
                    body.Weight = reader.ReadSingle();
                    // Records where the model came from; this value is not part of the stored
                    // bytes.
                    body.absolutePath = path;
                    return body;
                }
                catch (Exception e)
                {
                    // A file cut short makes ReadInt32 or ReadSingle throw at the end of the
                    // stream, which lands here.
                    Debug.LogError("Failed to read body models. Invalid format.\n" + e.Message+"\n"+e.StackTrace);
                    return BodyModel.Default();
                }

            }
        }
    }
}
