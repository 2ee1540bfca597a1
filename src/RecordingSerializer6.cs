/*
 * Reads and writes a multi-suit motion recording in a fixed little-endian binary layout whose
 * header carries file version 6. Read checks a leading signature, parses a header and then loops
 * once per suit block, filling an SSRInfo with identity data, a body model, per-sensor details,
 * per-frame timing, hip and raw sensor data, head-set entries and T-pose frames before adding it
 * to a RecInfo. WriteRecording emits the same fields in the same order, zero-filling or padding
 * what is missing so each block has the byte length Read consumes. The per-frame head-set size is
 * computed by SSRInfo.VRTransform.VRTransformSizeInBytes in both methods rather than fixed.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Jalvorix.Smartsuit;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Keeps no instance state; Read and WriteRecording depend only on their arguments and the static
/// values below.
/// </summary>
public class RecordingSerializer6
{
    /// <summary>
    /// Six-byte signature written first by WriteRecording and compared first by Read, which returns
    /// null on any mismatch.
    /// </summary>
    protected static readonly byte[] rec_magic_number = { 0x52, 0x4b, 0x4b, 0x21, 0x53, 0x52 };
    /// <summary>
    /// Appears in the header and again at the head of every suit block; Read consumes both
    /// positions without comparing them.
    /// </summary>
    protected static readonly byte block_version = 1;

    /// <summary>
    /// Written into the header byte that Read stores in rec.Version.
    /// </summary>
    public const byte file_version = 6;
    /// <summary>
    /// Header byte that follows the block count; Read keeps it in a local only.
    /// </summary>
    protected static readonly byte os_version = 5;

    #region Plugin


    /// <summary>
    /// Turns the file at path into a RecInfo, or returns null if the signature differs or any
    /// exception is thrown, such as a missing file or a stream that ends early. LengthInBinaryFile
    /// on the result records how many bytes were parsed.
    /// </summary>
    public RecInfo Read(string path)
    {
        Debug.LogError("Reading recording v1_6 " + path);
        try
        {
            // Read-only access; the using blocks release the stream on every exit, the early null
            // return and the catch included.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var br = new BinaryReader(fs))
            {
                RecInfo rec = new RecInfo();

                rec.fullpath = path;

                // On a signature mismatch nothing else is read and null is returned.
                if (!NorreNix.StudioSerializer.SameMagic(br.ReadBytes(rec_magic_number.Length), rec_magic_number))
                {
                    return null;
                }

                // Header fields in the writer's order: block version, four system bytes, file
                // version, block count, OS byte, device byte, 32-bit timestamp and a 32-bit length
                // before the ASCII studio version.
                byte blockVersion = br.ReadByte();
                byte[] systemData = br.ReadBytes(4);
                // The numeric version lands in rec.Version; the string rec.version is assigned
                // only after every block has been read.
                rec.Version = br.ReadByte();
                // A single byte, so no more than 255 suit blocks; each loop pass reads one whole
                // block.
                byte blocksCount = br.ReadByte();
                byte os_ver = br.ReadByte();
                byte deviceType = br.ReadByte();
                int timestamp = br.ReadInt32();
                int versionStringLength = br.ReadInt32();
                // Takes exactly versionStringLength bytes, e.g. a length of 4 followed by four
                // ASCII bytes.
                string studioVersion = Encoding.ASCII.GetString(br.ReadBytes(versionStringLength));
                for (int blockCount = 0; blockCount < blocksCount; blockCount++)
                {
                    SSRInfo session = new SSRInfo();

                    // Each block opens with its own version byte, then the three space-padded suit
                    // name bytes.
                    blockVersion = br.ReadByte();
                    string suitName = Encoding.ASCII.GetString(br.ReadBytes(3));

                    //FIELDS ADDED IN VERSION 1.4 - suit IDS:
                    session.suitIds = new SmartsuitHubInfo();
                    // Four 32-bit id words, firmware and bootloader words, a 12-byte serial number
                    // and three API version words make 48 bytes.
                    session.suitIds.unique_id = new uint[4];
                    session.suitIds.unique_id[0] = br.ReadUInt32();
                    session.suitIds.unique_id[1] = br.ReadUInt32();
                    session.suitIds.unique_id[2] = br.ReadUInt32();
                    session.suitIds.unique_id[3] = br.ReadUInt32();
                    session.suitIds.firmware = br.ReadUInt32();
                    session.suitIds.bootloader = br.ReadUInt32();
                    session.suitIds.serial_number = br.ReadBytes(12);
                    session.suitIds.usb_api_version = br.ReadUInt32();
                    session.suitIds.wifi_api_version = br.ReadUInt32();
                    session.suitIds.bt_api_version = br.ReadUInt32();

                    //FIELDS ADDED IN VERSION 1.4 - BODYMODEL:
                    string bodyModelName = Encoding.ASCII.GetString(br.ReadBytes(32)).TrimEnd('\0');
                    // The writer zero-pads the 32-byte name, so trailing NULs are removed; nine
                    // floats follow in fixed order, then three color bytes.
                    float totalHeight = br.ReadSingle();
                    float shoulderHeight = br.ReadSingle();
                    float hipHeight = br.ReadSingle();
                    float hipWidth = br.ReadSingle();
                    float shoulderWidth = br.ReadSingle();
                    float armSpan = br.ReadSingle();
                    float ankleHeight = br.ReadSingle();
                    float footLength = br.ReadSingle();
                    float heelOffset = br.ReadSingle();
                    var color = br.ReadBytes(3);

                    //FIELDS ADDED IN VERSION 1.4 - Sensor Details:
                    byte sensorCount = br.ReadByte();
                    // The array length comes from one byte, so it ranges from 0, an empty array,
                    // to 255.
                    session.sensorInfo = new SmartsuitSensorsInfo()
                    {
                        details = new SmartsuitSensorInfo[sensorCount]
                    };

                    // Every sensor record spans 64 bytes: four single bytes, seven 32-bit words,
                    // three reserved words, four unique-id words and one trailing 32-bit word.
                    for (int i = 0; i < sensorCount; i++)
                    {
                        var sensorInfo = new SmartsuitSensorInfo();
                        sensorInfo.first_buffer1 = br.ReadByte();
                        sensorInfo.first_buffer2 = br.ReadByte();
                        sensorInfo.first_buffer3 = br.ReadByte();
                        sensorInfo.first_buffer4 = br.ReadByte();
                        sensorInfo.signature = br.ReadUInt32();
                        sensorInfo.version = br.ReadUInt32();
                        sensorInfo.boot_status = br.ReadUInt32();
                        sensorInfo.boot_version = br.ReadUInt32();
                        sensorInfo.is_Calibrated = br.ReadUInt32();
                        sensorInfo.epoch = br.ReadUInt32();
                        sensorInfo.calibrationID = br.ReadUInt32();
                        sensorInfo.reserved = new uint[]
                        {
                            br.ReadUInt32(),
                            br.ReadUInt32(),
                            br.ReadUInt32()
                        };
                        sensorInfo.id_unique = new uint[]
                        {
                            br.ReadUInt32(),
                            br.ReadUInt32(),
                            br.ReadUInt32(),
                            br.ReadUInt32()
                        };
                        // The trailing word is another copy of version emitted by the writer;
                        // reading it keeps alignment and leaves version set to that copy.
                        sensorInfo.version = br.ReadUInt32();
                        session.sensorInfo.details[i] = sensorInfo;
                    }



                    //FIELDS ADDED IN VERSION 1.0
                    int framesCount = br.ReadInt32();
                    // The frame count read above fixes the length of the s, hip, raw and head-set
                    // sections, while t has its own count.
                    session.suitname = suitName;
                    session.bodyModel = new BodyModel()
                    {
                        name = bodyModelName,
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

                    // Independent of framesCount, so tData may be longer or shorter than the frame
                    // sections.
                    int tDataCount = br.ReadInt32();




                    for (int i = 0; i < tDataCount; i++)
                    {
                        session.AddT(br.ReadInt32());
                    }


                    // One float per frame, followed in the next loop by one 12-byte hip position
                    // per frame.
                    for (int i = 0; i < framesCount; i++)
                    {
                        session.AddS(br.ReadSingle());
                    }


                    for (int i = 0; i < framesCount; i++)
                    {
                        session.AddHipPosition(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));
                    }


                    // A raw frame is a 4-byte prefix and 60 bytes per sensor; with 5 sensors that
                    // is 4 + 300 = 304 bytes.
                    int frameSize = (4 + (60 * sensorCount));
                    for (int i = 0; i < framesCount; i++)
                    {
                        session.AddRaw(br.ReadBytes(frameSize));
                    }

                    for (int i = 0; i < framesCount; i++)
                    {
                        // The per-frame head-set size comes from VRTransformSizeInBytes(true,
                        // false); WriteRecording sizes its entries with the same call and flags.
                        var vr = br.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytes(true, false));
                        // All blocks are read to keep the stream aligned, but the recording keeps
                        // only the first block's head-set entries.
                        if (blockCount == 0)
                        {
                            rec.AddVRs(vr, true, false);
                        }
                    }


                    // Each T-pose frame has its own sensor count, e.g. 2 sensors give 4 + 120 =
                    // 124 bytes.
                    int tPoses = br.ReadInt32();
                    for (int i = 0; i < tPoses; i++)
                    {
                        float time = br.ReadSingle();
                        int numOfSensors = br.ReadInt32();
                        byte[] frame = br.ReadBytes(4 + (numOfSensors * 60));

                        var tpose =
                            new Jalvorix.Smartsuit.Studio.CalibrationPoseFrame(time, frame,
                                CalibrationPose.Pose.T_POSE);
                        session.AddTp(tpose);
                    }
                    // Added only once the whole block was read; an exception partway through leads
                    // to the catch and a null result rather than a partial recording.
                    rec.AddInfo(session);

                }

                rec.version = "v1.6";
                // Position after the final block, equal to the number of bytes parsed; trailing
                // bytes are not read.
                rec.LengthInBinaryFile = br.BaseStream.Position;
                return rec;
            }
        }
        catch (Exception e)
        {
            // Callers get only null, so this log entry is where the reason for the failure is
            // kept.
            Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Creates or replaces the file at path and writes rec in Read's layout, letting exceptions
    /// propagate to the caller. It changes some values on rec in place: short suit names are padded
    /// with spaces and sensor details get zero arrays where theirs are missing or short.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        UnityEngine.Debug.LogError("Writing version 3 recording");
        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        using (var writer = new BinaryWriter(fs))
        {
            // The header must match Read's order: signature, block version, four zero bytes, file
            // version, block count, OS byte, device byte, timestamp and the length-prefixed studio
            // version.
            writer.Write(rec_magic_number);
            writer.Write(block_version);
            writer.Write(new byte[4]); //system data?
            writer.Write(file_version);
            // Stored in one byte, so rec.ssrInfo can hold at most 255 suits for all of them to be
            // read back.
            writer.Write((byte)rec.ssrInfo.Count);
            writer.Write(os_version);
            writer.Write((byte)1); //device
            writer.Write(NorreNix.StudioSerializer_v1_0.Timestamp); //timestamp

            var byteVersion = Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
            // Four little-endian bytes for the length, read by Read's ReadInt32; the byte array
            // that follows carries no length of its own.
            writer.Write(byteVersion.Length);
            writer.Write(byteVersion);


            //Write all recordings
            foreach (SSRInfo info in rec.ssrInfo)
            {
                writer.Write(block_version);
                // Brings the name to exactly three characters, e.g. "X" becomes "X  " and "ABCDE"
                // is written as "ABC"; the padded name stays in info.suitname.
                while (info.suitname.Length < 3)
                    info.suitname += " ";
                writer.Write(Encoding.ASCII.GetBytes(info.suitname.Substring(0, 3)));

                // Read always expects four id words, so anything other than a four-element array
                // is written as four zeros.
                if (info.suitIds.unique_id != null && info.suitIds.unique_id.Length == 4)
                {
                    writer.Write(info.suitIds.unique_id[0]);
                    writer.Write(info.suitIds.unique_id[1]);
                    writer.Write(info.suitIds.unique_id[2]);
                    writer.Write(info.suitIds.unique_id[3]);
                }
                else
                {
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                    writer.Write((uint)0);
                }

                writer.Write(info.suitIds.firmware);
                writer.Write(info.suitIds.bootloader);
                // Read consumes the next 12 bytes as the serial number, so this must produce
                // exactly 12 bytes.
                writer.Write(info.suitIds.SerialNumber);
                writer.Write(info.suitIds.usb_api_version);
                writer.Write(info.suitIds.wifi_api_version);
                writer.Write(info.suitIds.bt_api_version);

                var name = new byte[32];
                BodyModel model;
                // Without a body model the defaults are used under the name "Default", so the
                // model fields are always written.
                if (info.bodyModel != null)
                {
                    model = info.bodyModel;
                }
                else
                {
                    model = BodyModel.Default();
                    model.name = "Default";
                }


                // Copied into a zero-filled 32-byte field and cut at 32 bytes; "Default" takes 7
                // bytes and leaves 25 zeros that Read trims.
                var buffer = Encoding.ASCII.GetBytes(model.name);
                System.Buffer.BlockCopy(buffer, 0, name, 0, Math.Min(buffer.Length, name.Length));
                writer.Write(name, 0, 32);


                // Order matches Read: total height, shoulder height, hip height, hip width,
                // shoulder width, arm span, ankle height, foot length, heel offset.
                writer.Write(model.TotalHeight);
                writer.Write(model.ShoulderHeight);
                writer.Write(model.HipHeight);
                writer.Write(model.HipWidth);
                writer.Write(model.ShoulderWidth);
                writer.Write(model.ArmSpan);
                writer.Write(model.AnkleHeight);
                writer.Write(model.FootLength);
                writer.Write(model.HeelOffset);

                // Written with no length while Read takes three bytes, so color must hold three
                // bytes.
                writer.Write(model.color);

                //write sensor info (added in version 1.4)
                writer.Write((byte)info.sensorCount);
                // Writes exactly sensorCount records, using a zeroed one where details is missing
                // or too short, so the count byte and the records agree.
                for (int i = 0; i < info.sensorCount; i++)
                {
                    SmartsuitSensorInfo sensorInfo;

                    if (info.sensorInfo.details != null && i <= info.sensorInfo.details.Length - 1)
                    {
                        sensorInfo = info.sensorInfo.details[i];
                        // Missing or short arrays are replaced with zeros because the writes below
                        // read fixed indexes 0 to 3 and 0 to 2.
                        if (sensorInfo.id_unique == null || sensorInfo.id_unique.Length < 4)
                            sensorInfo.id_unique = new uint[] { 0, 0, 0, 0 };
                        if (sensorInfo.reserved == null || sensorInfo.reserved.Length < 3)
                            sensorInfo.reserved = new uint[] { 0, 0, 0 };
                    }
                    else
                    {
                        sensorInfo = new SmartsuitSensorInfo();

                        sensorInfo.id_unique = new uint[] { 0, 0, 0, 0 };
                        sensorInfo.reserved = new uint[] { 0, 0, 0 };
                    }



                    // The field order, with version repeated at the end, mirrors Read's 64-byte
                    // sensor record.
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



                // Read uses this count alone for the s values, hip positions and raw frames, so
                // each of those lists must contain exactly FramesCount items.
                writer.Write(info.FramesCount);
                // Only tData is written with its own count, which Read reads before the t values.
                writer.Write(info.tData.Count);
                foreach (int t in info.tData)
                {
                    writer.Write(t);
                }

                foreach (float s in info.sData)
                {
                    writer.Write(s);
                }

                foreach (Vector3 hips in info.hipPositions)
                {
                    writer.Write(hips.x);
                    writer.Write(hips.y);
                    writer.Write(hips.z);
                }

                foreach (byte[] raw in info.rawData)
                {
                    // No length is written for raw frames; each must be 4 + 60 × sensorCount bytes
                    // to match what Read takes for this block.
                    writer.Write(raw);
                }

                // One head-set entry per frame is written inside every suit block, in the layout Read
                // expects, taken from the recording's head-set list and empty past its end.
                for (int i = 0; i < info.FramesCount; i++)
                {
                    var vr = i < rec.VrData.Count ? rec.VrData[i] : new SSRInfo.VRTransform();
                    // The size and flags are the same (true, false) pair Read passes to
                    // VRTransformSizeInBytes, so each entry has the length Read consumes.
                    writer.Write(vr.ToBytes(SSRInfo.VRTransform.VRTransformSizeInBytes(true, false), true, false));
                }

                // Each T-pose entry is time, sensor count and raw frame; Read expects frame to be
                // 4 + 60 × numOfSensors bytes long.
                writer.Write(info.tPoses.Count);
                for (int i = 0; i < info.tPoses.Count; i++)
                {
                    writer.Write(info.tPoses[i].time);
                    writer.Write(info.tPoses[i].numOfSensors);
                    writer.Write(info.tPoses[i].frame);
                }
            }

        }
    }

    #endregion
}
