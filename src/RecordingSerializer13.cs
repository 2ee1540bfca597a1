/*
 * Reads and writes one binary motion-capture recording in this order: a fixed header, a pointer
 * block, a summary of counts and duration, a skipped version string, one block per suit, a props
 * section and a VR transform section. Read walks the stream in exactly the order WriteRecording
 * writes it. A field added, removed or resized on one side must change on the other, or every
 * later read lands on the wrong bytes. Both methods take a version byte that affects only the
 * header version value and the pointer block. RecordingSerializer14 reuses both methods with a
 * higher version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit;
using NorreNix;
using UnityEngine.Rendering;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;

// changes from v12
// adds  "IsPlayback" to Prop
public class RecordingSerializer13
{
    /// <summary>
    /// Read compares the first six bytes of the file with this array, and WriteRecording writes it
    /// first. RecordingSerializer4 uses the same bytes, so the magic alone does not tell that older
    /// layout apart from this one.
    /// </summary>
    public static readonly byte[] rec_magic_number = new byte[]{82, 75, 75, 33, 83, 82}; // TELRIDEX!SR - Jalvorix Smartsuit record
    /// <summary>
    /// Written once in the header and again at the start of every suit block; Read consumes both
    /// copies into locals it never uses.
    /// </summary>
    private static readonly byte block_version = 1;
    /// <summary>
    /// Fills the header byte right after the suit count; Read treats that byte as reserved and
    /// discards it.
    /// </summary>
    private static readonly byte os_version = 5;
    /// <summary>
    /// Used by the one-argument overloads, and passed to FilePointers.FromByteArray by Read next to
    /// whatever version the caller supplied.
    /// </summary>
    public const byte file_version = 19;

    /// <summary>
    /// Reads with the version 19 pointer layout.
    /// </summary>
    public static RecInfo Read(String path) { return Read(path, file_version); }

    /// <summary>
    /// Parses a whole recording from offset 0 of path into a new RecInfo. The version parameter
    /// only sizes and decodes the pointer block; every other field has a fixed layout. Counts that
    /// appear twice in the stream are read and thrown away, and the suit loop uses the first copy
    /// from the header. A wrong magic returns null with no log entry. Any exception, such as
    /// EndOfStreamException from a truncated file, is logged and also yields null.
    /// </summary>
    public static RecInfo Read(String path, byte version)
    {
        Debug.Log("<color=red>Reading recording v1_12 " + path + "</color>");
        try
        {

            using (FileStream fs = new FileStream(path: path, mode: FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    RecInfo temp = new RecInfo();
                    temp.fullpath = path;
                    // BinaryReader.ReadBytes returns a shorter array instead of throwing when the
                    // file ends early, so a file under six bytes reaches SameMagic with a short
                    // array.
                    byte[] rec_mn = reader.ReadBytes(rec_magic_number.Length);


                    if (!StudioSerializer.SameMagic(rec_mn, rec_magic_number))
                    {
                        return null;
                    }

                    // Header after the magic: block version, four reserved bytes, file version,
                    // suit count, then the os_version byte, a reserved byte and the 32-bit slot
                    // the writer fills with a timestamp. Only Version and the suit count are kept.
                    var b_version = reader.ReadByte();
                    var reserved = reader.ReadBytes(4);
                    temp.Version = reader.ReadByte();
                    byte num_of_suits = reader.ReadByte();
                    var reserved2 = reader.ReadByte();
                    var reserved3 = reader.ReadByte();
                    var reserved4 = reader.ReadInt32();

                    // The pointer block is exactly GetPointerDataSize(version) bytes.
                    // FromByteArray gets both this class's constant and the caller's version;
                    // through RecordingSerializer14 these are 19 and 20.
                    temp.pointers = RecInfo.FilePointers.FromByteArray( reader.ReadBytes(RecInfo.FilePointers.GetPointerDataSize(version) ), file_version, version );

                    // Summary written after the pointers: suit count again, active tracker count,
                    // prop count, three zero bytes and the duration. All of it is discarded,
                    // because the suit loop uses num_of_suits and the props section carries its
                    // own Int32 count.
                    byte numOfSuitsTemp = reader.ReadByte();
                    byte numOfTrackers = reader.ReadByte();
                    byte numOfProps = reader.ReadByte();
                    var reservedTemp = reader.ReadByte();
                    reservedTemp = reader.ReadByte();
                    reservedTemp = reader.ReadByte();
                    float durationTemp = reader.ReadSingle();

                    // Length-prefixed ASCII string holding the writing application's version; it
                    // is decoded and dropped only to move the stream past it.
                    Int32 length = reader.ReadInt32();
                    Encoding.ASCII.GetString(reader.ReadBytes(length));
                    // One block per suit, in the order WriteRecording iterated rec.ssrInfo. Each
                    // finished SSRInfo is handed to AddInfo in that same order.
                    for (int suit = 0; suit < num_of_suits; suit++)
                    {
                        SSRInfo ssrec = new SSRInfo();
                        var blk_version = reader.ReadByte();
                        // Always three ASCII bytes. The writer pads shorter names with spaces, so
                        // a suit named "A" reads back as "A" followed by two spaces.
                        var suitnameTemp = Encoding.ASCII.GetString(reader.ReadBytes(3));

                        // Fixed 40-byte field, the counterpart of ToByteArray(40) in
                        // WriteRecording.
                        ssrec.parentConnection = reader.ReadBytes(40).BytesToString();

                        ssrec.suitIds = new Jalvorix.Smartsuit.SmartsuitHubInfo();
                        ssrec.suitIds.unique_id = new uint[4];
                        // Four 32-bit words. The writer stores zeros when the source id was
                        // missing or not four words long, so such suits come back with an all-zero
                        // id.
                        ssrec.suitIds.unique_id[0] = reader.ReadUInt32();
                        ssrec.suitIds.unique_id[1] = reader.ReadUInt32();
                        ssrec.suitIds.unique_id[2] = reader.ReadUInt32();
                        ssrec.suitIds.unique_id[3] = reader.ReadUInt32();

                        ssrec.suitIds.firmware = reader.ReadUInt32();
                        ssrec.suitIds.bootloader = reader.ReadUInt32();
                        // The serial number is read as a fixed 12 bytes, so SerialNumber on the
                        // writing side must produce exactly that many.
                        ssrec.suitIds.serial_number = reader.ReadBytes(12);

                        ssrec.suitIds.usb_api_version = reader.ReadUInt32();
                        ssrec.suitIds.wifi_api_version = reader.ReadUInt32();
                        ssrec.suitIds.bt_api_version = reader.ReadUInt32();

                        // 32-byte zero-padded field; TrimEnd strips the zero padding the writer
                        // leaves after shorter names.
                        var bodyNameTemp = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                        // Nine floats in the writer's order: total height, shoulder height, hip
                        // height, hip width, shoulder width, arm span, ankle height, foot length,
                        // heel offset. They stay in locals until the BodyModel is built after the
                        // sensor table.
                        var total_height = reader.ReadSingle();
                        var shoulder_height = reader.ReadSingle();
                        var hip_height = reader.ReadSingle();
                        var hip_width = reader.ReadSingle();
                        var shoulder_width = reader.ReadSingle();
                        var arm_span = reader.ReadSingle();
                        var ankle_height = reader.ReadSingle();
                        var foot_length = reader.ReadSingle();
                        var heel_offset = reader.ReadSingle();
                        // The body colour takes three raw bytes, matching the writer's bm.color.
                        var colorTemp = reader.ReadBytes(3);


                        // One byte, so 0 to 255 sensors; it sizes both the sensor table and every
                        // raw frame below.
                        var num_sensors = reader.ReadByte();
                        ssrec.sensorInfo = new Jalvorix.Smartsuit.SmartsuitSensorsInfo() { details = new SmartsuitSensorInfo[num_sensors] };
                        // read Sensors info
                        for (int n = 0; n < num_sensors; n++)
                        {
                            // Each sensor record is 64 bytes: four single bytes, then fifteen
                            // 32-bit words.
                            SmartsuitSensorInfo temp_ssi = new Jalvorix.Smartsuit.SmartsuitSensorInfo();
                            temp_ssi.first_buffer1 = reader.ReadByte();
                            temp_ssi.first_buffer2 = reader.ReadByte();
                            temp_ssi.first_buffer3 = reader.ReadByte();
                            temp_ssi.first_buffer4 = reader.ReadByte();

                            temp_ssi.signature = reader.ReadUInt32();
                            temp_ssi.version = reader.ReadUInt32();

                            temp_ssi.boot_status = reader.ReadUInt32();
                            temp_ssi.boot_version = reader.ReadUInt32();

                            temp_ssi.is_Calibrated = reader.ReadUInt32();
                            temp_ssi.epoch = reader.ReadUInt32();

                            temp_ssi.calibrationID = reader.ReadUInt32();
                            temp_ssi.reserved = new uint[3];
                            temp_ssi.reserved[0] = reader.ReadUInt32();
                            temp_ssi.reserved[1] = reader.ReadUInt32();
                            temp_ssi.reserved[2] = reader.ReadUInt32();

                            temp_ssi.id_unique = new uint[4];
                            temp_ssi.id_unique[0] = reader.ReadUInt32();
                            temp_ssi.id_unique[1] = reader.ReadUInt32();
                            temp_ssi.id_unique[2] = reader.ReadUInt32();
                            temp_ssi.id_unique[3] = reader.ReadUInt32();

                            // version appears twice in a record. This second read overwrites the
                            // first, and the writer stores the same value in both places.
                            temp_ssi.version = reader.ReadUInt32();
                            ssrec.sensorInfo.details[n] = temp_ssi;
                        }

                        // read Data Frames
                        Int32 frame_num = reader.ReadInt32();
                        ssrec.suitname = suitnameTemp;
                        // Built only now from the locals read earlier, so the body section and the
                        // sensor table must stay in this order in the file.
                        ssrec.bodyModel = new Jalvorix.Smartsuit.BodyModel()
                        {
                            name = bodyNameTemp,
                            color = colorTemp,
                            TotalHeight = total_height,
                            HipHeight = hip_height,
                            ShoulderHeight = shoulder_height,
                            HipWidth = hip_width,
                            ShoulderWidth = shoulder_width,
                            ArmSpan = arm_span,
                            AnkleHeight = ankle_height,
                            FootLength = foot_length,
                            HeelOffset = heel_offset
                        };


                        {
                            // read timestamp
                            Int32 ts_size = reader.ReadInt32();
                            // Timestamps carry their own count, written from tData.Count, separate
                            // from frame_num. The two counts can differ without breaking
                            // alignment.
                            for (int n = 0; n < ts_size; n++)
                            {
                                Int32 ts = reader.ReadInt32();
                                ssrec.AddT(ts);
                            }
                        }
                        // read speed 
                        for (int n = 0; n < frame_num; n++)
                        {
                            // Speeds, hip positions and raw frames each take exactly frame_num
                            // entries in turn. If the writer's lists had different lengths, every
                            // later field would be misread.
                            float spd = reader.ReadSingle();
                            ssrec.AddS(spd);
                        }
                        // read hip position
                        for (int n = 0; n < frame_num; n++)
                        {
                            var x = reader.ReadSingle();
                            var y = reader.ReadSingle();
                            var z = reader.ReadSingle();
                            ssrec.AddHipPosition(new Vector3(x, y, z));
                        }
                        // read raw data
                        int rawdatalength = 4 + 60 * num_sensors;
                        // Each raw frame is 4 + 60 × sensor count bytes; with 19 sensors that is 4
                        // + 1140 = 1144 bytes per frame.
                        for (int n = 0; n < frame_num; n++)
                        {
                            var raw = reader.ReadBytes(rawdatalength);
                            ssrec.AddRaw(raw);
                        }

                        // read CalibrationPoseFrames
                        {
                            // Calibration pose frames: an Int32 count, then for each entry a float
                            // time, an Int32 sensor count, the pose as Int32 and a frame sized
                            // like a raw frame for that sensor count.
                            int tpcount = reader.ReadInt32();
                            for (int n = 0; n < tpcount; n++)
                            {
                                float time =  reader.ReadSingle();

                                int num_sensors_in_pose = reader.ReadInt32();
                                // The Int32 is cast straight to the enum, so values outside its
                                // defined members come through as plain numbers.
                                CalibrationPose.Pose pose = (CalibrationPose.Pose)reader.ReadInt32();
                                // Sized by this pose's own sensor count rather than num_sensors;
                                // 17 sensors gives 4 + 1020 = 1024 bytes.
                                byte[]  frame = reader.ReadBytes(4 + num_sensors_in_pose * 60);
                                var cpf = new CalibrationPoseFrame(time, frame, pose);
                                ssrec.AddTp(cpf);
                            }
                        }



                        temp.AddInfo(ssrec);



                    }
                    {
                        // Props section: Int32 count, then for each prop a name and uuid as
                        // length-prefixed ASCII, two booleans, the profile's name and uuid,
                        // dimensions, RGBA colour, tracker offset, pivot and a counted grip list.
                        int props_num = reader.ReadInt32();
                        for (int n = 0; n < props_num; n++)
                        {
                            Jalvorix.Smartsuit.Studio.Prop prop = new Jalvorix.Smartsuit.Studio.Prop();
                            Int32 proname_length = reader.ReadInt32();
                            prop.name = Encoding.ASCII.GetString(reader.ReadBytes(proname_length));
                            Int32 uuid_length = reader.ReadInt32();
                            prop.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuid_length));
                            // Only the first boolean is kept: true maps to ShowOutsideHmd and
                            // false to Hidden. The second is read just to advance the stream.
                            prop.VisibilityState = reader.ReadBoolean() ? Jalvorix.Smartsuit.Studio.Prop.Visibility.ShowOutsideHmd : Jalvorix.Smartsuit.Studio.Prop.Visibility.Hidden;
                            reader.ReadBoolean();
                            prop.profile = new Jalvorix.Smartsuit.Studio.PropProfile();
                            Int32 propname_length = reader.ReadInt32();
                            prop.profile.name = Encoding.ASCII.GetString(reader.ReadBytes(propname_length));
                            Int32 propuuid_length = reader.ReadInt32();
                            prop.profile.uuid = Encoding.ASCII.GetString(reader.ReadBytes(propuuid_length));
                            prop.profile.dimensions = new Vector3();
                            prop.profile.dimensions.x = reader.ReadSingle();
                            prop.profile.dimensions.y = reader.ReadSingle();
                            prop.profile.dimensions.z = reader.ReadSingle();
                            prop.profile.color = new Color();
                            prop.profile.color.r = reader.ReadSingle();
                            prop.profile.color.g = reader.ReadSingle();
                            prop.profile.color.b = reader.ReadSingle();
                            prop.profile.color.a = reader.ReadSingle();
                            // Tracker offset and pivot each take six floats, position x y z then
                            // rotation x y z. No fourth rotation component is stored.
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
                            // Each grip is seven floats: radius, then position x y z, then
                            // rotation x y z.
                            Int32 grips_num = reader.ReadInt32();
                            prop.profile.grips = new List<PropProfile.RadiusReferencePoint>();
                            for (int i = 0; i < grips_num; i++)
                            {
                                PropProfile.RadiusReferencePoint rrp = new PropProfile.RadiusReferencePoint();
                                rrp.radius = reader.ReadSingle();
                                rrp.position.x = reader.ReadSingle();
                                rrp.position.y = reader.ReadSingle();
                                rrp.position.z = reader.ReadSingle();
                                rrp.rotation.x = reader.ReadSingle();
                                rrp.rotation.y = reader.ReadSingle();
                                rrp.rotation.z = reader.ReadSingle();
                                prop.profile.grips.Add(rrp);
                            }
                            // Every prop loaded here is marked IsPlayback, whatever it was when
                            // saved; the stream holds no such flag.
                            prop.IsPlayback = true;
                            temp.props.Add(prop);
                        }
                    }

                    // vr trackers
                    {
                        // Read Vive Transforms
                        Int32 vrdata_num = reader.ReadInt32();
                        // Each record has the fixed size VRTransformSizeInBytesV9() and is decoded
                        // by AddVRsV9. The writer's ToBytes output has to match that size, or the
                        // remaining records misalign.
                        for (int n = 0; n < vrdata_num; n++)
                        {
                            byte[] buffer_v = reader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytesV9());
                            temp.AddVRsV9(buffer_v); 
                        }
                    }
                    // The label is fixed in code; the version string stored after the summary was
                    // skipped.
                    var actualRecorederSmartsuitVersion = "v1.13";
                    temp.version = actualRecorederSmartsuitVersion;
                    // Stream position after the last VR record, which is the number of bytes this
                    // recording used from the start of the file. Anything after it, such as a
                    // recording appended later by WriteRecording, is left unread.
                    temp.LengthInBinaryFile = reader.BaseStream.Position;
                    return temp;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to read file " + ex.Message + "\n" + ex.StackTrace);
        }
        // Reached only after a caught exception; a wrong magic has already returned null without
        // logging.
        return null;
    }



    /// <summary>
    /// Writes with the version 19 pointer layout.
    /// </summary>
    public static void WriteRecording(RecInfo rec, String path) { WriteRecording(rec, path, file_version); }

    /// <summary>
    /// Appends a recording in the layout Read expects. FileMode.Append creates a missing file and
    /// otherwise writes after the existing bytes, so an older recording stays ahead of this one
    /// while Read always starts at offset 0. FileShare.None blocks other opens until the writer is
    /// disposed. Exceptions are not caught here.
    /// </summary>
    public static void WriteRecording(RecInfo rec, String path, byte version)
    {
        Debug.LogError("Writing version 3 recording");
        using (FileStream fs = new FileStream(path: path, mode: FileMode.Append, FileAccess.Write, FileShare.None))
        {
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                // Header in Read's order: magic, block version, four zero bytes, version, suit
                // count, os_version, a reserved 1, then the timestamp that Read consumes as its
                // reserved Int32.
                writer.Write(rec_magic_number);
                writer.Write(block_version);
                writer.Write(new byte[] { 0, 0, 0, 0 });
                writer.Write(version);
                // Stored in one byte, so at most 255 suits round-trip; a count of 256 would wrap
                // to 0 and Read would parse no suit blocks.
                writer.Write((byte)rec.ssrInfo.Count);
                writer.Write(os_version);
                writer.Write((byte)(1)); // reserved
                writer.Write(StudioSerializer_v1_0.Timestamp); // reserved


                // write the pointers empty
                Debug.Log("Writting pointers to position: " + writer.BaseStream.Position);
                RecInfo.FilePointers data_pointers = new RecInfo.FilePointers();


                // Read takes exactly GetPointerDataSize(version) bytes here, so this array must
                // have that length for the same version. It comes from a default-constructed
                // FilePointers.
                var bytearr = data_pointers.ToBytesArray(version);
                writer.Write(bytearr);
               // Second copy of the suit count, starting the summary that Read discards up to and
               // including the duration.
               writer.Write((byte)rec.ssrInfo.Count);



                byte cntTrackers = 0;
                // Counts only the trackers in the last VR entry whose trackingResult is not
                // Uninitialized. With no VR data the count is 0; five trackers with two
                // uninitialized give 3.
                if (rec.VrData.Count > 0)
                {
                    foreach (var tracker in rec.VrData.Last().trackers)
                    {
                        if (tracker.trackingResult != Valve.VR.ETrackingResult.Uninitialized)
                        {
                            cntTrackers++;
                        }
                    }
                }
                writer.Write(cntTrackers);
                // Truncated to a byte here; Read loops on the Int32 prop count written later
                // instead.
                writer.Write((byte)rec.props.Count);
                writer.Write((byte)(0));
                writer.Write((byte)(0));
                writer.Write((byte)(0));
                writer.Write(rec.Duration);

                // The running application's version string, length-prefixed with its byte count;
                // Read skips it.
                var str = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
                writer.Write(str.Length);
                writer.Write(str);

                foreach (SSRInfo sr_info in rec.ssrInfo)
                {
                    writer.Write(block_version);
                    // Pads the caller's SSRInfo in place, so its suitname is changed after the
                    // call. Substring then keeps the first three characters, so "ABCD" is written
                    // as "ABC".
                    while (sr_info.suitname.Length < 3)
                        sr_info.suitname += " ";
                    writer.Write(Encoding.ASCII.GetBytes(sr_info.suitname.Substring(0, 3)));

                    // Fixed 40 bytes, matching Read's ReadBytes(40).
                    writer.Write(sr_info.parentConnection.ToByteArray(40));

                    // Ids that are missing or not four words long are written as four zero words,
                    // so the block keeps its fixed length.
                    if (sr_info.suitIds.unique_id != null && sr_info.suitIds.unique_id.Length == 4)
                    {
                        writer.Write(sr_info.suitIds.unique_id[0]);
                        writer.Write(sr_info.suitIds.unique_id[1]);
                        writer.Write(sr_info.suitIds.unique_id[2]);
                        writer.Write(sr_info.suitIds.unique_id[3]);

                    }
                    else
                    {
                        writer.Write((UInt32)0);
                        writer.Write((UInt32)0);
                        writer.Write((UInt32)0);
                        writer.Write((UInt32)0);
                    }

                    writer.Write((uint)sr_info.suitIds.firmware);

                    writer.Write((uint)sr_info.suitIds.bootloader);
                    // Read takes exactly 12 bytes at this point.
                    writer.Write(sr_info.suitIds.SerialNumber);

                    writer.Write(sr_info.suitIds.usb_api_version);
                    writer.Write(sr_info.suitIds.wifi_api_version);
                    writer.Write(sr_info.suitIds.bt_api_version);

                    var nameBytes = new byte[32];
                    BodyModel bm;
                    // Without a body model the defaults are written under the name "Default", so
                    // the block still has its full length.
                    if (sr_info.bodyModel != null)
                    {
                        bm = sr_info.bodyModel;
                    }
                    else
                    {
                        bm = BodyModel.Default();
                        bm.name = "Default";
                    }
                    // ASCII-encoded and copied into a zeroed 32-byte buffer; shorter names leave
                    // trailing zeros that Read trims.
                    var name = Encoding.ASCII.GetBytes(bm.name);
                    Buffer.BlockCopy(name, 0, nameBytes, 0, name.Length);
                    writer.Write(nameBytes, 0, 32);

                    // Same nine-float order that Read assigns.
                    writer.Write(bm.TotalHeight);
                    writer.Write(bm.ShoulderHeight);
                    writer.Write(bm.HipHeight);
                    writer.Write(bm.HipWidth);
                    writer.Write(bm.ShoulderWidth);
                    writer.Write(bm.ArmSpan);
                    writer.Write(bm.AnkleHeight);
                    writer.Write(bm.FootLength);
                    writer.Write(bm.HeelOffset);

                    // Read takes three bytes for the colour.
                    writer.Write(bm.color);

                    // write sensor info
                    writer.Write((byte)sr_info.sensorCount);
                    // sensorCount, not details.Length, decides how many 64-byte records are
                    // written. Missing entries become blank records with zeroed arrays. Short or
                    // null id and reserved arrays on temp are replaced by zeroed ones, so the
                    // indexed writes below always have elements.
                    for (int n = 0; n < sr_info.sensorCount; n++)
                    {
                        SmartsuitSensorInfo temp;
                        if (sr_info.sensorInfo.details != null && n <= sr_info.sensorInfo.details.Length - 1)
                        {
                            temp = sr_info.sensorInfo.details[n];
                            if (temp.id_unique == null || temp.id_unique.Length < 4) temp.id_unique = new uint[4];
                            if (temp.reserved == null || temp.reserved.Length < 3) temp.reserved = new uint[3];
                        }
                        else
                        {
                            temp = new Jalvorix.Smartsuit.SmartsuitSensorInfo();
                            temp.id_unique = new uint[4];
                            temp.reserved = new uint[3];
                        }
                        writer.Write(temp.first_buffer1);
                        writer.Write(temp.first_buffer2);
                        writer.Write(temp.first_buffer3);
                        writer.Write(temp.first_buffer4);
                        writer.Write(temp.signature);
                        writer.Write(temp.version);
                        writer.Write(temp.boot_status);
                        writer.Write(temp.boot_version);

                        writer.Write(temp.is_Calibrated);
                        writer.Write(temp.epoch);


                        writer.Write(temp.calibrationID);
                        writer.Write(temp.reserved[0]);
                        writer.Write(temp.reserved[1]);
                        writer.Write(temp.reserved[2]);

                        writer.Write(temp.id_unique[0]);
                        writer.Write(temp.id_unique[1]);
                        writer.Write(temp.id_unique[2]);
                        writer.Write(temp.id_unique[3]);

                        // The second copy of version closes the 64-byte record, matching Read.
                        writer.Write(temp.version);
                    }



                    // write T frames
                    writer.Write(sr_info.FramesCount);
                    // Timestamps get their own count. sData, hipPositions and rawData are written
                    // in full, so each must hold FramesCount entries, and each raw buffer must be
                    // 4 + 60 × sensorCount bytes.
                    writer.Write(sr_info.tData.Count);
                    foreach (int t in sr_info.tData)
                    {
                        writer.Write(t);
                    }
                    foreach (float s in sr_info.sData)
                    {
                        writer.Write(s);
                    }
                    foreach (Vector3 v in sr_info.hipPositions)
                    {
                        writer.Write(v.x);
                        writer.Write(v.y);
                        writer.Write(v.z);
                    }

                    foreach (byte[] rawData in sr_info.rawData)
                    {
                        writer.Write(rawData);
                    }

                    // Read sizes each pose frame from numOfSensors, so frame must be 4 + 60 ×
                    // numOfSensors bytes. Read takes numOfSensors and the pose as Int32 each.
                    writer.Write(sr_info.tPoses.Count);
                    for (int n = 0; n < sr_info.tPoses.Count; n++)
                    {
                        writer.Write(sr_info.tPoses[n].time);
                        writer.Write(sr_info.tPoses[n].numOfSensors);
                        writer.Write((int) sr_info.tPoses[n].pose);
                        writer.Write(sr_info.tPoses[n].frame);
                    }

                }


                // write props
                Debug.LogError("Writing props " + rec.props.Count);
                // The full Int32 count that Read loops on, unlike the byte copy in the summary.
                writer.Write(rec.props.Count);
                foreach (var p in rec.props)
                {
                    {
                        // Length-prefixed ASCII; ASCII encoding writes characters outside its
                        // range as '?', one byte each.
                        byte[] proname = System.Text.Encoding.ASCII.GetBytes(p.name);
                        writer.Write(proname.Length);
                        writer.Write(proname);
                        byte[] uuid = System.Text.Encoding.ASCII.GetBytes(p.uuid);
                        writer.Write(uuid.Length);
                        writer.Write(uuid);
                        writer.Write(p.forward);
                        writer.Write(p.forward);
                        byte[] propname = System.Text.Encoding.ASCII.GetBytes(p.profile.name);
                        writer.Write(propname.Length);
                        writer.Write(propname);
                        byte[] propuuid = System.Text.Encoding.ASCII.GetBytes(p.profile.uuid);
                        writer.Write(propuuid.Length);
                        writer.Write(propuuid);
                        writer.Write(p.profile.dimensions.x);
                        writer.Write(p.profile.dimensions.y);
                        writer.Write(p.profile.dimensions.z);
                        writer.Write(p.profile.color.r);
                        writer.Write(p.profile.color.g);
                        writer.Write(p.profile.color.b);
                        writer.Write(p.profile.color.a);
                        writer.Write(p.profile.trackerOffset.position.x);
                        writer.Write(p.profile.trackerOffset.position.y);
                        writer.Write(p.profile.trackerOffset.position.z);
                        writer.Write(p.profile.trackerOffset.rotation.x);
                        writer.Write(p.profile.trackerOffset.rotation.y);
                        writer.Write(p.profile.trackerOffset.rotation.z);
                        writer.Write(p.profile.pivot.position.x);
                        writer.Write(p.profile.pivot.position.y);
                        writer.Write(p.profile.pivot.position.z);
                        writer.Write(p.profile.pivot.rotation.x);
                        writer.Write(p.profile.pivot.rotation.y);
                        writer.Write(p.profile.pivot.rotation.z);
                        // Grip count, then seven floats per grip in Read's order.
                        writer.Write(p.profile.grips.Count);
                        foreach (var gt in p.profile.grips)
                        {
                            var gript = gt;
                            writer.Write(gript.radius);
                            writer.Write(gript.position.x);
                            writer.Write(gript.position.y);
                            writer.Write(gript.position.z);
                            writer.Write(gript.rotation.x);
                            writer.Write(gript.rotation.y);
                            writer.Write(gript.rotation.z);
                        }

                    }

                }

                // write VR transforms
                writer.Write(rec.VrData.Count);
                // Each entry is written with ToBytes(); Read takes each one as
                // VRTransformSizeInBytesV9() bytes.
                foreach (var v in rec.VrData)
                {
                    writer.Write(v.ToBytes());
                }
            }
        }

    }


}
