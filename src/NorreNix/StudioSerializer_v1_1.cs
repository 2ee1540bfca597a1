/*
 * Reads and writes three binary formats: suit recordings, application settings with a list of
 * solution paths, and single body-model profiles. WriteRecording and ReadRecording_v1_1 handle
 * recording fields in the same order. SanityCheck_v1_1 walks that layout by byte offsets taken
 * from the Doctor_v1_1 sizes, then compares where it stops with the file length. ReadSettings
 * picks a parser from the integer that FileSameMagic and ReadFileVersion find after the magic
 * number. Body models are written with a backup that is kept or restored after the file is read
 * back through ReadBodyModel. Changing a writer's field order or widths means changing its reader,
 * and for recordings the Doctor_v1_1 sizes too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit;
using Studio.Scripts.NorreNix.API;
using UnityEngine;

namespace NorreNix
{
    
    /// <summary>
    /// Builds on StudioSerializer_v1_0, whose ReadSolutions still parses version 1 settings files.
    /// </summary>
    public class StudioSerializer_v1_1 : StudioSerializer_v1_0 {
        /// <summary>
        /// OS version byte, stored in every recording header right after the suit count.
        /// </summary>
        static readonly byte os_version = 5;
        /// <summary>
        /// Recording format version, written as one byte in the header; SanityCheck_v1_1 only walks
        /// files reporting this value, and its unsupported-version message prints it.
        /// </summary>
        protected const byte file_version = 2;
        /// <summary>
        /// Hides the inherited constant of the same name, so StudioSerializer_v1_1.recordingVersion
        /// yields this class's file_version.
        /// </summary>
        public new const int recordingVersion = file_version;
        /// <summary>
        /// Appends one recording to path; FileMode.Append extends an existing file rather than
        /// replacing it, so the header lands at offset zero only for a new or empty file. The byte
        /// order of every field below is the layout that ReadRecording_v1_1 and SanityCheck_v1_1
        /// depend on.
        /// </summary>
        public static void WriteRecording(RecInfo rec, string path)
        {
            using (var ms = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None)) {
                using (var writer = new BinaryWriter(ms)) {
                    //Header
                    writer.Write(rec_magic_number);
                    writer.Write(block_version);
                    // Four zero bytes of padding, which the reader skips with ReadBytes(4).
                    writer.Write(new byte[4]);
                    writer.Write(file_version);
                    // The suit count is cast to one byte, so a count above 255 wraps;
                    // RecordingsNumber reads this byte back at offset 12.
                    writer.Write((byte)rec.ssrInfo.Count);
                    writer.Write(os_version);
                    // Platform byte; the reader reads and discards it.
                    writer.Write((byte)1); //OS = windows
                    // The reader consumes four bytes here with ReadInt32 and discards them; the
                    // 19-byte FILE_HEADER_SIZE counts this slot as four bytes.
                    writer.Write(Timestamp);

                    //Suits 
                    foreach (var info in rec.ssrInfo) {
                        // Starts each suit block with the block version; the reader takes it as a
                        // one-byte field and ignores it.
                        writer.Write(block_version);
                        // Pads the suit name to three characters with spaces, changing the
                        // caller's info.suitname in place; e.g. "AB" becomes "AB ".
                        while (info.suitname.Length < 3) {
                            info.suitname += " ";
                        }
                        // Only the first three ASCII characters are stored, so "ABCDE" is written
                        // as "ABC"; non-ASCII characters become '?'.
                        writer.Write(Encoding.ASCII.GetBytes(info.suitname.Substring(0, 3)));

                        // An id that is missing or not exactly four words long is written as 16
                        // zero bytes, so the suit header keeps its fixed 100-byte size.
                        if (info.suitIds.unique_id != null && info.suitIds.unique_id.Length == 4) {
                            writer.Write(info.suitIds.unique_id[0]);
                            writer.Write(info.suitIds.unique_id[1]);
                            writer.Write(info.suitIds.unique_id[2]);
                            writer.Write(info.suitIds.unique_id[3]);
                        } else {
                            writer.Write(0u);
                            writer.Write(0u);
                            writer.Write(0u);
                            writer.Write(0u);
                        }
                        // Read back with ReadUInt32; SUIT_HEADER_SIZE budgets four bytes for each
                        // of these two fields.
                        writer.Write(info.suitIds.firmware);
                        writer.Write(info.suitIds.bootloader);

                        // Fixed 32-byte slot for the body name; unused bytes stay zero, and the
                        // reader strips them with TrimEnd('\0').
                        byte[] charray = new byte[32];
                        BodyModel body;
                        // A suit without a body model gets BodyModel.Default(), renamed "Default",
                        // so the block still has measurements to write.
                        if (info.bodyModel != null) {
                            body = info.bodyModel;
                        } else {
                            body = BodyModel.Default();
                            body.name = "Default";
                        }
                        byte[] bytes = Encoding.ASCII.GetBytes(body.name);
                        // The name must fit in 32 ASCII bytes; a longer one makes BlockCopy throw
                        // out of WriteRecording.
                        Buffer.BlockCopy(bytes, 0, charray, 0, bytes.Length);
                        writer.Write(charray, 0, 32);

                        // Nine floats in this order; the reader assigns them in the same order,
                        // with AnkleHeight before FootLength, which is the reverse of the profile
                        // files.
                        writer.Write(body.TotalHeight);
                        writer.Write(body.ShoulderHeight);
                        writer.Write(body.HipHeight);
                        writer.Write(body.HipWidth);
                        writer.Write(body.ShoulderWidth);
                        writer.Write(body.ArmSpan);
                        writer.Write(body.AnkleHeight);
                        writer.Write(body.FootLength);
                        writer.Write(body.HeelOffset);
                        // The reader takes exactly three bytes for the color, so body.color is
                        // expected to hold three entries.
                        writer.Write(body.color);

                        //Sensors
                        writer.Write((byte)info.sensorCount);
                        // Writes sensorCount entries of 20 bytes each (four id words and a
                        // version) after the one-byte count above. That count byte closes the
                        // 100-byte suit header, which is why SanityCheck_v1_1 reads it at
                        // SUIT_HEADER_SIZE - 1.
                        for (int ii = 0; ii < info.sensorCount; ii++) {
                            SmartsuitSensorInfo sensor_info;
                            // When details is null or shorter than sensorCount, the missing slots
                            // are written from a new SmartsuitSensorInfo with a zeroed four-word
                            // id, so the number of entries matches the count byte.
                            if (info.sensorInfo.details != null && ii <= info.sensorInfo.details.Length - 1) {
                                sensor_info = info.sensorInfo.details[ii];
                            } else {
                                sensor_info = new SmartsuitSensorInfo();
                                sensor_info.id_unique = new uint[4];
                            }
                            writer.Write(sensor_info.id_unique[0]);
                            writer.Write(sensor_info.id_unique[1]);
                            writer.Write(sensor_info.id_unique[2]);
                            writer.Write(sensor_info.id_unique[3]);
                            writer.Write(sensor_info.version);
                        }

                        //Frames
                        writer.Write(info.FramesCount);
                        // The frame count l, written just before this, is followed by the length
                        // of tData and its values. The reader then reads exactly l entries each of
                        // sData, hip positions and raw blocks, so those three lists must each hold
                        // FramesCount entries for the file to parse.
                        writer.Write(info.tData.Count);
                        foreach (int t in info.tData) {
                            writer.Write(t);
                        }
                        foreach (float s in info.sData) {
                            writer.Write(s);
                        }
                        // Each hip position takes 12 bytes, x, y then z, matching HIP_BLOCK_SIZE.
                        foreach (Vector3 hip in info.hipPositions) {
                            writer.Write(hip.x);
                            writer.Write(hip.y);
                            writer.Write(hip.z);
                        }
                        // Raw blocks have no length prefix; the reader assumes each is 4 bytes
                        // plus 60 per sensor, e.g. 124 bytes with two sensors.
                        foreach (byte[] raw in info.rawData) {
                            writer.Write(raw);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Byte sizes of the recording layout, used by SanityCheck_v1_1 to jump over each section
        /// without parsing it.
        /// </summary>
        protected class Doctor_v1_1{
            /// <summary>
            /// With the suit count at offset 12 (see RecordingsNumber), seven header bytes run from
            /// there: count, OS version, OS byte and the four-byte slot.
            /// </summary>
            public static readonly uint FILE_HEADER_SIZE = 19;
            /// <summary>
            /// Adds up to 100: block version 1, name 3, unique id 16, firmware 4, bootloader 4,
            /// body name 32, nine floats 36, color 3 and sensor count 1.
            /// </summary>
            public static readonly uint SUIT_HEADER_SIZE = (uint)(1 + 3 + 16 + 4 + 4 + 32 + 9 * 4 + 3 + 1);
            /// <summary>
            /// One sensor entry: a 16-byte unique id plus a 4-byte version.
            /// </summary>
            public static readonly uint SUIT_SENSOR_INFO_SIZE = (uint)(16 + 4);
            public static readonly uint T_BLOCK_SIZE = 4;
            public static readonly uint S_BLOCK_SIZE = 4;
            public static readonly uint HIP_BLOCK_SIZE = 3 * 4;
            /// <summary>
            /// Each raw frame block is a 4-byte head followed by 60 bytes per sensor.
            /// </summary>
            public static readonly uint RAW_BLOCK_HEAD = 4;
            public static readonly uint RAW_BLOCK_SIZE = 60;
        }
        /// <summary>
        /// Result of SanityCheck_v1_1: status 0 when the walked size matches the file, 1 when it
        /// does not, 2 when the file version is not 2; description is a readable summary.
        /// </summary>
        public struct DoctorAnalysis{
            public int status;
            public string description;
        }
        /// <summary>
        /// Walks a version 2 recording by arithmetic instead of parsing it. It reads only the suit
        /// count, each suit's sensor count and the two frame counts, adding section sizes to ptr.
        /// Example: one suit, 2 sensors, 10 frames and 3 t values give 19 + 100 + 40 + 8 + 12 + 40
        /// + 120 + 10 × 124 = 1579, so the file must be exactly 1579 bytes.
        /// </summary>
        public static StudioSerializer_v1_1.DoctorAnalysis SanityCheck_v1_1 (string path) {
            System.Int32 record_version = global::Studio.Scripts.NorreNix.API.HeaderSerializer.ReadRecordingFileVersion(path);

            if (record_version == 2) {
                // Loads the whole file; nothing here catches exceptions, so a count that moves ptr
                // past the array makes the indexing or BitConverter.ToInt32 throw to the caller.
                var data = File.ReadAllBytes(path);
                byte number_of_suits = RecordingsNumber (ref data);

                int ptr = (int)StudioSerializer_v1_1.Doctor_v1_1.FILE_HEADER_SIZE;
                for (int ii = 0; ii < number_of_suits; ii++) {
                    // The sensor count is the last byte of the suit header, read before ptr moves
                    // past it.
                    byte number_of_sensors = data [ptr + StudioSerializer_v1_1.Doctor_v1_1.SUIT_HEADER_SIZE - 1];
                    ptr += (int)StudioSerializer_v1_1.Doctor_v1_1.SUIT_HEADER_SIZE + number_of_sensors * (int)StudioSerializer_v1_1.Doctor_v1_1.SUIT_SENSOR_INFO_SIZE;

                    // BitConverter uses the machine's byte order while BinaryWriter always writes
                    // little-endian, so these reads agree with the writer on little-endian hosts.
                    int l = BitConverter.ToInt32 (data, ptr);
                    ptr += 4;
                    int t_length = BitConverter.ToInt32 (data, ptr);
                    ptr += 4;
                    // Only the t section uses t_length; the s, hip and raw sections each scale
                    // with l.
                    ptr += (int)((uint)t_length * StudioSerializer_v1_1.Doctor_v1_1.T_BLOCK_SIZE);
                    ptr += (int)((uint)l * StudioSerializer_v1_1.Doctor_v1_1.S_BLOCK_SIZE);
                    ptr += (int)((uint)l * StudioSerializer_v1_1.Doctor_v1_1.HIP_BLOCK_SIZE);
                    ptr += (int)((uint)l * (StudioSerializer_v1_1.Doctor_v1_1.RAW_BLOCK_HEAD + StudioSerializer_v1_1.Doctor_v1_1.RAW_BLOCK_SIZE * number_of_sensors));
                }
                // Trailing bytes and a truncated file both give status 1, since any difference
                // from data.Length counts.
                bool file_check_okay = ptr == data.Length;
                return new StudioSerializer_v1_1.DoctorAnalysis
                {
                    status = file_check_okay?0:1,
                    description = "v2 - suits: " + number_of_suits +
                                  " - frames:  head: " + ptr + " total : " + data.Length + " - status: " + (file_check_okay ? "It looks fine to me" : "it doesnt look good")
                };
            }
            // Any version other than 2 ends here with status 2, without reading the file further.
            return new StudioSerializer_v1_1.DoctorAnalysis{
                status = 2,
                description = "I can only understand version " + file_version + " recordings."
            };
        }
        /// <summary>
        /// Parses a recording written by WriteRecording into a RecInfo. It returns null when the
        /// magic number does not match or when any read fails, and it logs failures with their
        /// stack trace instead of throwing.
        /// </summary>
        public static RecInfo ReadRecording_v1_1(string path)
        {
            Debug.Log("Reading recording v1_1 " + path);

            try
            {
                using (FileStream ms = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(ms))
                    {
                        var rec = new RecInfo();
                        rec.fullpath = path;
                        // Header

                        if (!StudioSerializer.SameMagic(reader.ReadBytes(rec_magic_number.Length), rec_magic_number))
                        {
                            return null;
                        }
                        reader.ReadByte(); //data block version
                        reader.ReadBytes(4); //alignment
                        // Only the file version is kept from the header; the block version,
                        // padding, OS bytes and four-byte slot are read and dropped to keep the
                        // stream aligned.
                        rec.Version = reader.ReadByte(); //File version
                        var suits = reader.ReadByte();

                        var os_v = reader.ReadByte(); //os version

                        reader.ReadByte(); //os
                        reader.ReadInt32();

                        for (int i = 0; i < suits; i++)
                        {
                            SSRInfo info = new SSRInfo();

                            // Per-suit block version, read only to advance the stream.
                            var _header_size = reader.ReadByte();
                            var charray = reader.ReadBytes(3);

                            // Three-character name, including any trailing spaces the writer used
                            // as padding.
                            string SUITNAME = Encoding.ASCII.GetString(charray);

                            info.suitIds = new SmartsuitHubInfo();
                            info.suitIds.unique_id = new uint[4];
                            info.suitIds.unique_id[0] = reader.ReadUInt32();
                            info.suitIds.unique_id[1] = reader.ReadUInt32();
                            info.suitIds.unique_id[2] = reader.ReadUInt32();
                            info.suitIds.unique_id[3] = reader.ReadUInt32();
                            info.suitIds.firmware = reader.ReadUInt32();
                            info.suitIds.bootloader = reader.ReadUInt32();

                            // TrimEnd strips the zero padding of the 32-byte slot; a 32-character
                            // name has no padding to strip.
                            string name = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                            float totalHeight = reader.ReadSingle();
                            float shoulderHeight = reader.ReadSingle();
                            float hipHeight = reader.ReadSingle();
                            float hipwidth = reader.ReadSingle();
                            float shoulderWidth = reader.ReadSingle();
                            float armSpan = reader.ReadSingle();
                            float footHeight = reader.ReadSingle();
                            float footlength = reader.ReadSingle();
                            float heelOffsetZ = reader.ReadSingle();
                            byte[] col = reader.ReadBytes(3);

                            // The sensor count sizes both the details array and every raw block
                            // below.
                            int number_sensors = reader.ReadByte();
                            info.sensorInfo = new SmartsuitSensorsInfo {
                                details = new SmartsuitSensorInfo[number_sensors]
                            };

                            for (int ii = 0; ii < number_sensors; ii++) {
                                var sensor_info = new SmartsuitSensorInfo {
                                    id_unique = new UInt32[4]
                                };
                                sensor_info.id_unique[0] = reader.ReadUInt32();
                                sensor_info.id_unique[1] = reader.ReadUInt32();
                                sensor_info.id_unique[2] = reader.ReadUInt32();
                                sensor_info.id_unique[3] = reader.ReadUInt32();
                                sensor_info.version = reader.ReadUInt32();
                                info.sensorInfo.details[ii] = sensor_info;
                            }
                            // The frame count l is read here but used only after the t values,
                            // which carry their own count tl.
                            int l = reader.ReadInt32();

                            info.suitname = SUITNAME;
                            info.bodyModel = new BodyModel
                            {
                                name = name,
                                color = col,
                                TotalHeight = totalHeight,
                                HipHeight = hipHeight,
                                ShoulderHeight = shoulderHeight,
                                HipWidth = hipwidth,
                                ShoulderWidth = shoulderWidth,
                                ArmSpan = armSpan,
                                AnkleHeight = footHeight,
                                FootLength = footlength,
                                HeelOffset = heelOffsetZ
                            };

                            int tl = reader.ReadInt32();
                            for (int l1 = 0; l1 < tl; l1++)
                            {
                                info.AddT(reader.ReadInt32());
                            }

                            for (int l1 = 0; l1 < l; l1++)
                            {
                                info.AddS(reader.ReadSingle());
                            }

                            for (int l1 = 0; l1 < l; l1++)
                            {
                                info.AddHipPosition(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
                            }

                            // Matches RAW_BLOCK_HEAD + RAW_BLOCK_SIZE × sensors in Doctor_v1_1; if
                            // the file ends early, ReadBytes returns fewer bytes instead of
                            // throwing.
                            var raw_data_block_size = 4 + 60 * number_sensors;
                            for (int l1 = 0; l1 < l; l1++)
                            {
                                info.AddRaw(reader.ReadBytes(raw_data_block_size));
                            }

                            rec.AddInfo(info);
                        }

                        rec.version = "v1.1";
                        // Stream position after the last suit, i.e. how many bytes the recording
                        // occupied; anything after it is left unread.
                        rec.LengthInBinaryFile = reader.BaseStream.Position;
                        return rec;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to read file " + ex.Message + "\n" + ex.StackTrace);

                return null;
            }
        }

        /// <summary>
        /// The error flag on Obsolete turns any compiled call into an error, so this body runs only
        /// if invoked through reflection.
        /// </summary>
        [Obsolete("Deprecated function, please use WriteSettings instead", true)]
        public static void WriteSolutions(string path, List<Solution> solutions)
        {
            Debug.LogWarning("Deprecated function, please use WriteSettings");
        }

        [Obsolete("Deprecated function, please use ReadSettings instead", true)]
        public static List<Solution> ReadSolutions(string path)
        {
            Debug.LogWarning("Deprecated function, please use ReadSettings");
            return new List<Solution>();
        }

        /// <summary>
        /// Settings format version, written after the settings magic; ReadSettings routes version 3
        /// to ReadSettingsInternal.
        /// </summary>
        protected const int currentProjectListFileVersion = 3;

        /// <summary>
        /// Replaces any existing file, since deleting first makes the Append-mode stream start at
        /// byte zero. The layout is magic, version, port, auto-quality flag, quality level and
        /// volume, then a count and, per solution, a byte length, the ASCII path and a double
        /// timestamp.
        /// </summary>
        public static void WriteSettings(string path, StudioSettings settings)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using (FileStream ms = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    writer.Write(projects_magic_number);
                    writer.Write(currentProjectListFileVersion);
                    writer.Write(settings.portNumber);
                    writer.Write(settings.autoQuality);
                    writer.Write(settings.qualityLevel);
                    writer.Write(settings.volume);

                    writer.Write(settings.solutions.Count);
                    foreach (Solution sol in settings.solutions)
                    {
                        // Non-ASCII characters in the path become '?', so such paths do not
                        // round-trip.
                        byte[] bytes = Encoding.ASCII.GetBytes(sol.path);

                        // The length is in bytes of the encoded path, which the reader passes to
                        // ReadBytes.
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                        // Read back with ReadDouble and converted through UnixTimeStampToDateTime.
                        writer.Write(DateTimeToUnixTimestamp(sol.creationDate));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new StudioSettings when the file is absent, has a different magic number, or
        /// has a version other than 1 or 3.
        /// </summary>
        public static StudioSettings ReadSettings(string path)
        {
            if (!File.Exists(path))
            {
                return new StudioSettings();
            }
            else
            {
                if (FileSameMagic(path, projects_magic_number))
                {
                    switch (ReadFileVersion(path, projects_magic_number))
                    {
                        // Version 1 files carry only solutions and are parsed by the v1.0 reader;
                        // every other setting stays as a new StudioSettings sets it.
                        case 1:
                            return new StudioSettings { solutions = StudioSerializer_v1_0.ReadSolutions(path) };
                        case 3:
                            return ReadSettingsInternal(path);
                    }
                }
            }
            return new StudioSettings();
        }

        /// <summary>
        /// Reads the version 3 layout. It checks the file and magic again so it can be called
        /// directly, and it turns any read error into a logged default StudioSettings.
        /// </summary>
        protected static StudioSettings ReadSettingsInternal(string path)
        {
            if(!File.Exists(path))
            {
                return new StudioSettings();
            }

            using (FileStream ms = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    try
                    {
                        StudioSettings settings = new StudioSettings();

                        if (!HeaderSerializer.SameMagic(reader.ReadBytes(projects_magic_number.Length), projects_magic_number))
                        {
                            Debug.LogError("Reading solutions failed. Invalid magic number.");
                            return new StudioSettings();
                        }
                        // The version is skipped because ReadSettings has already chosen this
                        // parser from it.
                        reader.ReadInt32(); //version

                        settings.portNumber = reader.ReadInt32();
                        settings.autoQuality = reader.ReadBoolean();
                        settings.qualityLevel = reader.ReadInt32();
                        settings.volume = reader.ReadSingle();

                        int size = reader.ReadInt32();
                        for (int i = 0; i < size; i++)
                        {
                            Solution sol = new Solution();
                            // A length beyond the remaining bytes yields a shorter string, because
                            // ReadBytes stops at end of stream; the following ReadDouble then
                            // throws into the catch below.
                            int length = reader.ReadInt32();
                            sol.path = Encoding.ASCII.GetString(reader.ReadBytes(length));
                            sol.creationDate = UnixTimeStampToDateTime(reader.ReadDouble());
                            settings.solutions.Add(sol);
                        }
                        return settings;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to read solutions. Invalid format.\n" + ex.Message + "\n" + ex.StackTrace);
                        return new StudioSettings();
                    }
                }
            }
        }

        [Obsolete("Deprecated function, please use WriteBodyModel instead", true)]
        public static void WriteBodyModels(string path, List<BodyModel> profiles)
        {
            Debug.LogWarning("Deprecated function, please use WriteBodyModel");
        }

        /// <summary>
        /// Writes one profile to path, first moving any existing file to path + ".backup", then
        /// reads the new file back and compares name and ArmSpan. On a match the backup is removed;
        /// otherwise the new file is deleted and the backup moved back, restoring the previous
        /// profile.
        /// </summary>
        public static void WriteBodyModel(string path, BodyModel profile)
        {
            bool wroteOkay = false;
            int trials = 10;
            
            while (!wroteOkay && trials > 0)
            {
                trials--;
                if (File.Exists(path))
                {
                    // Only one backup is kept; the older one is deleted because File.Move throws
                    // when the target already exists.
                    if (File.Exists(path + ".backup"))
                    {
                        File.Delete(path + ".backup");
                    }
                    File.Move(path, path + ".backup");
                }

                using (FileStream ms = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    using (BinaryWriter writer = new BinaryWriter(ms))
                    {
                        writer.Write(StudioSerializer_v1_0.profiles_magic_number);
                        // Profile format version, written as a four-byte integer.
                        writer.Write(1);

                        byte[] charray = new byte[32];
                        // As in recordings, a name longer than 32 ASCII bytes makes the copy below
                        // throw.
                        byte[] bytes = Encoding.ASCII.GetBytes(profile.name);

                        // Stops ASCII copy from padding name w/ extra '?' chars
                        Buffer.BlockCopy(bytes, 0, charray, 0, bytes.Length);

                        writer.Write(charray, 0, 32);
                        // Color comes before the measurements here, unlike in recordings;
                        // ReadBodyModel reads three bytes for it.
                        writer.Write(profile.color);

                        writer.Write(profile.TotalHeight);
                        writer.Write(profile.ShoulderHeight);
                        writer.Write(profile.HipHeight);
                        writer.Write(profile.HipWidth);
                        writer.Write(profile.ShoulderWidth);
                        writer.Write(profile.ArmSpan);
                        // FootLength precedes AnkleHeight in this format, and ReadBodyModel reads
                        // them in the same order.
                        writer.Write(profile.FootLength);
                        writer.Write(profile.AnkleHeight);
                        writer.Write(profile.HeelOffset);
                    }
                }
            }
            //CHECK
            var read_back = ReadBodyModel(path);
            // A failed read comes back as BodyModel.Default(), so a bad write shows up as a name
            // or ArmSpan mismatch unless the profile equals the default in both. The float compare
            // is exact, which holds because Write and ReadSingle keep all four bytes.
            wroteOkay = ((read_back.name == profile.name) && read_back.ArmSpan == profile.ArmSpan);

            Debug.Log("File written successfully " + wroteOkay.ToString() + " on trial " + (10 - trials));
            if (wroteOkay && File.Exists(path + ".backup"))
            {
                Debug.Log("Cleaning backup " + path + ".backup");
                File.Delete(path + ".backup");
            }
            // Restores the previous file; with no backup, the path is left without a file.
            if (!wroteOkay)
            {
                Debug.Log("Failed... restoring backup.");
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

        /// <summary>
        /// Reads one profile, returning BodyModel.Default() when the file is missing, has the wrong
        /// magic number or cannot be read; absolutePath is set only on a successful read.
        /// </summary>
        public static Jalvorix.Smartsuit.BodyModel ReadBodyModel(string path) {

            if (!File.Exists(path))
            {
                return BodyModel.Default();
            }

            using (FileStream ms = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    try
                    {
                        if (!HeaderSerializer.SameMagic(reader.ReadBytes(StudioSerializer_v1_0.profiles_magic_number.Length), StudioSerializer_v1_0.profiles_magic_number))
                        {
                            Debug.LogError("Invalid file format");
                            return BodyModel.Default();
                        }
                        // The version is skipped because only one profile layout is read.
                        reader.ReadInt32();//version

                        var body = new BodyModel();
                        // Trailing zero bytes of the 32-byte slot are trimmed.
                        body.name = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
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
                        body.absolutePath = path;
                        return body;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to read body models. Invalid format.\n" + ex.Message + "\n" + ex.StackTrace);
                        return BodyModel.Default();
                    }
                }
            }
        }

        [Obsolete("No longer supported, please use ReadBodyModels(string folderPath, string extension", true)]
        public static List<Jalvorix.Smartsuit.BodyModel> ReadBodyModels(string path) {
            Debug.LogWarning("Obsolete. Please use ReadBodyModels(string folderPath, string extension)");
            return new List<Jalvorix.Smartsuit.BodyModel>();
        }

        /// <summary>
        /// Collects every file under folderPath and its subfolders that matches "*" + extension. A
        /// file that fails to read still adds a BodyModel.Default() entry, so the list has one
        /// entry per file. Directory.GetFiles throws if folderPath does not exist.
        /// </summary>
        public static List<Jalvorix.Smartsuit.BodyModel> ReadBodyModels(string folderPath, string extension)
        {
            List<Jalvorix.Smartsuit.BodyModel> profiles = new List<BodyModel>();
            Debug.LogWarning("Checking readbodymodels for : " + folderPath);
            foreach (string file in Directory.GetFiles(folderPath, "*" + extension, SearchOption.AllDirectories))
            {
                Debug.LogWarning("Checking readbodymodels for : " + file);
                profiles.Add(ReadBodyModel(file));
            }
            return profiles;
        }


        /// <summary>
        /// Suit count of a recording loaded into memory; offset 12 is where WriteRecording puts it
        /// when the magic number, block version, four padding bytes and file version fill the first
        /// 12 bytes.
        /// </summary>
        protected static byte RecordingsNumber (ref byte[] data) {
            return data [12];
        }

        /// <summary>
        /// Used by ReadSettings before choosing a parser; a file shorter than magic hands a shorter
        /// byte array to HeaderSerializer.SameMagic.
        /// </summary>
        protected static bool FileSameMagic(string path, byte[] magic)
        {
            using (FileStream ms = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    RecInfo rec = new RecInfo();
                    rec.fullpath = path;

                    return HeaderSerializer.SameMagic(reader.ReadBytes(magic.Length), magic);
                }
            }
        }

        /// <summary>
        /// Returns the four-byte integer right after the magic, or 0 when the magic differs, which
        /// ReadSettings treats as an unknown version; a file ending right after the magic makes
        /// ReadInt32 throw EndOfStreamException.
        /// </summary>
        public static int ReadFileVersion(string path, byte[] magic)
        {
            using (FileStream ms = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    RecInfo rec = new RecInfo();
                    rec.fullpath = path;

                    if (!HeaderSerializer.SameMagic(reader.ReadBytes(magic.Length), magic))
                    {
                        return 0;
                    }
                    return reader.ReadInt32();
                }
            }
        }
    }
}
