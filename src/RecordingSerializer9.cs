/*
 * Reads and writes version-9 suit recordings in one binary layout: a header with a signature,
 * counts and an ASCII studio version string, then one block per suit. Each block holds ids, a body
 * model and fixed-size sensor records, followed by per-frame lists, VR transforms and calibration
 * pose frames. Fields carry no tags, and most lists are sized only by counts written earlier, so
 * Read must consume fields in exactly the order WriteRecording emits them. Read builds a RecInfo
 * holding SSRInfo entries, and WriteRecording writes one back out.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using static NorreNix.HubManager_2_1;
using static NorreNix.StudioSerializer;
using Object = UnityEngine.Object;
using NorreNix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;

public class RecordingSerializer9
{
    /// <summary>
    /// Written into the header's version byte; Read stores that byte in result.Version without
    /// comparing it to this value.
    /// </summary>
    public const byte file_version = 9;

    /// <summary>
    /// Read returns null unless the file begins with exactly these bytes, and WriteRecording writes
    /// them first.
    /// </summary>
    protected static readonly byte[] rec_magic_number = {0x52, 0x4b, 0x4b, 0x21, 0x53, 0x52 /* TELRIDEX!SR recording*/};
    /// <summary>
    /// Written once in the header and again at the start of each suit block; Read reads both copies
    /// and checks neither.
    /// </summary>
    protected static readonly byte block_version = 1;
    /// <summary>
    /// Goes into a header slot that Read consumes as reserved2 and then discards.
    /// </summary>
    protected static readonly byte os_version = 5;


    /// <summary>
    /// Returns null both when the signature does not match and when any exception occurs, for
    /// example end of stream on a truncated file, so callers cannot tell the two cases apart.
    /// </summary>
    public RecInfo Read(string path)
    {
        Debug.LogError("Reading recording v1_9 " + path);
        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                RecInfo result = new RecInfo();
                result.fullpath = path;

                // Reads as many bytes as the signature has; on a mismatch the method returns
                // before parsing any other field.
                byte[] _guid = reader.ReadBytes(rec_magic_number.Length);
                if (!SameMagic(_guid, rec_magic_number))
                {
                    return null;
                }

                // This local hides the static field of the same name, and its value is never
                // checked.
                byte block_version = reader.ReadByte();
                byte[] reserved1 = reader.ReadBytes(4);
                result.Version = reader.ReadByte();
                // A single byte, so a file can hold at most 255 suit blocks.
                byte ssrCount = reader.ReadByte();
                byte reserved2 = reader.ReadByte();
                byte reserved3 = reader.ReadByte();
                // Read but not used; WriteRecording places StudioSerializer_v1_0.Timestamp at this
                // position.
                Int32 RLength = reader.ReadInt32();
                // Byte length of the ASCII version string that follows; the string is read only to
                // move the stream past it.
                Int32 TLength = reader.ReadInt32();

                // version info
                string studioVersion = Encoding.ASCII.GetString(reader.ReadBytes(TLength));

                // Suit blocks follow one another with no framing, so a field misread in one block
                // shifts every block after it.
                for (int i = 0; i < ssrCount; i++)
                {
                    SSRInfo info = new SSRInfo();

                    byte ssr_block_version = reader.ReadByte();
                    // Exactly three bytes, matching the writer's padded or cut name; trailing pad
                    // spaces are kept.
                    string suit_name = Encoding.ASCII.GetString(reader.ReadBytes(3));

                    info.suitIds = new SmartsuitHubInfo();

                    info.suitIds.unique_id = new uint[4];

                    info.suitIds.unique_id[0] = reader.ReadUInt32();
                    info.suitIds.unique_id[1] = reader.ReadUInt32();
                    info.suitIds.unique_id[2] = reader.ReadUInt32();
                    info.suitIds.unique_id[3] = reader.ReadUInt32();

                    info.suitIds.firmware = reader.ReadUInt32();
                    info.suitIds.bootloader = reader.ReadUInt32();
                    info.suitIds.serial_number = reader.ReadBytes(sizeof(byte) * 12);
                    info.suitIds.usb_api_version = reader.ReadUInt32();
                    info.suitIds.wifi_api_version = reader.ReadUInt32();
                    info.suitIds.bt_api_version = reader.ReadUInt32();

                    string model_name = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');

                    // Nine floats in a fixed order that WriteRecording repeats; changing the order
                    // on either side silently swaps body measurements.
                    float TotalHeight = reader.ReadSingle();
                    float ShoulderHeight = reader.ReadSingle();

		            float HipHeight = reader.ReadSingle();
                    float HipWidth = reader.ReadSingle();
                    float ShoulderWidth = reader.ReadSingle();

		            float ArmSpan = reader.ReadSingle();
                    float AnkleHeight = reader.ReadSingle();
		            float FootLength = reader.ReadSingle();
                    float HeelOffset = reader.ReadSingle();

                    // Three colour bytes, then the byte count of the sensor records that follow.
                    byte[] color = reader.ReadBytes(sizeof(byte) * 3);
                    byte sensorsCount = reader.ReadByte();

                    info.sensorInfo = new SmartsuitSensorsInfo();
                    info.sensorInfo.details = new SmartsuitSensorInfo[sensorsCount];

                    // Each sensor record is 64 bytes: 4 single bytes, 7 uints, 3 reserved uints, 4
                    // id uints and a final uint (4 + 28 + 12 + 16 + 4).
                    for (int s = 0; s < sensorsCount; s++)
                    {
                        SmartsuitSensorInfo item = new SmartsuitSensorInfo();

                        item.first_buffer1 = reader.ReadByte();
                        item.first_buffer2 = reader.ReadByte();
                        item.first_buffer3 = reader.ReadByte();
                        item.first_buffer4 = reader.ReadByte();

                        item.signature = reader.ReadUInt32();
                        item.version = reader.ReadUInt32();
                        item.boot_status = reader.ReadUInt32();
                        item.boot_version = reader.ReadUInt32();
                        item.is_Calibrated = reader.ReadUInt32();
                        item.epoch = reader.ReadUInt32();
                        item.calibrationID = reader.ReadUInt32();

                        item.reserved = new uint[3];
                        item.reserved[0] = reader.ReadUInt32();
                        item.reserved[1] = reader.ReadUInt32();
                        item.reserved[2] = reader.ReadUInt32();

                        item.id_unique = new uint[4];
                        item.id_unique[0] = reader.ReadUInt32();
                        item.id_unique[1] = reader.ReadUInt32();
                        item.id_unique[2] = reader.ReadUInt32();
                        item.id_unique[3] = reader.ReadUInt32();

                        // The second version field in the record replaces the value read above;
                        // the writer emits the same field in both slots.
                        item.version = reader.ReadUInt32();

                        info.sensorInfo.details[s] = item;
                    }

                    // Sets the count for every per-frame list below: S values, hip positions, raw
                    // frames and VR entries.
                    Int32 frameCount = reader.ReadInt32();

                    info.suitname = suit_name;
                    info.bodyModel = new BodyModel();

                    // the body model is in an old format which has a fixed length of 32 bytes
                    // instead of only reading the string length, we read 32 bytes and trim the string in the end
                    info.bodyModel.name = model_name;

                    info.bodyModel.color = color;
                    info.bodyModel.TotalHeight = TotalHeight;
                    info.bodyModel.HipHeight = HipHeight;
                    info.bodyModel.ShoulderHeight = ShoulderHeight;
                    info.bodyModel.HipWidth = HipWidth;
                    info.bodyModel.ShoulderWidth = ShoulderWidth;
                    info.bodyModel.ArmSpan = ArmSpan;
                    info.bodyModel.AnkleHeight = AnkleHeight;
                    info.bodyModel.FootLength = FootLength;
                    info.bodyModel.HeelOffset = HeelOffset;

                    {
                        // Has its own count, independent of frameCount.
                        Int32 tcount = reader.ReadInt32();
                        for (int j = 0; j < tcount; j++)
                        {
                            info.AddT(reader.ReadInt32());
                        }
                    }

                    for (int j = 0; j < frameCount; j++)
                    {
                        info.AddS(reader.ReadSingle());
                    }

                    for (int j = 0; j < frameCount; j++)
                    {
                        // C# evaluates arguments left to right, so x, y and z are read in stream
                        // order.
                        info.AddHipPosition(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
                    }

                    // Size of one raw frame; for example, 2 sensors give 4 + 2 * 60 = 124 bytes.
                    int bytedatalen = 4 + (int) sensorsCount * 60;

                    for (int j = 0; j < frameCount; j++)
                    {
                        info.AddRaw(reader.ReadBytes(bytedatalen));
                    }

                    for (int j = 0; j < frameCount; j++)
                    {
                        // Each suit block carries a VR entry for every frame, so the entry is read
                        // each time to advance the stream, but only the first suit's copy is kept.
                        byte[] b = reader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytesV9());
                        if (i == 0) result.AddVRsV9(b);
                    }

                    {
                        Int32 tposesCount = reader.ReadInt32();
                        for (int j = 0; j < tposesCount; j++)
                        {
                            float time = reader.ReadSingle();
                            // Sensor count of this pose frame; it sets the raw length below in the
                            // same way as bytedatalen.
                            int lenght = reader.ReadInt32();
                            // Casting an int to an enum does not validate it, so unknown values
                            // come through as undefined Pose values.
                            CalibrationPose.Pose pose = (CalibrationPose.Pose) reader.ReadInt32();
                            // For example, 3 sensors give 4 + 3 * 60 = 184 bytes.
                            byte[] raw = reader.ReadBytes(4 + lenght * 60);
                            CalibrationPoseFrame cpf = new CalibrationPoseFrame(time, raw, pose);
                            info.AddTp(cpf);
                        }
                    }

                    result.AddInfo(info);
                }

                // Set to this fixed text whatever the Version byte holds.
                result.version = "v1.8";
                // Stream position after the last suit block, that is, the number of bytes parsed;
                // any later bytes in the file are not read here.
                result.LengthInBinaryFile = reader.BaseStream.Position;

                return result;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to read file " + ex.Message + "\n" + ex.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Emits the exact layout that Read parses; unlike Read, it does not catch exceptions.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        Debug.LogError("Writing version 3 recording");
        // Append opens or creates the file and writes at its end, so any bytes already in the file
        // stay ahead of this recording, while Read parses from offset zero.
        using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None))
        using (BinaryWriter writer = new BinaryWriter(fs))
        {
            writer.Write(rec_magic_number);
            writer.Write(block_version);
            writer.Write(new byte[] {0, 0, 0, 0});
            writer.Write(file_version);
            // Only the low 8 bits survive the cast, so the count must stay at most 255 for Read to
            // find the blocks written below.
            writer.Write((byte) rec.ssrInfo.Count);
            writer.Write(os_version);
            // This byte fills the slot that Read consumes as reserved3 and discards.
            writer.Write((byte) 0x1);
            // Read expects an Int32 here and reads it as RLength.
            writer.Write(StudioSerializer_v1_0.Timestamp);

            // version info
            byte[] sv = Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
            // Int32 length prefix that Read takes as TLength.
            writer.Write(sv.Length);
            writer.Write(sv);

            foreach (SSRInfo info in rec.ssrInfo)
            {
                writer.Write(block_version);

                // Pads info.suitname in place, then the next write keeps the first three
                // characters: "A" becomes "A  " and "ABCD" is written as "ABC".
                while (info.suitname.Length < 3)
                {
                    info.suitname += " ";
                }

                writer.Write(Encoding.ASCII.GetBytes(info.suitname.Substring(0, 3)));

                // Writes zeros when the ids are missing or of the wrong length, so the block keeps
                // the fixed size that Read expects.
                if (info.suitIds.unique_id != null && info.suitIds.unique_id.Length == 4)
                {
                    writer.Write(info.suitIds.unique_id[0]);
                    writer.Write(info.suitIds.unique_id[1]);
                    writer.Write(info.suitIds.unique_id[2]);
                    writer.Write(info.suitIds.unique_id[3]);
                }
                else
                {
                    writer.Write((uint) 0);
                    writer.Write((uint) 0);
                    writer.Write((uint) 0);
                    writer.Write((uint) 0);
                }

                writer.Write(info.suitIds.firmware);
                writer.Write(info.suitIds.bootloader);
                // Read takes exactly 12 bytes at this position.
                writer.Write(info.suitIds.SerialNumber);
                writer.Write(info.suitIds.usb_api_version);
                writer.Write(info.suitIds.wifi_api_version);
 writer.Write(info.suitIds.bt_api_version);

 // Zero-filled, so any bytes after the copied name stay NUL, and Read trims them.
 byte[] modelNameArr = new byte[32];
                BodyModel body_model;
                if (info.bodyModel != null)
                {
                    body_model = info.bodyModel;
                }
                else
                {
                    body_model = BodyModel.Default();
                    body_model.name = "Default";
                }

				byte[] modelName = Encoding.ASCII.GetBytes(body_model.name);
				// BlockCopy throws when the ASCII name is longer than 32 bytes; "Default" fills 7
				// bytes and leaves 25 zeros.
				System.Buffer.BlockCopy(modelName, 0, modelNameArr, 0, modelName.Length);

				// fixed length string of 32 bytes
				writer.Write(modelNameArr, 0, 32);
				writer.Write(body_model.TotalHeight);
				writer.Write(body_model.ShoulderHeight);
				writer.Write(body_model.HipHeight);
				writer.Write(body_model.HipWidth);
				writer.Write(body_model.ShoulderWidth);
				writer.Write(body_model.ArmSpan);
				writer.Write(body_model.AnkleHeight);
				writer.Write(body_model.FootLength);
				writer.Write(body_model.HeelOffset);
				// Read takes exactly 3 colour bytes here.
				writer.Write(body_model.color);
                // Cast to a byte while the loop below runs over the full sensorCount, so more than
                // 255 sensors would desynchronise Read.
                writer.Write((byte) info.sensorCount);

                for (int i = 0; i < info.sensorCount; i++)
                {
                    // Indexes past the end of details, or any index when details is null, use the
                    // default record.
                    var item = info.sensorInfo.details != null && i <= info.sensorInfo.details.Length - 1
                        ? info.sensorInfo.details[i]
                        : default;
                    
                    // Missing or short arrays are replaced with zeros so that every record is
                    // written at its full 64 bytes.
                    if (item.id_unique == null || item.id_unique.Length < 4)
                    {
                        item.id_unique = new uint[]{0,0,0,0};
                    }

                    if (item.reserved == null || item.reserved.Length < 3)
                    {
                        item.reserved = new uint[]{0,0,0};
                    }
                    writer.Write(item.first_buffer1);
                    writer.Write(item.first_buffer2);
                    writer.Write(item.first_buffer3);
                    writer.Write(item.first_buffer4);

                    writer.Write(item.signature);
                    writer.Write(item.version);
                    writer.Write(item.boot_status);
                    writer.Write(item.boot_version);
                    writer.Write(item.is_Calibrated);
                    writer.Write(item.epoch);
                    writer.Write(item.calibrationID);
                    writer.Write(item.reserved[0]);
                    writer.Write(item.reserved[1]);
                    writer.Write(item.reserved[2]);

                    writer.Write(item.id_unique[0]);
                    writer.Write(item.id_unique[1]);
                    writer.Write(item.id_unique[2]);
                    writer.Write(item.id_unique[3]);

                    writer.Write(item.version);
                }

                

                // Read uses this value as the count for sData, hipPositions, rawData and VR
                // entries, so each of the first three lists must hold exactly FramesCount items.
                writer.Write(info.FramesCount);

                writer.Write(info.tData.Count);
                foreach (Int32 tt in info.tData)
                {
                    writer.Write(tt);
                }

                foreach (float s in info.sData)
                {
                    writer.Write(s);
                }

                foreach (Vector3 v in info.hipPositions)
                {
                    writer.Write(v.x);
                    writer.Write(v.y);
                    writer.Write(v.z);
                }

                foreach (byte[] item in info.rawData)
                {
                    // Written with no length prefix; each array must be 4 + 60 bytes per sensor
                    // long, as Read computes.
                    writer.Write(item);
                }

                // vr data is not per-suit: the reader takes one entry per frame of each suit, so the
                // list is written to that count, empty past its end
                for (int j = 0; j < info.FramesCount; j++)
                {
                    writer.Write((j < rec.VrData.Count ? rec.VrData[j] : new SSRInfo.VRTransform()).ToBytes());
                }

                // Each pose frame must be 4 + numOfSensors * 60 bytes, because Read works out its
                // length from numOfSensors alone.
                writer.Write(info.tPoses.Count);
                for (int t = 0; t < info.tPoses.Count; t++)
                {
                    writer.Write(info.tPoses[t].time);
                    writer.Write(info.tPoses[t].numOfSensors);
                    writer.Write((Int32) info.tPoses[t].pose);
                    writer.Write(info.tPoses[t].frame);
                }
            }
        }
    }
}
