/*
 * Reads and writes a binary motion-capture recording: a header with a magic number and version
 * bytes, then one block per suit (ids, body model, sensor descriptors, per-frame data, calibration
 * poses), then props and VR transforms. Read walks the stream field by field into a RecInfo and
 * returns null on a magic mismatch or any exception. WriteRecording emits the same fields in the
 * same order, so any field added, removed or resized on one side must be mirrored on the other.
 * Every count and length in the stream is written before the data it covers.
 */
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

/// <summary>
/// The only state is the static format constants; Read is static and WriteRecording is an instance
/// method.
/// </summary>
public class RecordingSerializer12
{
    /// <summary>
    /// Written as the header's version byte; Read does not check it and stores whatever byte it
    /// finds in rec.Version.
    /// </summary>
    public const byte file_version = 18;
    /// <summary>
    /// The first six bytes of the file; Read compares exactly this many bytes before reading
    /// anything else.
    /// </summary>
    public static readonly byte[] rec_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x52 };
    /// <summary>
    /// Written once in the header and again at the start of each suit block; Read skips both
    /// without checking them.
    /// </summary>
    private static readonly byte block_version = 1;
    /// <summary>
    /// Written into the header; Read skips this byte.
    /// </summary>
    private static readonly byte os_version = 5;

    /// <summary>
    /// Parses the file in the fixed order header, suits, props, VR data, and fills a new RecInfo
    /// through its Add methods. A truncated file makes a BinaryReader call throw
    /// EndOfStreamException, which the catch below turns into a logged error and a null result, so
    /// callers must handle null.
    /// </summary>
    public static RecInfo Read(string path)
    {
        Debug.Log("<color=red>Reading recording v1_12 " + path + "</color>");
        try
        {
            // The using blocks close the file on every exit path, including the early null return
            // after the magic check.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                RecInfo rec = new RecInfo();
                rec.fullpath = path;

                // A wrong or short prefix returns null before any other field is read.
                if (!StudioSerializer.SameMagic(reader.ReadBytes(rec_magic_number.Length), rec_magic_number))
                    return null;
                // Skips the block version byte and the four bytes WriteRecording fills with zeros.
                reader.ReadByte();
                reader.ReadBytes(4);

                // This is the file_version byte the writer puts after the four zero bytes.
                rec.Version = reader.ReadByte();

                // Suit count is one byte, so at most 255 suit blocks follow.
                byte suitCount = reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                // Skips the OS version byte, the constant 1 byte and the four-byte timestamp the
                // writer emits.
                reader.ReadInt32();

                // The studio version string is length-prefixed ASCII; reading it keeps the stream
                // aligned with the suit blocks.
                int versionLength = reader.ReadInt32();
                string version = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(versionLength));

                // Each pass consumes one full suit block in the order the writer emits it.
                for (int i = 0; i < suitCount; i++)
                {
                    SSRInfo ssr = new SSRInfo();
                    reader.ReadByte();
                    // The suit name is always exactly three ASCII bytes; the writer pads shorter
                    // names with spaces and cuts longer ones.
                    string suitname = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(3));
                    ssr.suitIds = new SmartsuitHubInfo();
                    ssr.suitIds.unique_id = new uint[4];
                    // Four 32-bit words; the writer puts zeros here when the unique id is missing
                    // or not of length four.
                    ssr.suitIds.unique_id[0] = reader.ReadUInt32();
                    ssr.suitIds.unique_id[1] = reader.ReadUInt32();
                    ssr.suitIds.unique_id[2] = reader.ReadUInt32();
                    ssr.suitIds.unique_id[3] = reader.ReadUInt32();

                    ssr.suitIds.firmware = reader.ReadUInt32();
                    ssr.suitIds.bootloader = reader.ReadUInt32();

                    // The serial number takes a fixed 12 bytes, so whatever the writer emits for
                    // SerialNumber must be exactly 12 bytes long.
                    ssr.suitIds.serial_number = reader.ReadBytes(12);
                    ssr.suitIds.usb_api_version = reader.ReadUInt32();
                    ssr.suitIds.wifi_api_version = reader.ReadUInt32();
                    ssr.suitIds.bt_api_version = reader.ReadUInt32();

                    // The name field is a fixed 32 bytes padded with zeros by the writer, so
                    // trailing NUL characters are trimmed; a 32-character name has no padding to
                    // trim.
                    string bodyModel = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                    float totalHeight = reader.ReadSingle();
                    float shoulderHeight = reader.ReadSingle();
                    float hipHeight = reader.ReadSingle();
                    float hipWidth = reader.ReadSingle();
                    float shoulderWidth = reader.ReadSingle();
                    float armSpan = reader.ReadSingle();
                    float ankleHeight = reader.ReadSingle();
                    float footLength = reader.ReadSingle();
                    float heelOffset = reader.ReadSingle();

                    // Three bytes; the writer's bodyModel.color must therefore hold exactly three
                    // bytes.
                    byte[] color = reader.ReadBytes(3);

                    // Sensor count also sizes each per-frame raw block below.
                    byte Count = reader.ReadByte();

                    ssr.sensorInfo = new SmartsuitSensorsInfo { details = new SmartsuitSensorInfo[Count] };

                    // Each sensor record is 4 single bytes plus 15 unsigned 32-bit words, 64 bytes
                    // in all.
                    for (int j = 0; j < Count; ++j)
                    {
                        var info = new SmartsuitSensorInfo();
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
                        info.reserved = new uint[3];
                        info.reserved[0] = (reader.ReadUInt32());
                        info.reserved[1] = (reader.ReadUInt32());
                        info.reserved[2] = (reader.ReadUInt32());
                        info.id_unique = new uint[4];
                        info.id_unique[0] = (reader.ReadUInt32());
                        info.id_unique[1] = (reader.ReadUInt32());
                        info.id_unique[2] = (reader.ReadUInt32());
                        info.id_unique[3] = (reader.ReadUInt32());
                        // The version field appears twice in each record; this second read
                        // replaces the value read earlier.
                        info.version = (reader.ReadUInt32());
                        ssr.sensorInfo.details[j] = info;
                    }

                    // Number of frames; the scaling, hip position and raw block sections each hold
                    // exactly this many entries.
                    int tLength = reader.ReadInt32();

                    ssr.suitname = suitname;
                    ssr.bodyModel = new BodyModel
                    {
                        name = bodyModel,
                        color = color,
                        TotalHeight = totalHeight,
                        HipHeight = hipHeight,
                        ShoulderHeight = shoulderHeight,
                        HipWidth = hipWidth,
                        ShoulderWidth = shoulderWidth,
                        ArmSpan = armSpan,
                        AnkleHeight = ankleHeight,
                        FootLength = footLength,
                        HeelOffset = heelOffset,
                    };

                    //read external frames
                    int externalFramesCount = reader.ReadInt32();
                    // The external frame list has its own count and sits between the frame count
                    // and the per-frame sections.
                    for (int r = 0; r < externalFramesCount; r++)
                    {
                        int externalFrame = reader.ReadInt32();
                        ssr.AddT(externalFrame);
                    }


                    //read scaling
                    for (int s = 0; s < tLength; s++)
                        ssr.AddS(reader.ReadSingle());

                    //read hip positions
                    for (int s = 0; s < tLength; s++)
                        ssr.AddHipPosition(
                            new UnityEngine.Vector3(
                                reader.ReadSingle(),
                                reader.ReadSingle(),
                                reader.ReadSingle()));

                    //read quat data
                    int blockSize = 4 + 15 * 4 * Count;

                    // Each raw block is 4 bytes plus 60 bytes per sensor, the same per-sensor size
                    // the calibration poses use; with 19 sensors that is 1144 bytes per frame.
                    for (int s = 0; s < tLength; s++)
                        ssr.AddRaw(reader.ReadBytes(blockSize));

                    // Calibration poses follow the frame data and carry their own count, which may
                    // be zero.
                    int tPosesCount = reader.ReadInt32();
                    for (int s = 0; s < tPosesCount; s++)
                    {
                        float time = reader.ReadSingle();
                        int numOfSensors = reader.ReadInt32();
                        CalibrationPose.Pose pose = (CalibrationPose.Pose)reader.ReadInt32();
                        // A calibration pose carries its own sensor count, so its payload size is
                        // computed per pose rather than from the suit's Count; 19 sensors give 1144
                        // bytes.
                        byte[] rawData = reader.ReadBytes(4 + numOfSensors * 15 * 4);
                        CalibrationPoseFrame frame = new CalibrationPoseFrame(time, rawData, pose);
                        ssr.AddTp(frame);
                    }

                    rec.AddInfo(ssr);
                }


                // Props follow the last suit block; names and uuids are length-prefixed ASCII, so
                // a zero length gives an empty string.
                int propsCount = reader.ReadInt32();
                for (int i = 0; i < propsCount; i++)
                {
                    Jalvorix.Smartsuit.Studio.Prop prop = new Jalvorix.Smartsuit.Studio.Prop();
                    int nameSize = reader.ReadInt32();
                    prop.name = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(nameSize));

                    int uuidSize = reader.ReadInt32();
                    prop.uuid = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(uuidSize));

                    // The writer puts prop.forward in both boolean slots; the first becomes
                    // VisibilityState 2 when true or 0 when false, and the second is read into a
                    // local.
                    prop.VisibilityState = reader.ReadBoolean() ? 2 : 0;
                    bool forward = reader.ReadBoolean();

                    //PropProfile
                    prop.profile = new PropProfile();
                    int profileNameSize = reader.ReadInt32();
                    prop.profile.name = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(profileNameSize));

                    int profileUuidSize = reader.ReadInt32();
                    prop.profile.uuid = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(profileUuidSize));

                    // After the two profile strings come 19 floats of fixed layout: dimensions,
                    // color rgba, tracker offset position and rotation, pivot position and
                    // rotation.
                    prop.profile.dimensions = new UnityEngine.Vector3();
                    prop.profile.dimensions.x = reader.ReadSingle();
                    prop.profile.dimensions.y = reader.ReadSingle();
                    prop.profile.dimensions.z = reader.ReadSingle();

                    prop.profile.color = new Color();
                    prop.profile.color.r = reader.ReadSingle();
                    prop.profile.color.g = reader.ReadSingle();
                    prop.profile.color.b = reader.ReadSingle();
                    prop.profile.color.a = reader.ReadSingle();

                    prop.profile.trackerOffset = new PropProfile.ReferencePoint();
                    prop.profile.trackerOffset.position = new UnityEngine.Vector3();
                    prop.profile.trackerOffset.position.x = reader.ReadSingle();
                    prop.profile.trackerOffset.position.y = reader.ReadSingle();
                    prop.profile.trackerOffset.position.z = reader.ReadSingle();

                    prop.profile.trackerOffset.rotation = new UnityEngine.Vector3();
                    prop.profile.trackerOffset.rotation.x = reader.ReadSingle();
                    prop.profile.trackerOffset.rotation.y = reader.ReadSingle();
                    prop.profile.trackerOffset.rotation.z = reader.ReadSingle();

                    prop.profile.pivot = new PropProfile.ReferencePoint();
                    prop.profile.pivot.position = new UnityEngine.Vector3();
                    prop.profile.pivot.position.x = reader.ReadSingle();
                    prop.profile.pivot.position.y = reader.ReadSingle();
                    prop.profile.pivot.position.z = reader.ReadSingle();

                    prop.profile.pivot.rotation = new UnityEngine.Vector3();
                    prop.profile.pivot.rotation.x = reader.ReadSingle();
                    prop.profile.pivot.rotation.y = reader.ReadSingle();
                    prop.profile.pivot.rotation.z = reader.ReadSingle();

                    // Each grip is a radius followed by a position and a rotation, 7 floats or 28
                    // bytes.
                    int gripsCount = reader.ReadInt32();
                    prop.profile.grips = new List<PropProfile.RadiusReferencePoint>();
                    for (int j = 0; j < gripsCount; j++)
                    {
                        PropProfile.RadiusReferencePoint grip = new PropProfile.RadiusReferencePoint();
                        grip.radius = reader.ReadSingle();
                        grip.position = new UnityEngine.Vector3();
                        grip.position.x = reader.ReadSingle();
                        grip.position.y = reader.ReadSingle();
                        grip.position.z = reader.ReadSingle();

                        grip.rotation = new UnityEngine.Vector3();
                        grip.rotation.x = reader.ReadSingle();
                        grip.rotation.y = reader.ReadSingle();
                        grip.rotation.z = reader.ReadSingle();

                        prop.profile.grips.Add(grip);
                    }

                    // Every prop loaded from a file is marked for playback.
                    prop.IsPlayback = true;

                    rec.props.Add(prop);
                }

                // VR entries all have the fixed size given by VRTransformSizeInBytesV9, so only
                // their count is stored.
                int vrLength = reader.ReadInt32();
                for (int i = 0; i < vrLength; i++)
                    rec.AddVRsV9(reader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytesV9()));

                // The version string is a fixed literal set on every successful read, separate
                // from the byte stored in rec.Version.
                rec.version = "v1.8";
                // The position after the VR section is the number of bytes this reader consumed;
                // bytes after that point are not counted.
                rec.LengthInBinaryFile = reader.BaseStream.Position;
                return rec;
            }
        }
        catch (System.Exception e)
        {
            // Any exception, including a file that cannot be opened, is logged here and becomes a
            // null result.
            Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
            return null;
        }

    }


    /// <summary>
    /// Writes the layout Read parses. Exceptions are not caught and reach the caller. Padding the
    /// suit name changes ssrInfo.suitname on the passed-in record.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        Debug.LogError("Writing version 3 recording");
        // FileMode.Create truncates an existing file, and FileShare.None blocks other opens until
        // the writer is disposed.
        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        using (BinaryWriter writer = new BinaryWriter(fs))
        {
            // Header order: magic, block version, four zero bytes, file version, suit count, OS
            // version, a constant 1, timestamp. Read skips everything except the magic, file
            // version and suit count.
            writer.Write(rec_magic_number);
            writer.Write(block_version);
            writer.Write(new byte[4]);
            writer.Write(file_version);
            // The count is cast to a byte, so 256 suits would be stored as 0 and Read would then
            // parse the suit data as props.
            writer.Write((byte)rec.ssrInfo.Count);
            writer.Write(os_version);
            writer.Write((byte)1);
            // Read takes four bytes here, so the timestamp must serialize to four bytes.
            writer.Write(NorreNix.StudioSerializer_v1_0.Timestamp);

            // Non-ASCII characters become '?' under ASCII encoding, so the byte count matches the
            // character count.
            byte[] sversion = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
            writer.Write(sversion.Length);
            writer.Write(sversion);


            foreach (SSRInfo ssrInfo in rec.ssrInfo)
            {
                writer.Write(block_version);
                // Pads in place so that Substring(0, 3) cannot throw; "A" is written as "A"
                // followed by two spaces.
                while (ssrInfo.suitname.Length < 3)
                    ssrInfo.suitname += " ";

                writer.Write(System.Text.Encoding.ASCII.GetBytes(ssrInfo.suitname.Substring(0, 3)));

                // Zeros stand in for a missing or wrongly sized id, which keeps the block at its
                // fixed length.
                if (ssrInfo.suitIds.unique_id != null && ssrInfo.suitIds.unique_id.Length == 4)
                {
                    writer.Write(ssrInfo.suitIds.unique_id[0]);
                    writer.Write(ssrInfo.suitIds.unique_id[1]);
                    writer.Write(ssrInfo.suitIds.unique_id[2]);
                    writer.Write(ssrInfo.suitIds.unique_id[3]);
                }
                else
                {
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                }

                writer.Write(ssrInfo.suitIds.firmware);
                writer.Write(ssrInfo.suitIds.bootloader);
                // Read takes exactly 12 bytes here.
                writer.Write(ssrInfo.suitIds.SerialNumber);
                writer.Write(ssrInfo.suitIds.usb_api_version);
                writer.Write(ssrInfo.suitIds.wifi_api_version);
                writer.Write(ssrInfo.suitIds.bt_api_version);

                // Starts as 32 zero bytes; a shorter name leaves zero padding for Read to trim,
                // and a longer one is cut at 32 bytes.
                var bodyModelName = new byte[32];
                var bodyModel = ssrInfo.bodyModel != null ? ssrInfo.bodyModel : BodyModel.Default();
                if (ssrInfo.bodyModel == null)
                    bodyModel.name = "Default";

                var t = System.Text.Encoding.ASCII.GetBytes(bodyModel.name);
                System.Buffer.BlockCopy(t, 0, bodyModelName, 0, System.Math.Min(t.Length, bodyModelName.Length));

                // The nine floats must keep the order Read uses: total height, shoulder height,
                // hip height, hip width, shoulder width, arm span, ankle height, foot length, heel
                // offset.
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

                // Read takes three color bytes.
                writer.Write(bodyModel.color);

                // The byte cast limits sensors to 255, and Read uses this count both for the
                // records and for the raw block size.
                writer.Write((byte)ssrInfo.sensorCount);

                for (int i = 0; i < ssrInfo.sensorCount; i++)
                {
                    SmartsuitSensorInfo sensorInfo;
                    // When details has fewer entries than sensorCount, the missing records are
                    // written as zero-filled defaults so that exactly sensorCount records are
                    // emitted.
                    if (ssrInfo.sensorInfo.details != null && i <= ssrInfo.sensorInfo.details.Length - 1)
                    {
                        sensorInfo = ssrInfo.sensorInfo.details[i];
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
                    // The second version write matches the second version read in Read.
                    writer.Write(sensorInfo.version);
                }

                // FramesCount becomes tLength on read, so sData, hipPositions and rawData must
                // each hold exactly FramesCount entries, or every later field is misaligned.
                writer.Write(ssrInfo.FramesCount);

                // The external frame count is written here, after the frame count, which is the
                // order Read expects.
                writer.Write(ssrInfo.tData.Count);
                foreach (int externalFrame in ssrInfo.tData)
                {
                    writer.Write(externalFrame);
                }

                // Scaling values, then hip positions as x, y, z, then raw blocks: the same three
                // sections Read takes in that order.
                foreach (float s in ssrInfo.sData)
                    writer.Write(s);

                foreach (var element in ssrInfo.hipPositions)
                {
                    writer.Write(element.x);
                    writer.Write(element.y);
                    writer.Write(element.z);
                }

                // Each raw element must come out as 4 plus 60 times sensorCount bytes to match the
                // block size Read computes.
                foreach (var element in ssrInfo.rawData)
                    writer.Write(element);

                writer.Write(ssrInfo.tPoses.Count);
                for (int i = 0; i < ssrInfo.tPoses.Count; i++)
                {
                    writer.Write(ssrInfo.tPoses[i].time);
                    writer.Write(ssrInfo.tPoses[i].numOfSensors);
                    writer.Write((int)ssrInfo.tPoses[i].pose);
                    // The pose frame bytes must be 4 + numOfSensors * 60 long to match what the
                    // reader takes.
                    writer.Write(ssrInfo.tPoses[i].frame);
                }
            }


            Debug.LogError("Writing props " + rec.props.Count);
            // The prop count is written after the last suit block, where Read looks for it.
            writer.Write(rec.props.Count);
            foreach (Jalvorix.Smartsuit.Studio.Prop prop in rec.props)
            {
                // Each string is preceded by its ASCII byte length as a 32-bit integer.
                byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(prop.name);
                int nameSize = nameBytes.Length;
                writer.Write(nameSize);
                writer.Write(nameBytes);

                byte[] uuidBytes = System.Text.Encoding.ASCII.GetBytes(prop.uuid);
                int uuidSize = uuidBytes.Length;
                writer.Write(uuidSize);
                writer.Write(uuidBytes);

                // Both boolean slots carry prop.forward; Read turns the first into the visibility
                // state.
                writer.Write(prop.forward);
                writer.Write(prop.forward);

                byte[] profileNameBytes = System.Text.Encoding.ASCII.GetBytes(prop.profile.name);
                int profileNameSize = profileNameBytes.Length;
                writer.Write(profileNameSize);
                writer.Write(profileNameBytes);

                byte[] profileUuidBytes = System.Text.Encoding.ASCII.GetBytes(prop.profile.uuid);
                int profileUuidSize = profileUuidBytes.Length;

                writer.Write(profileUuidSize);
                writer.Write(profileUuidBytes);

                // The float order here must match Read exactly: dimensions, color, tracker offset,
                // pivot.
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

                // The grip count goes before the grips so Read knows how many 28-byte grips to
                // take.
                writer.Write(prop.profile.grips.Count);

                foreach (PropProfile.RadiusReferencePoint grip in prop.profile.grips)
                {
                    PropProfile.RadiusReferencePoint r = grip;
                    writer.Write(r.radius);

                    writer.Write(r.position.x);
                    writer.Write(r.position.y);
                    writer.Write(r.position.z);

                    writer.Write(r.rotation.x);
                    writer.Write(r.rotation.y);
                    writer.Write(r.rotation.z);
                }
            }

            // Each ToBytes result must be VRTransformSizeInBytesV9 bytes long, because Read stores
            // only the count and slices fixed-size entries.
            writer.Write(rec.VrData.Count);
            foreach (SSRInfo.VRTransform vr in rec.VrData)
                writer.Write(vr.ToBytes());
        }
    }
}
