/*
 * Reads and writes the studio's oldest binary formats with BinaryReader and BinaryWriter, so
 * numbers are little-endian and strings are either fixed-length ASCII or length-prefixed. The
 * recording, solution-list and meta readers catch any exception and log it. They then return null,
 * the solutions read so far, or an empty meta file, while the project file reader lets errors
 * reach its caller. Unix-second conversions serve the header stamps and the solution dates.
 * WriteProjectFile and ReadProjectFile must keep their fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Jalvorix.Smartsuit;
using Studio.Scripts.NorreNix.API;
using UnityEngine;

namespace NorreNix
{
    /// <summary>
    /// File signatures, the header stamp and the first file layouts: recording version 1, the
    /// project list version 1, the binary meta file and the project file.
    /// </summary>
    public class StudioSerializer_v1_0
    {
        /// <summary>
        /// Six-byte signatures at the start of the file kinds. Readers compare them with SameMagic
        /// before reading anything else.
        /// </summary>
        public static readonly byte[] rec_magic_number = { 82, 75, 75, 33, 83, 82 };
        public static readonly byte[] profiles_magic_number = { (byte)'R', (byte)'K', (byte)'K', (byte)'!', (byte)'S', (byte)'S' };
        public static readonly byte[] projects_magic_number = { (byte)'R', (byte)'K', (byte)'K', (byte)'!', (byte)'S', (byte)'P' };
        protected static readonly byte block_version = 1;
        public const int recordingVersion = 1;
        protected const int projectFileVersion = 1;

        /// <summary>
        /// DoctorAnalysis.status values of the sanity checks.
        /// </summary>
        public static class SanityStatus
        {
            public const int Corrupted = 1;
        }

        /// <summary>
        /// Seconds since 1970 (UTC) at the time of the call, written into file headers.
        /// </summary>
        public static int Timestamp
        {
            // DateTimeToUnixTimestamp converts to UTC first, so the local time zone does not
            // change the stamp. The int cast drops any fraction of a second.
            get { return (int)DateTimeToUnixTimestamp(DateTime.Now); }
        }

        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            // Example: one day after the epoch gives 86400.0. Times before the epoch give negative
            // values.
            return (dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Reverses DateTimeToUnixTimestamp and then converts to local time, so a round trip
            // keeps the instant but returns a Local DateTime.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
        }

        public static bool SameMagic(byte[] magic1, byte[] magic2)
        {
            return HeaderSerializer.SameMagic(magic1, magic2);
        }

        /// <summary>
        /// Version 1 layout: the version 2 layout of StudioSerializer_v1_1 without the hip
        /// positions. Returns null when the magic does not match or a read fails.
        /// </summary>
        public static RecInfo ReadRecording_v1_0(string path)
        {
            // Any exception is caught below and turns into null. This includes a file that ends
            // early, which makes a read throw EndOfStreamException.
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    var rec = new RecInfo();
                    rec.fullpath = path;
                    // The signature comes first; any other file returns null before more bytes are
                    // read.
                    if (!SameMagic(reader.ReadBytes(rec_magic_number.Length), rec_magic_number))
                    {
                        return null;
                    }
                    // After the 6-byte signature comes a fixed header: block version, 4 padding
                    // bytes, recording version, suit count, two OS bytes and a 4-byte stamp, 19
                    // bytes in all. Only the version and suit count are kept.
                    reader.ReadByte(); //data block version
                    reader.ReadBytes(4); //alignment
                    rec.Version = reader.ReadByte();
                    // The count is a single byte, so a file holds at most 255 suit blocks.
                    var suits = reader.ReadByte();
                    reader.ReadByte(); //os version
                    reader.ReadByte(); //os
                    reader.ReadInt32(); //timestamp

                    // Each suit block holds, in order: a block version, a 3-character name, a
                    // four-word unique id, firmware and bootloader words, the body model, the
                    // sensor list, and then the per-frame data.
                    for (int i = 0; i < suits; i++)
                    {
                        SSRInfo info = new SSRInfo();
                        reader.ReadByte(); //block version
                        // Exactly 3 bytes, decoded as ASCII, so any byte above 127 becomes '?'.
                        info.suitname = Encoding.ASCII.GetString(reader.ReadBytes(3));
                        info.suitIds = new SmartsuitHubInfo();
                        info.suitIds.unique_id = new uint[4];
                        for (int u = 0; u < 4; u++)
                        {
                            info.suitIds.unique_id[u] = reader.ReadUInt32();
                        }
                        info.suitIds.firmware = reader.ReadUInt32();
                        info.suitIds.bootloader = reader.ReadUInt32();

                        var body = new BodyModel();
                        // A fixed 32-byte field padded with NULs. Only trailing NULs are trimmed;
                        // NULs in the middle stay.
                        body.name = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                        // Nine floats follow in a fixed order, and reordering these reads would
                        // shift every later field.
                        body.TotalHeight = reader.ReadSingle();
                        body.ShoulderHeight = reader.ReadSingle();
                        body.HipHeight = reader.ReadSingle();
                        body.HipWidth = reader.ReadSingle();
                        body.ShoulderWidth = reader.ReadSingle();
                        body.ArmSpan = reader.ReadSingle();
                        body.AnkleHeight = reader.ReadSingle();
                        body.FootLength = reader.ReadSingle();
                        body.HeelOffset = reader.ReadSingle();
                        body.color = reader.ReadBytes(3);
                        info.bodyModel = body;

                        // The sensor count is one byte, 0 to 255. It also sets the size of each
                        // raw frame read below.
                        int sensors = reader.ReadByte();
                        info.sensorInfo = new SmartsuitSensorsInfo { details = new SmartsuitSensorInfo[sensors] };
                        for (int s = 0; s < sensors; s++)
                        {
                            var sensor = new SmartsuitSensorInfo { id_unique = new uint[4] };
                            for (int u = 0; u < 4; u++)
                            {
                                sensor.id_unique[u] = reader.ReadUInt32();
                            }
                            sensor.version = reader.ReadUInt32();
                            info.sensorInfo.details[s] = sensor;
                        }

                        // The ts count sets how many ints go to AddT. The frames count sets how
                        // many floats go to AddS and how many raw records go to AddRaw, and the
                        // two counts are independent.
                        int frames = reader.ReadInt32();
                        int ts = reader.ReadInt32();
                        for (int t = 0; t < ts; t++)
                        {
                            info.AddT(reader.ReadInt32());
                        }
                        for (int f = 0; f < frames; f++)
                        {
                            info.AddS(reader.ReadSingle());
                        }
                        for (int f = 0; f < frames; f++)
                        {
                            // Each raw record is 4 bytes plus 60 per sensor. For example, 10
                            // sensors give 604 bytes per frame.
                            info.AddRaw(reader.ReadBytes(4 + 60 * sensors));
                        }
                        rec.AddInfo(info);
                    }
                    // This reader sets the text version itself; the numeric Version keeps the
                    // header byte.
                    rec.version = "v1.0";
                    // The stream position after the last suit block, that is, how many bytes the
                    // parsed data took. Bytes after it are not read.
                    rec.LengthInBinaryFile = reader.BaseStream.Position;
                    return rec;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to read file " + ex.Message + "\n" + ex.StackTrace);
                // A failed read returns null, the same as a wrong signature; only the log tells
                // the two apart.
                return null;
            }
        }

        /// <summary>
        /// Reached for a recording signature with a version no reader knows: nothing can be read.
        /// </summary>
        public static RecInfo ReadRecV0_1(string path)
        {
            // The header version is read again here only so the log can name it.
            Debug.LogError("Unknown recording version " + HeaderSerializer.ReadRecordingFileVersion(path) + " in " + path);
            return null;
        }

        /// <summary>
        /// Project list version 1: the version 3 layout of WriteSettings without the settings,
        /// only the solutions.
        /// </summary>
        public static List<Solution> ReadSolutions(string path)
        {
            // Created before the try, so a failure midway returns the solutions already read
            // rather than nothing.
            var solutions = new List<Solution>();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    if (!SameMagic(reader.ReadBytes(projects_magic_number.Length), projects_magic_number))
                    {
                        // A wrong signature gives an empty list, not null.
                        return solutions;
                    }
                    reader.ReadInt32(); //version
                    // After the signature come an int version, which is skipped, and an int count.
                    // Each solution then holds an int byte length, that many ASCII path bytes, and
                    // a double of Unix seconds.
                    int size = reader.ReadInt32();
                    for (int i = 0; i < size; i++)
                    {
                        var sol = new Solution();
                        // The length is read inside the argument, before the path bytes. A
                        // negative length makes ReadBytes throw, which ends the read with the list
                        // built so far.
                        sol.path = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
                        // Stored as Unix seconds and turned into local time.
                        sol.creationDate = UnixTimeStampToDateTime(reader.ReadDouble());
                        solutions.Add(sol);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to read solutions. Invalid format.\n" + ex.Message);
            }
            return solutions;
        }

        /// <summary>
        /// Binary meta file: the regions only (name, start, end, loop). A file that does not read
        /// gives an empty meta file.
        /// </summary>
        public static RecMetaFile ReadMetaFile(string path)
        {
            // This format has no signature: the file starts directly with the region count.
            var meta = new RecMetaFile();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // Each region holds a length-prefixed name, start and end floats, and a
                    // one-byte bool. Loop offsets and the other region settings are not in this
                    // format and keep their defaults.
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var region = new RecRegion();
                        region.name = reader.ReadString();
                        region.StartTime = reader.ReadSingle();
                        region.EndTime = reader.ReadSingle();
                        region.loop = reader.ReadBoolean();
                        meta.regions.Add(region);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to read binary meta file " + path + "\n" + ex.Message);
                // Returns a new meta file rather than the one being filled, so regions read before
                // the failure are discarded.
                return new RecMetaFile();
            }
            return meta;
        }

        public static void WriteProjectFile(string path, ProjectFile project)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other openers
            // out during the write.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                // Layout: signature, int file version, 16 Guid bytes, the project version, name,
                // recording count, export folder, then two string lists. ReadProjectFile reads
                // them in the same order.
                writer.Write(projects_magic_number);
                writer.Write(projectFileVersion);
                writer.Write(project.Guid.ToByteArray());
                writer.Write(project.Version);
                // Null strings are written as empty, so they read back as empty strings rather
                // than null.
                writer.Write(project.projectName ?? "");
                writer.Write(project.numOfRecordings);
                writer.Write(project.exportFolder ?? "");
                // A null list is written as a count of 0, so it reads back as an empty list.
                WriteStrings(writer, project.openHierarchy);
                WriteStrings(writer, project.defaultProfileNames);
            }
        }

        /// <summary>
        /// Throws when the file is not a project file; the persistor falls back to a default.
        /// </summary>
        public static ProjectFile ReadProjectFile(string path)
        {
            // Nothing is caught here: a missing file, a wrong signature or a file that ends early
            // throws to the caller.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                if (!SameMagic(reader.ReadBytes(projects_magic_number.Length), projects_magic_number))
                {
                    throw new InvalidDataException("Not a project file: " + path);
                }
                // The file version is skipped, so every version number is read with this one
                // layout.
                reader.ReadInt32(); //version
                var project = new ProjectFile();
                // Guid.ToByteArray and new Guid(byte[]) use the same byte order, so the Guid
                // round-trips.
                project.Guid = new Guid(reader.ReadBytes(16));
                project.Version = reader.ReadInt32();
                project.projectName = reader.ReadString();
                project.numOfRecordings = reader.ReadInt32();
                project.exportFolder = reader.ReadString();
                project.openHierarchy = ReadStrings(reader);
                project.defaultProfileNames = ReadStrings(reader);
                return project;
            }
        }

        static void WriteStrings(BinaryWriter writer, List<string> strings)
        {
            // Writes the count first, then each string with BinaryWriter's length prefix. For
            // example, a list holding "a" and null writes 2, "a", "".
            writer.Write(strings == null ? 0 : strings.Count);
            if (strings == null) return;
            foreach (var s in strings)
            {
                writer.Write(s ?? "");
            }
        }

        static List<string> ReadStrings(BinaryReader reader)
        {
            var strings = new List<string>();
            // A negative count gives an empty list, since the loop does not run.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                strings.Add(reader.ReadString());
            }
            return strings;
        }
    }
}
