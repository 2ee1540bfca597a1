/*
 * Reads and writes a binary motion-capture recording laid out as a fixed header, then one block
 * per suit, then props and VR transforms. Each suit block holds identifiers, body measurements,
 * per-sensor details, per-frame data and calibration poses. Read walks the stream in exactly that
 * order, builds a RecInfo, and returns null when the leading marker does not match or any read
 * throws. Every count Read takes from the file passes through ReadCount, which rejects counts the
 * remaining bytes cannot hold. WriteRecording writes the header, then calls WriteSSR for each
 * suit, then WriteProp and WriteVR on the same writer, so the writers must match the reader field
 * for field. Fixed-width fields (3-byte suit name, 12-byte serial, 32-byte body model name, 3-byte
 * color) carry no length prefix, so a wrong width shifts every later field.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using Jalvorix.Smartsuit;
using NorreNix;
using Jalvorix.Smartsuit.Studio;

public class RecordingSerializer11
{
    /// <summary>
    /// Six-byte marker written first by WriteRecording and compared by Read before anything else;
    /// its length also sets how many bytes Read takes for the comparison.
    /// </summary>
    public static readonly byte[] rec_magic_number = { (byte)'R', (byte)'K', (byte)'K', (byte)'!', (byte)'S', (byte)'R' };
    /// <summary>
    /// Written once in the file header and again at the start of every suit block; Read skips both
    /// copies without checking them.
    /// </summary>
    private static readonly byte block_version = 1;
    /// <summary>
    /// Header byte that Read skips without interpreting.
    /// </summary>
    private static readonly byte os_version = 5;

    /// <summary>
    /// Written into the header after the four zero bytes; Read stores that byte in rec.Version.
    /// </summary>
    public const byte file_version = 17;

    /// <summary>
    /// Returns null instead of throwing. That covers a marker mismatch and any exception, including
    /// a missing file, a stream that ends early, or a count rejected by ReadCount. Callers must
    /// check for null before using the result.
    /// </summary>
    public static RecInfo Read(string path)
    {
        Debug.Log($"<color=red>Reading recording v1_11 {path}</color>");
        
        try
        {
            // The nested using blocks close the reader and the file on every exit path, including
            // the early null return and the catch.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    RecInfo rec = new RecInfo();
                    rec.fullpath = path;

                    // If the file is shorter than the marker, ReadBytes returns fewer bytes, and
                    // the comparison is left to StudioSerializer.SameMagic.
                    byte[] magic = reader.ReadBytes(rec_magic_number.Length);
                    if (!StudioSerializer.SameMagic(magic, rec_magic_number))
                    {
                        return null;
                    }

                    reader.ReadByte(); // version
                    reader.ReadBytes(4); // empty bytes
                    // Header so far: 6 marker bytes, 1 block version byte, 4 zero bytes, then this
                    // file version byte at offset 11.
                    rec.Version = reader.ReadByte();

                    // A single byte, so the file can describe at most 255 suits; WriteRecording
                    // casts the suit list count to byte to match.
                    var suits = reader.ReadByte();
                    reader.ReadByte(); // OS
                    reader.ReadByte(); // type

                    reader.ReadInt32(); // rec timestamp

                    // An element size of 1 means the count is checked as a byte length: a length
                    // longer than the bytes left makes ReadCount throw before ReadBytes is
                    // reached.
                    int length = ReadCount(reader, 1);
                    string studioVersion = Encoding.ASCII.GetString(reader.ReadBytes(length));
                    // Each pass consumes one whole suit block in the same order WriteSSR produced
                    // it, so a single misread width shifts every later suit.
                    for (int i = 0; i < suits; i++)
                    {
                        SSRInfo ssr = new SSRInfo();
                        reader.ReadByte(); // block version
                        // The suit name is always exactly 3 ASCII bytes, matching the padding and
                        // truncation in WriteSSR.
                        string suitname = Encoding.ASCII.GetString(reader.ReadBytes(3));

                        ssr.suitIds = new SmartsuitHubInfo();
                        ssr.suitIds.unique_id = new uint[4];

                        ssr.suitIds.unique_id[0] = reader.ReadUInt32();
                        ssr.suitIds.unique_id[1] = reader.ReadUInt32();
                        ssr.suitIds.unique_id[2] = reader.ReadUInt32();
                        ssr.suitIds.unique_id[3] = reader.ReadUInt32();
                        ssr.suitIds.firmware = reader.ReadUInt32();
                        ssr.suitIds.bootloader = reader.ReadUInt32();
                        // The serial number is a fixed 12 bytes with no length prefix.
                        ssr.suitIds.serial_number = reader.ReadBytes(12);

                        ssr.suitIds.usb_api_version = reader.ReadUInt32();
                        ssr.suitIds.wifi_api_version = reader.ReadUInt32();
                        ssr.suitIds.bt_api_version = reader.ReadUInt32();

                        // The name field is a fixed 32 bytes, zero-padded by WriteSSR; trimming
                        // trailing NULs restores the original text, so "Default" comes back as 7
                        // characters.
                        string bodyModelname = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                        float TotalHeight = reader.ReadSingle();
                        float ShoulderHeight = reader.ReadSingle();
                        float HipHeight = reader.ReadSingle();
                        float HipWidth = reader.ReadSingle();
                        float ShoulderWidth = reader.ReadSingle();
                        float ArmSpan = reader.ReadSingle();
                        float AnkleHeight = reader.ReadSingle();
                        float FootLength = reader.ReadSingle();
                        float HeelOffset = reader.ReadSingle();
                        byte[] BodyModelColor = reader.ReadBytes(3);

                        // A byte count, so at most 255 sensors. Each sensor record is 64 bytes: 4
                        // single bytes plus 15 four-byte values.
                        byte sensorsCount = reader.ReadByte();
                        ssr.sensorInfo = new SmartsuitSensorsInfo();
                        ssr.sensorInfo.details = new SmartsuitSensorInfo[sensorsCount];
                        // The version field is read twice per record, and the later read is the
                        // value kept; WriteSSR writes it in both positions.
                        for (int s = 0; s < sensorsCount; s++)
                        {
                            SmartsuitSensorInfo info = new SmartsuitSensorInfo();
                            info.first_buffer1 = reader.ReadByte();
                            info.first_buffer2 = reader.ReadByte();
                            info.first_buffer3 = reader.ReadByte();
                            info.first_buffer4 = reader.ReadByte();

                            info.signature = reader.ReadUInt32();
                            info.version = reader.ReadUInt32();
                            info.boot_status = reader.ReadUInt32();
                            info.boot_version = reader.ReadUInt32();
                            info.is_Calibrated = reader.ReadUInt32();
                            info.epoch = reader.ReadUInt32();

                            info.calibrationID = reader.ReadUInt32();
                            info.reserved = new uint[3] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32() };
                            info.id_unique = new uint[4] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32() };
                            info.version = reader.ReadUInt32();
                            ssr.sensorInfo.details[s] = info;
                        }

                        // The element size is the per-frame byte total across the three per-frame
                        // arrays below: 4 for the float, 12 for the hip vector, and 4 + 60 per
                        // sensor of raw data. With 19 sensors that is 4 + 12 + 4 + 1140 = 1160
                        // bytes per frame.
                        int framescount = ReadCount(reader, 4 + 12 + 4 + 60 * sensorsCount);

                        ssr.suitname = suitname;
                        ssr.bodyModel = new BodyModel()
                        {
                            name = bodyModelname,
                            TotalHeight = TotalHeight,
                            HipHeight = HipHeight,
                            ShoulderHeight = ShoulderHeight,
                            HipWidth = HipWidth,
                            ShoulderWidth = ShoulderWidth,
                            ArmSpan = ArmSpan,
                            AnkleHeight = AnkleHeight,
                            FootLength = FootLength,
                            HeelOffset = HeelOffset,
                            color = BodyModelColor
                        };

                        // The tData list has its own count, independent of framescount, at 4 bytes
                        // per entry.
                        int tDataCount = ReadCount(reader, 4);
                        for (int tIndex = 0; tIndex < tDataCount; tIndex++)
                        {
                            int tData = reader.ReadInt32();
                            ssr.AddT(tData);
                        }

                        // The next three loops have no counts of their own: each reads exactly
                        // framescount entries, one array after another.
                        for (int frame = 0; frame < framescount; frame++)
                        {
                            float sData = reader.ReadSingle();
                            ssr.AddS(sData);
                        }
                        for (int frame = 0; frame < framescount; frame++)
                        {
                            ssr.AddHipPosition(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
                        }
                        // The raw frame size depends only on this suit's sensor count; with 19
                        // sensors each raw frame is 4 + 19 * 60 = 1144 bytes.
                        int size = 4 + 60 * sensorsCount;

                        for (int frame = 0; frame < framescount; frame++)
                        {
                            byte[] rData = reader.ReadBytes(size);
                            ssr.AddRaw(rData);
                        }

                        // 12 is the fixed part of each calibration pose entry: the 4-byte time,
                        // the 4-byte sensor count and the 4-byte pose value.
                        int calibPoseFrameCount = ReadCount(reader, 12);
                        for (int tpose_frame = 0; tpose_frame < calibPoseFrameCount; tpose_frame++)
                        {
                            float time = reader.ReadSingle();
                            // This count is checked against 60 bytes per sensor, while the detail
                            // block read below is 4 + numOfSensors * 60 bytes.
                            int numOfSensors = ReadCount(reader, 60);
                            CalibrationPose.Pose pose = (CalibrationPose.Pose)reader.ReadInt32();
                            // With 19 sensors this reads 4 + 1140 = 1144 bytes, the same size as
                            // one raw frame.
                            byte[] sensorDetails = reader.ReadBytes(4 + numOfSensors * 60);
                            CalibrationPoseFrame sCalibrationPoseFrame = new CalibrationPoseFrame(time, sensorDetails, pose);
                            ssr.AddTp(sCalibrationPoseFrame);
                        }

                        rec.AddInfo(ssr);
                    }

                    // 98 is the smallest possible prop in bytes: 4 + 4 + 4 + 4 for the four string
                    // lengths, 2 for the two booleans, 12 for dimensions, 16 for color, 24 each
                    // for the tracker offset and pivot, and 4 for the grip count.
                    int propsCount = ReadCount(reader, 98);
                    for (int propIndex = 0; propIndex < propsCount; propIndex++)
                    {
                        var prop = new Jalvorix.Smartsuit.Studio.Prop();
                        // Each string is a 4-byte length followed by that many ASCII bytes;
                        // ReadCount with size 1 keeps the length within the bytes left.
                        int nameLength = ReadCount(reader, 1);
                        prop.name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));
                        int uuidLength = ReadCount(reader, 1);
                        prop.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLength));
                        // A true byte maps to visibility state 2 and a false byte to 0; no other
                        // states can come from the file.
                        prop.VisibilityState = reader.ReadBoolean() ? 2 : 0;
                        bool locked = reader.ReadBoolean(); // locked removed from prop
                        prop.profile = new PropProfile();

                        int nameLength2 = ReadCount(reader, 1);
                        prop.profile.name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength2));
                        int uuidLength2 = ReadCount(reader, 1);
                        prop.profile.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLength2));

                        prop.profile.dimensions = new Vector3();
                        prop.profile.dimensions.x = reader.ReadSingle();
                        prop.profile.dimensions.y = reader.ReadSingle();
                        prop.profile.dimensions.z = reader.ReadSingle();

                        prop.profile.color = new Color();
                        prop.profile.color.r = reader.ReadSingle();
                        prop.profile.color.g = reader.ReadSingle();
                        prop.profile.color.b = reader.ReadSingle();
                        prop.profile.color.a = reader.ReadSingle();

                        prop.profile.trackerOffset = new PropProfile.ReferencePoint();
                        prop.profile.trackerOffset.position.x = reader.ReadSingle();
                        prop.profile.trackerOffset.position.y = reader.ReadSingle();
                        prop.profile.trackerOffset.position.z = reader.ReadSingle();
                        prop.profile.trackerOffset.rotation.x = reader.ReadSingle();
                        prop.profile.trackerOffset.rotation.y = reader.ReadSingle();
                        prop.profile.trackerOffset.rotation.z = reader.ReadSingle();

                        prop.profile.pivot = new PropProfile.ReferencePoint();
                        prop.profile.pivot.position.x = reader.ReadSingle();
                        prop.profile.pivot.position.y = reader.ReadSingle();
                        prop.profile.pivot.position.z = reader.ReadSingle();
                        prop.profile.pivot.rotation.x = reader.ReadSingle();
                        prop.profile.pivot.rotation.y = reader.ReadSingle();
                        prop.profile.pivot.rotation.z = reader.ReadSingle();

                        // Each grip is 7 floats (a radius, a position and a rotation), hence 28
                        // bytes.
                        int gripsLength = ReadCount(reader, 28);
                        prop.profile.grips = new List<PropProfile.RadiusReferencePoint>();
                        for (int gripIndex = 0; gripIndex < gripsLength; gripIndex++)
                        {
                            PropProfile.RadiusReferencePoint point = new PropProfile.RadiusReferencePoint();
                            point.radius = reader.ReadSingle();
                            point.position.x = reader.ReadSingle();
                            point.position.y = reader.ReadSingle();
                            point.position.z = reader.ReadSingle();
                            point.rotation.x = reader.ReadSingle();
                            point.rotation.y = reader.ReadSingle();
                            point.rotation.z = reader.ReadSingle();
                            prop.profile.grips.Add(point);
                        }

                        // Every prop read from a file is flagged as playback.
                        prop.IsPlayback = true;
                        rec.props.Add(prop);
                    }

                    // The VR section is a count followed by fixed-size records whose size comes
                    // from SSRInfo.VRTransform, so the check and the reads share that one value.
                    int vrTransformsCount = ReadCount(reader, SSRInfo.VRTransform.VRTransformSizeInBytesV9());
                    for (int i = 0; i < vrTransformsCount; i++)
                    {
                        byte[] vrData = reader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytesV9());
                        rec.AddVRsV9(vrData);
                    }

                    rec.version = "v1.8";
                    // This records how many bytes the recording occupied, taken as the stream
                    // position after the last VR record.
                    rec.LengthInBinaryFile = reader.BaseStream.Position;

                    return rec;
                }
            }
        }
        catch (Exception e)
        {
            // The message and stack trace are logged, then the method returns null like the
            // marker-mismatch path, so callers cannot tell the two cases apart from the return
            // value.
            Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Reads a 4-byte count and checks it against the bytes left in the stream, using elementSize
    /// as the minimum size of one element. The multiplication is done as a long, so it cannot
    /// overflow int; for example, count 1000 with size 60 needs 60000 bytes and is rejected if only
    /// 50000 remain.
    /// </summary>
    private static int ReadCount(BinaryReader reader, long elementSize)
    {
        int count = reader.ReadInt32();
        long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
        // A negative count is rejected as well, since it would otherwise run the caller's loop
        // zero times and leave the reader at the wrong offset.
        if (count < 0 || count * elementSize > remaining)
        {
            throw new InvalidDataException("Count " + count + " exceeds the data left in the recording");
        }
        return count;
    }

    /// <summary>
    /// Unlike Read, exceptions here are not caught, so an IO error or a null field in rec reaches
    /// the caller, possibly after a partial file has been written.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        Debug.LogError("Writing version 3 recording");
        
        // FileMode.Create replaces any existing file at path, and FileShare.None blocks other
        // opens until writing finishes.
        using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                writer.Write(rec_magic_number);
                writer.Write(block_version);
                // Four zero bytes, which Read skips.
                writer.Write(new byte[4]);
                writer.Write(file_version);
                // Only the low 8 bits of the count are written, so every suit block must fit the
                // byte count Read will loop over.
                writer.Write((byte)rec.ssrInfo.Count);
                writer.Write(os_version);
                // This is the type byte, always written as 1; Read skips it.
                writer.Write((byte)1);
                writer.Write(StudioSerializer_v1_0.Timestamp);
                // The studio version is written as an int32 byte length followed by the ASCII
                // bytes, the same form Read checks with ReadCount size 1.
                byte[] studioVersionBytes = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
                writer.Write(studioVersionBytes.Length);
                writer.Write(studioVersionBytes);

                // Suit blocks are written in list order, and Read rebuilds them in that order
                // through rec.AddInfo.
                foreach (SSRInfo ssr in rec.ssrInfo)
                {
                    WriteSSR(writer, ssr);
                }

                // Props must follow the last suit block and VR data must come last, because Read
                // expects sections in this order and has no section markers.
                WriteProp(writer, rec);
                WriteVR(writer, rec);
            }
        }
    }

    /// <summary>
    /// Writes one suit block in the exact order Read consumes it. It pads the suit name on the
    /// object itself, and fills absent identifiers and sensor arrays with zeros so the block keeps
    /// its fixed widths.
    /// </summary>
    private static void WriteSSR(BinaryWriter writer, SSRInfo ssr)
    {
        writer.Write(block_version);
        while (ssr.suitname.Length < 3) ssr.suitname += " ";
        // The name has already been padded with spaces, so "A" becomes "A  ", and only the first 3
        // characters are kept. ASCII encoding gives one byte per character, so exactly 3 bytes are
        // written.
        writer.Write(System.Text.Encoding.ASCII.GetBytes(ssr.suitname.Substring(0, 3)));
        // Read always takes four uint values here, so a missing or wrong-sized id array is written
        // as four zeros rather than skipped.
        if (ssr.suitIds.unique_id != null && ssr.suitIds.unique_id.Length == 4)
        {
            writer.Write(ssr.suitIds.unique_id[0]);
            writer.Write(ssr.suitIds.unique_id[1]);
            writer.Write(ssr.suitIds.unique_id[2]);
            writer.Write(ssr.suitIds.unique_id[3]);
        }
        else
        {
            writer.Write((uint)0);
            writer.Write((uint)0);
            writer.Write((uint)0);
            writer.Write((uint)0);
        }

        writer.Write(ssr.suitIds.firmware);
        writer.Write(ssr.suitIds.bootloader);
        // Read takes exactly 12 bytes for the serial, so this must be 12 bytes long or every later
        // field shifts.
        writer.Write(ssr.suitIds.SerialNumber);
        writer.Write(ssr.suitIds.usb_api_version);
        writer.Write(ssr.suitIds.wifi_api_version);
        writer.Write(ssr.suitIds.bt_api_version);

        byte[] bodyModelName = new byte[32];
        // Without a body model the default measurements are used with the name "Default".
        BodyModel bodyModel = ssr.bodyModel != null ? ssr.bodyModel : BodyModel.Default();
        bodyModel.name = ssr.bodyModel != null ? ssr.bodyModel.name : "Default";
        byte[] bodyModelNameArr = System.Text.Encoding.ASCII.GetBytes(bodyModel.name);
        // The name is copied into a zeroed 32-byte buffer, so longer names are cut at 32 bytes and
        // shorter ones end in zeros that Read trims off.
        Buffer.BlockCopy(bodyModelNameArr, 0, bodyModelName, 0, Math.Min(bodyModelNameArr.Length, 32));
        
        writer.Write(bodyModelName, 0, 32);
        writer.Write(bodyModel.TotalHeight);
        writer.Write(bodyModel.ShoulderHeight);
        writer.Write(bodyModel.HipHeight);
        writer.Write(bodyModel.HipWidth);
        writer.Write(bodyModel.ShoulderWidth);
        writer.Write(bodyModel.ArmSpan);
        writer.Write(bodyModel.AnkleHeight);
        writer.Write(bodyModel.FootLength);
        writer.Write(bodyModel.HeelOffset);
        // Read takes exactly 3 color bytes.
        writer.Write(bodyModel.color);

        // A byte cast, so sensor counts above 255 would wrap; the loop still writes sensorCount
        // records, each 64 bytes.
        writer.Write((byte)ssr.sensorCount);
        for (int sCount = 0; sCount < ssr.sensorCount; sCount++)
        {
            SmartsuitSensorInfo sensorInfo;
            // Sensors beyond the end of the details array get an all-zero record, so the written
            // count always matches the number of records that follow.
            if (ssr.sensorInfo.details != null && sCount <= ssr.sensorInfo.details.Length - 1)
            {
                sensorInfo = ssr.sensorInfo.details[sCount];

                if (sensorInfo.id_unique == null || sensorInfo.id_unique.Length < 4)
                {
                    sensorInfo.id_unique = new uint[4];
                }

                if (sensorInfo.reserved == null || sensorInfo.reserved.Length < 3)
                {
                    sensorInfo.reserved = new uint[3];
                }
            }
            else
            {
                sensorInfo = new SmartsuitSensorInfo();
                sensorInfo.id_unique = new uint[4];
                sensorInfo.reserved = new uint[3];
            }

            writer.Write(sensorInfo.first_buffer1);
            writer.Write(sensorInfo.first_buffer2);
            writer.Write(sensorInfo.first_buffer3);
            writer.Write(sensorInfo.first_buffer4);
            writer.Write(sensorInfo.signature);
            writer.Write(sensorInfo.version);
            writer.Write(sensorInfo.boot_status);
            writer.Write(sensorInfo.boot_version);
            writer.Write(sensorInfo.is_Calibrated);
            writer.Write(sensorInfo.epoch);
            writer.Write(sensorInfo.calibrationID);
            writer.Write(sensorInfo.reserved[0]);
            writer.Write(sensorInfo.reserved[1]);
            writer.Write(sensorInfo.reserved[2]);
            writer.Write(sensorInfo.id_unique[0]);
            writer.Write(sensorInfo.id_unique[1]);
            writer.Write(sensorInfo.id_unique[2]);
            writer.Write(sensorInfo.id_unique[3]);
            writer.Write(sensorInfo.version);
        }

        // Read uses this frame count for the sData, hip position and raw loops, so each of those
        // lists must hold exactly FramesCount entries.
        writer.Write(ssr.FramesCount);

        // tData is the one per-suit list written with its own count.
        writer.Write(ssr.tData.Count);
        foreach (int t in ssr.tData)
        {
            writer.Write(t);
        }

        // No count is written for this list or the next two; Read relies on the frame count above.
        foreach (float s in ssr.sData)
        {
            writer.Write(s);
        }

        foreach (Vector3 v in ssr.hipPositions)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
        }

        // Each raw frame must be 4 + 60 * sensorCount bytes long, the size Read takes per frame.
        foreach (byte[] raw in ssr.rawData)
        {
            writer.Write(raw);
        }

        // Each calibration pose is written as its time, sensor count, pose as an int, then its
        // frame bytes.
        writer.Write(ssr.tPoses.Count);
        for (int tp = 0; tp < ssr.tPoses.Count; tp++)
        {
            writer.Write(ssr.tPoses[tp].time);
            writer.Write(ssr.tPoses[tp].numOfSensors);
            writer.Write((int)ssr.tPoses[tp].pose);            
            writer.Write(ssr.tPoses[tp].frame);
        }
    }

    /// <summary>
    /// Writes the prop count and then each prop. Strings go out as an int32 length plus ASCII
    /// bytes, followed by the profile's fixed float groups and its grip list.
    /// </summary>
    private static void WriteProp(BinaryWriter writer, RecInfo rec)
    {
        UnityEngine.Debug.LogError("Writing props "+rec.props.Count);
        // The prop count is written even when it is zero, so Read always finds the 4-byte count it
        // checks with size 98.
        writer.Write(rec.props.Count);
        foreach (var prop in rec.props)
        {
            // The length is taken from the encoded bytes rather than the string, which keeps it
            // correct for what is actually written.
            byte[] propName = System.Text.Encoding.ASCII.GetBytes(prop.name);
            writer.Write(propName.Length);
            writer.Write(propName);
            byte[] uuid = System.Text.Encoding.ASCII.GetBytes(prop.uuid);
            writer.Write(uuid.Length);
            writer.Write(uuid);
            writer.Write(prop.forward);
            writer.Write(prop.forward);

            byte[] profileName = System.Text.Encoding.ASCII.GetBytes(prop.profile.name);
            writer.Write(profileName.Length);
            writer.Write(profileName);
            byte[] profileUuid = System.Text.Encoding.ASCII.GetBytes(prop.profile.uuid);
            writer.Write(profileUuid.Length);
            writer.Write(profileUuid);
            writer.Write(prop.profile.dimensions.x);
            writer.Write(prop.profile.dimensions.y);
            writer.Write(prop.profile.dimensions.z);
            writer.Write(prop.profile.color.r);
            writer.Write(prop.profile.color.g);
            writer.Write(prop.profile.color.b);
            writer.Write(prop.profile.color.a);

            writer.Write(prop.profile.trackerOffset.position.x);
            writer.Write(prop.profile.trackerOffset.position.y);
            writer.Write(prop.profile.trackerOffset.position.z);
            writer.Write(prop.profile.trackerOffset.rotation.x);
            writer.Write(prop.profile.trackerOffset.rotation.y);
            writer.Write(prop.profile.trackerOffset.rotation.z);


            writer.Write(prop.profile.pivot.position.x);
            writer.Write(prop.profile.pivot.position.y);
            writer.Write(prop.profile.pivot.position.z);
            writer.Write(prop.profile.pivot.rotation.x);
            writer.Write(prop.profile.pivot.rotation.y);
            writer.Write(prop.profile.pivot.rotation.z);

            // Each grip is written as 7 floats, matching the 28 bytes per grip Read expects.
            writer.Write(prop.profile.grips.Count);
            foreach (var point in prop.profile.grips)
            {
                writer.Write(point.radius);
                writer.Write(point.position.x);
                writer.Write(point.position.y);
                writer.Write(point.position.z);
                writer.Write(point.rotation.x);
                writer.Write(point.rotation.y);
                writer.Write(point.rotation.z);
            }
        }
    }

    /// <summary>
    /// Writes the VR section last: a count, then each transform's bytes.
    /// </summary>
    private static void WriteVR(BinaryWriter writer, RecInfo rec)
    {
        writer.Write(rec.VrData.Count);
        foreach (var vrTransform in rec.VrData)
        {
            // Each ToBytes result must be exactly SSRInfo.VRTransform.VRTransformSizeInBytesV9
            // bytes, since Read slices records at that fixed size.
            writer.Write(vrTransform.ToBytes());
        }
    }
}
