/*
 * Reads and writes a binary recording of one or more suits whose header version byte is 7. The
 * file is a header (magic bytes, version and count bytes, a timestamp, a length-prefixed ASCII app
 * version) followed by one block per suit: hub ids, a 71-byte body model, 64-byte sensor entries,
 * then per-frame timecodes, hip positions, raw packets and VR transforms, and count-prefixed
 * calibration poses. WriteRecording emits fields in a fixed order and Read consumes them in that
 * same order, so a change to either must be mirrored in the other or every later field shifts.
 * Read returns null on failure, while WriteRecording lets exceptions propagate.
 */
using NorreNix;
using Jalvorix.Smartsuit;
using System;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Holds no instance state, only static constants, so one instance can serve any number of Read and
/// WriteRecording calls.
/// </summary>
public class RecordingSerializer7
{
    /// <summary>
    /// Six-byte signature that WriteRecording writes first and Read checks first; if the check
    /// rejects it, Read returns null before parsing anything else.
    /// </summary>
    protected static readonly byte[] rec_magic_number = new byte[6]
    {
        0x52, 0x4b, 0x4b, 0x21,
        0x53, 0x52
    };
    /// <summary>
    /// Written once in the header and again at the start of every suit block, one byte each time.
    /// </summary>
    protected static readonly byte block_version = 1;
    /// <summary>
    /// Emitted as the header byte that follows the suit count.
    /// </summary>
    protected static readonly byte os_version = 5;
    /// <summary>
    /// Written as the header version byte, which Read stores in RecInfo.Version, so files from
    /// WriteRecording read back with Version 7.
    /// </summary>
    public const byte file_version = 7;

    /// <summary>
    /// Turns a length taken from the file into a count that ReadBytes can be asked for. A negative
    /// count throws; otherwise the result is the smallest of the count, the bytes left in the
    /// stream and int.MaxValue. Example: count 500 with 120 bytes left gives 120, and count 8 with
    /// 120 left gives 8. Read catches the exception, so a negative length makes it return null.
    /// </summary>
    private static int BoundedLength(BinaryReader reader, long count)
    {
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(count));
        }
        // Max with zero keeps the remaining figure from going negative if Position lies past
        // Length.
        long remaining = Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position);
        // The outer Min against int.MaxValue makes the cast to int lossless.
        return (int)Math.Min(Math.Min(count, remaining), int.MaxValue);
    }

    /// <summary>
    /// Parses the file at path into a RecInfo, adding one SSRInfo per suit in file order. It
    /// returns null when the magic check fails or when any exception is thrown, including a missing
    /// file or a stream that ends early, because ReadByte, ReadInt32 and ReadSingle throw
    /// EndOfStreamException past the end.
    /// </summary>
    public RecInfo Read(string path)
    {
        Debug.LogError($"Reading recording v1_7 {path}");
        try
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                {
                    var rec_info = new RecInfo();
                    rec_info.fullpath = path;

                    // ReadBytes returns a shorter array when the file holds fewer than six bytes,
                    // so a tiny file reaches SameMagic with a short array instead of throwing
                    // here.
                    var magic = binaryReader.ReadBytes(rec_magic_number.Length);
                    if (!StudioSerializer.SameMagic(magic, rec_magic_number))
                    {
                        return null;
                    }
                    // After the magic, the header fields come in a fixed 17-byte run: block
                    // version, four day bytes, file version, suit count, os version, writer
                    // version, an Int32 timestamp and an Int32 string length. Each read advances
                    // the stream, so skipping or reordering one misaligns everything after it.
                    byte block_version = binaryReader.ReadByte();
                    var day1 = binaryReader.ReadBytes(4);
                    // This is the byte the writer puts in the file_version slot.
                    rec_info.Version = binaryReader.ReadByte();
                    // A single byte, so the suit loop runs 0 to 255 times; with 0 the result holds
                    // no SSRInfo.
                    byte suit_count = binaryReader.ReadByte();
                    byte os_version = binaryReader.ReadByte();
                    byte writer_version = binaryReader.ReadByte();
                    int timestamp = binaryReader.ReadInt32();
                    int appVersionLen = binaryReader.ReadInt32();
                    // The app-version string is length-prefixed: a prefix of 6 reads six ASCII
                    // bytes. BoundedLength caps an oversized prefix at the bytes remaining, and a
                    // negative prefix ends in the catch below.
                    string appVersion = System.Text.Encoding.ASCII.GetString(binaryReader.ReadBytes(BoundedLength(binaryReader, appVersionLen)));

                    // Then goes through all suits in  the file and reads their detailed info
                    for (int i = 0; i < suit_count; i++)
                    {
                        // Each iteration consumes one whole suit block, and the counts read inside
                        // it decide how far the stream advances, so the next suit begins exactly
                        // where this one ends.
                        var info = new SSRInfo();

                        // Per-suit block byte, in the slot where the writer emits block_version
                        // before each suit.
                        byte version = binaryReader.ReadByte();

                        //  it is nessesary to keep the length in only 3 symbols
                        string suitName = System.Text.Encoding.ASCII.GetString(binaryReader.ReadBytes(3));

                        // After the 1-byte block version and the 3-byte name comes a fixed 48-byte
                        // hub run: four UInt32 ids, firmware, bootloader, a 12-byte serial and
                        // three UInt32 API versions.
                        info.suitIds = new SmartsuitHubInfo();
                        info.suitIds.unique_id = new uint[4];
                        info.suitIds.unique_id[0] = binaryReader.ReadUInt32();
                        info.suitIds.unique_id[1] = binaryReader.ReadUInt32();
                        info.suitIds.unique_id[2] = binaryReader.ReadUInt32();
                        info.suitIds.unique_id[3] = binaryReader.ReadUInt32();
                        info.suitIds.firmware = binaryReader.ReadUInt32();
                        info.suitIds.bootloader = binaryReader.ReadUInt32();
                        info.suitIds.serial_number = binaryReader.ReadBytes(12);
                        info.suitIds.usb_api_version = binaryReader.ReadUInt32();
                        info.suitIds.wifi_api_version = binaryReader.ReadUInt32();
                        info.suitIds.bt_api_version = binaryReader.ReadUInt32();

                        //Suit info (Body Model). 71 bytes in total

                        byte[] bodyNameBytes = binaryReader.ReadBytes(32);
                        // The name sits in a zero-padded 32-byte field, and TrimEnd strips the
                        // padding, so "Default" comes back as seven characters. The 32 name bytes,
                        // nine floats and three colour bytes make up the 71 bytes noted above.
                        string bodyName = System.Text.Encoding.ASCII.GetString(bodyNameBytes).TrimEnd('\0');

                        // The floats are read in the writer's order: total, shoulder and hip
                        // heights, then hip width, shoulder width, arm span, ankle, foot and heel.
                        // The initializer below assigns them by name, so its own ordering does not
                        // matter.
                        float total_height = binaryReader.ReadSingle();
                        float shoulder_height = binaryReader.ReadSingle();
                        float hip_height = binaryReader.ReadSingle();
                        float hip_width = binaryReader.ReadSingle();
                        float shoulder_width = binaryReader.ReadSingle();
                        float arm_span = binaryReader.ReadSingle();
                        float ankle_height = binaryReader.ReadSingle();
                        float foot_length = binaryReader.ReadSingle();
                        float heel_offset = binaryReader.ReadSingle();
                        byte[] colorBytes = binaryReader.ReadBytes(3);

                        // SensorInfo. 1 + 64*n bytes (n - quantity of sensors)
                        byte sensorCount = binaryReader.ReadByte();

                        // The array is sized from the count byte, so it holds 0 to 255 entries,
                        // and the loop fills every slot.
                        info.sensorInfo = new SmartsuitSensorsInfo()
                        {
                            details = new SmartsuitSensorInfo[sensorCount]
                        };

                        // Each sensor entry is 64 bytes: four single bytes plus fifteen UInt32
                        // words (seven header words, three reserved, four unique-id words and a
                        // trailing version word).
                        for (int k = 0; k < sensorCount; k++)
                        {
                            SmartsuitSensorInfo sensorInfo = default(SmartsuitSensorInfo);
                            sensorInfo.first_buffer1 = binaryReader.ReadByte();
                            sensorInfo.first_buffer2 = binaryReader.ReadByte();
                            sensorInfo.first_buffer3 = binaryReader.ReadByte();
                            sensorInfo.first_buffer4 = binaryReader.ReadByte();

                            sensorInfo.signature = binaryReader.ReadUInt32();
                            sensorInfo.version = binaryReader.ReadUInt32();
                            sensorInfo.boot_status = binaryReader.ReadUInt32();
                            sensorInfo.boot_version = binaryReader.ReadUInt32();
                            sensorInfo.is_Calibrated = binaryReader.ReadUInt32();
                            sensorInfo.epoch = binaryReader.ReadUInt32();
                            sensorInfo.calibrationID = binaryReader.ReadUInt32();

                            sensorInfo.reserved = new uint[3];
                            sensorInfo.reserved[0] = binaryReader.ReadUInt32();
                            sensorInfo.reserved[1] = binaryReader.ReadUInt32();
                            sensorInfo.reserved[2] = binaryReader.ReadUInt32();

                            sensorInfo.id_unique = new uint[4];
                            sensorInfo.id_unique[0] = binaryReader.ReadUInt32();
                            sensorInfo.id_unique[1] = binaryReader.ReadUInt32();
                            sensorInfo.id_unique[2] = binaryReader.ReadUInt32();
                            sensorInfo.id_unique[3] = binaryReader.ReadUInt32();

                            sensorInfo.version = binaryReader.ReadUInt32();

                            info.sensorInfo.details[k] = sensorInfo;
                        }

                        // Current suit data

                        int framesCount = binaryReader.ReadInt32();

                        // These assignments use values that are already read, so moving them does
                        // not change the stream position.
                        info.suitname = suitName;
                        info.bodyModel = new BodyModel()
                        {
                            name = bodyName,
                            color = colorBytes,

                            TotalHeight = total_height,
                            HipHeight = hip_height,
                            ShoulderHeight = shoulder_height,
                            HipWidth = hip_width,
                            ShoulderWidth = shoulder_width,
                            ArmSpan = arm_span,
                            AnkleHeight = ankle_height,
                            FootLength = foot_length,
                            HeelOffset = heel_offset,
                        };

                        //Timestamps
                        {
                            // Timestamps carry their own Int32 count, independent of framesCount.
                            // A negative count skips the loop, and a count larger than the data
                            // left runs into EndOfStreamException and the catch.
                            int timestampsCount = binaryReader.ReadInt32();
                            for (int k = 0; k < timestampsCount; k++)
                            {
                                info.AddT(binaryReader.ReadInt32());
                            }
                        }

                        //Timecodes
                        for (int k = 0; k < framesCount; k++)
                        {
                            // Timecodes, hip positions, raw packets and VR transforms each repeat
                            // framesCount times, stored section by section rather than interleaved
                            // per frame. A negative framesCount skips all four.
                            info.AddS(binaryReader.ReadSingle());
                        }

                        //HipPositions
                        for (int k = 0; k < framesCount; k++)
                        {
                            // C# evaluates arguments left to right, so the three reads fill x, y
                            // and z in file order, 12 bytes per frame.
                            info.AddHipPosition(new Vector3(binaryReader.ReadSingle(), binaryReader.ReadSingle(), binaryReader.ReadSingle()));
                        }

                        //Data
                        int packet_size = 4 + 60 * sensorCount;
                        // Every packet has the same size, derived from this suit's sensor count: 4
                        // + 60 × sensorCount. For example, 19 sensors give 1144 bytes per frame
                        // and 0 sensors give 4. If the file ends early, ReadBytes returns a
                        // shorter array rather than throwing.
                        for (int k = 0; k < framesCount; k++)
                        {
                            info.AddRaw(binaryReader.ReadBytes(packet_size));
                        }

                        //VR Transform
                        for (int k = 0; k < framesCount; k++)
                        {
                            // Every suit stores framesCount VR blocks of the fixed size for both
                            // flags true, and they must all be consumed to reach the calibration
                            // section. Only the first suit's blocks are passed to rec_info.
                            byte[] buff = binaryReader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytes(true, true));
                            if (i == 0)
                            {
                                rec_info.AddVRs(buff, true, true);
                            }
                        }

                        //Calibration
                        {
                            // Calibration poses are count-prefixed. Each one is a float time, an
                            // Int32 sensor count and 4 + 60 × that count bytes, so 17 sensors give
                            // 1024 bytes.
                            int tPosesCount = binaryReader.ReadInt32();
                            for (int k = 0; k < tPosesCount; k++)
                            {
                                float time = binaryReader.ReadSingle();
                                int numOfSensors = binaryReader.ReadInt32();
                                // The size is computed in long so that a large sensor count cannot
                                // overflow int before BoundedLength clamps it. A negative count
                                // gives a negative size, which BoundedLength rejects by throwing.
                                byte[] poseBytes = binaryReader.ReadBytes(BoundedLength(binaryReader, 4L + numOfSensors * 60L));
                                // This layout stores no pose kind, so every frame read here is
                                // tagged T_POSE.
                                var tPose = new Jalvorix.Smartsuit.Studio.CalibrationPoseFrame(time, poseBytes, CalibrationPose.Pose.T_POSE);
                                info.AddTp(tPose);
                            }
                        }


                        // Suits are added in file order, so index 0 is the suit whose VR blocks
                        // were kept.
                        rec_info.AddInfo(info);


                    }

                    rec_info.version = "v1.6";
                    // The position after the last suit is the number of bytes this layout
                    // occupied; anything beyond it stays unread.
                    rec_info.LengthInBinaryFile = binaryReader.BaseStream.Position;
                    return rec_info;
                }
            }
        }
        catch (Exception e)
        {
            // Any failure is logged with its stack trace and turned into null, so callers get
            // either a complete RecInfo or null.
            Debug.LogError($"Failed to read file {e.Message}\n{e.StackTrace}");
            return null;
        }
    }

    /// <summary>
    /// Creates or overwrites the file at path and writes rec in the layout Read expects. There is
    /// no catch here, so I/O errors and null members of rec reach the caller after the using blocks
    /// close the stream, and FileMode.Create can leave a partly written file behind.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        Debug.LogError("Writing version 3 recording");
        // FileShare.None keeps other handles from opening the file until the stream is disposed.
        using (var writer = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (var binaryWriter = new BinaryWriter(writer))
            {
                // 1.1 first main block

                // Initial file header
                binaryWriter.Write(rec_magic_number); // magic number TELRIDEX!SR
                // The header is completed by four zero day bytes, file_version, the suit count,
                // os_version, writer version 1, the timestamp (which Read takes back as Int32) and
                // the length-prefixed app version.
                binaryWriter.Write(block_version);
                byte[] emptyDay = new byte[4];
                binaryWriter.Write(emptyDay); //emptyDay
                binaryWriter.Write(file_version);
                // The cast keeps only the low 8 bits of the count, so 256 suits would be recorded
                // as 0 and Read would parse none of them.
                binaryWriter.Write((byte)rec.ssrInfo.Count); // suit count     
                binaryWriter.Write(os_version); // os version    
                binaryWriter.Write((byte)1); // writer version    
                binaryWriter.Write(StudioSerializer_v1_0.Timestamp);
                // Encoding.ASCII turns each character outside ASCII into '?', so the byte length
                // equals the string length and matches the prefix written next.
                var app_version = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
                binaryWriter.Write(app_version.Length);
                binaryWriter.Write(app_version);

                // 1.2 Second block. There is a list  per suit.
                foreach (var suit_info in rec.ssrInfo)
                {

                    // Block  info preambula
                    binaryWriter.Write(block_version);

                    //  it is nessesary to keep the length in only 3 symbols
                    while (suit_info.suitname.Length < 3)
                    {
                        // This padding changes suit_info.suitname on the caller's object; a name
                        // of "A" becomes "A" followed by two spaces.
                        suit_info.suitname += " ";
                    }
                    // Substring keeps the first three characters, so "Suit01" is stored as "Sui".
                    // Together with the padding, the field is always exactly the three bytes Read
                    // takes.
                    binaryWriter.Write(System.Text.Encoding.ASCII.GetBytes(suit_info.suitname.Substring(0, 3)));

                    // Any id array other than exactly four elements is replaced by 16 zero bytes,
                    // which keeps the hub run at a fixed length.
                    if (suit_info.suitIds.unique_id != null && suit_info.suitIds.unique_id.Length == 4)
                    {
                        binaryWriter.Write(suit_info.suitIds.unique_id[0]);
                        binaryWriter.Write(suit_info.suitIds.unique_id[1]);
                        binaryWriter.Write(suit_info.suitIds.unique_id[2]);
                        binaryWriter.Write(suit_info.suitIds.unique_id[3]);
                    }
                    else
                    {
                        binaryWriter.Write((uint)0);
                        binaryWriter.Write((uint)0);
                        binaryWriter.Write((uint)0);
                        binaryWriter.Write((uint)0);
                    }

                    binaryWriter.Write(suit_info.suitIds.firmware);
                    binaryWriter.Write(suit_info.suitIds.bootloader);
                    // Read consumes exactly 12 bytes at this point, so whatever this call writes
                    // must be 12 bytes long for the API versions to line up.
                    binaryWriter.Write(suit_info.suitIds.SerialNumber);
                    binaryWriter.Write(suit_info.suitIds.usb_api_version);
                    binaryWriter.Write(suit_info.suitIds.wifi_api_version);
                    binaryWriter.Write(suit_info.suitIds.bt_api_version);

                    //Suit info (Body Model). 71 bytes in total
                    byte[] bodyNameBytes = new byte[32];
                    BodyModel body;
                    // A missing body model is replaced by BodyModel.Default() renamed "Default",
                    // so every suit still gets its body section.
                    if (suit_info.bodyModel != null)
                    {
                        body = suit_info.bodyModel;
                    }
                    else
                    {
                        body = BodyModel.Default();
                        body.name = "Default";
                    }

                    var nameBytes = System.Text.Encoding.ASCII.GetBytes(body.name);

                    // The name is copied into a zeroed 32-byte buffer. Shorter names leave
                    // trailing zeros, which Read trims, and longer names are cut after byte 32.
                    Buffer.BlockCopy(nameBytes, 0, bodyNameBytes, 0, Math.Min(nameBytes.Length, bodyNameBytes.Length));
                    binaryWriter.Write(bodyNameBytes, 0, 32);
                    binaryWriter.Write(body.TotalHeight);
                    binaryWriter.Write(body.ShoulderHeight);
                    binaryWriter.Write(body.HipHeight);
                    binaryWriter.Write(body.HipWidth);
                    binaryWriter.Write(body.ShoulderWidth);
                    binaryWriter.Write(body.ArmSpan);
                    binaryWriter.Write(body.AnkleHeight);
                    binaryWriter.Write(body.FootLength);
                    binaryWriter.Write(body.HeelOffset);
                    // Read takes three colour bytes, so body.color must supply exactly three for
                    // the sensor section to stay aligned.
                    binaryWriter.Write(body.color);

                    // SensorInfo. 1 + 64*n bytes (n - quantity of sensors)
                    binaryWriter.Write((byte)suit_info.sensorCount);
                    // Exactly sensorCount entries are written even when details is null or
                    // shorter; missing entries are written as zeros. This keeps the 64-byte
                    // entries matching the count byte Read relies on.
                    for (int i = 0; i < suit_info.sensorCount; i++)
                    {
                        SmartsuitSensorInfo sensorInfo;
                        if (suit_info.sensorInfo.details != null && i <= suit_info.sensorInfo.details.Length - 1)
                        {
                            sensorInfo = suit_info.sensorInfo.details[i];
                            // Null or short arrays are swapped for zeroed ones so the fixed
                            // indexes below stay in range.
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
                        binaryWriter.Write(sensorInfo.first_buffer1);
                        binaryWriter.Write(sensorInfo.first_buffer2);
                        binaryWriter.Write(sensorInfo.first_buffer3);
                        binaryWriter.Write(sensorInfo.first_buffer4);
                        binaryWriter.Write(sensorInfo.signature);
                        binaryWriter.Write(sensorInfo.version);
                        binaryWriter.Write(sensorInfo.boot_status);
                        binaryWriter.Write(sensorInfo.boot_version);
                        binaryWriter.Write(sensorInfo.is_Calibrated);
                        binaryWriter.Write(sensorInfo.epoch);
                        binaryWriter.Write(sensorInfo.calibrationID);
                        binaryWriter.Write(sensorInfo.reserved[0]);
                        binaryWriter.Write(sensorInfo.reserved[1]);
                        binaryWriter.Write(sensorInfo.reserved[2]);
                        binaryWriter.Write(sensorInfo.id_unique[0]);
                        binaryWriter.Write(sensorInfo.id_unique[1]);
                        binaryWriter.Write(sensorInfo.id_unique[2]);
                        binaryWriter.Write(sensorInfo.id_unique[3]);
                        // The version word is written a second time as the fifteenth UInt32,
                        // filling the trailing slot that Read consumes.
                        binaryWriter.Write(sensorInfo.version);
                    }

                    // Current suit data
                    binaryWriter.Write(suit_info.FramesCount);

                    // writing the timestamps
                    binaryWriter.Write(suit_info.tData.Count);
                    // The timestamp count is the list's own Count, which may differ from
                    // FramesCount.
                    foreach (var tData in suit_info.tData)
                    {
                        binaryWriter.Write(tData);
                    }

                    // writing the timecodes
                    foreach (var t in suit_info.sData)
                    {
                        // Timecodes, hip positions and raw packets have no counts of their own,
                        // since Read takes FramesCount of each. Each list must therefore hold
                        // exactly FramesCount entries, and each packet 4 + 60 × sensorCount bytes,
                        // for the file to parse.
                        binaryWriter.Write(t);
                    }

                    // writing the hip positions
                    foreach (var hip in suit_info.hipPositions)
                    {
                        // Each position takes 12 bytes: x, then y, then z.
                        binaryWriter.Write(hip.x);
                        binaryWriter.Write(hip.y);
                        binaryWriter.Write(hip.z);
                    }

                    //writing the data

                    foreach (var data in suit_info.rawData)
                    {
                        // Packets are written without length prefixes, and Read splits the section
                        // by the fixed packet size alone.
                        binaryWriter.Write(data);
                    }

                    // writing vr data: one entry per frame in the layout the reader expects, empty
                    // past the end of the list
                    for (var j = 0; j < suit_info.FramesCount; j++)
                    {
                        // VR entries come from rec.VrData, which all suits share, indexed by
                        // frame. Frames past its Count get a default transform, so each suit emits
                        // exactly FramesCount blocks; for example, 100 frames with 80 entries give
                        // 80 real and 20 empty blocks.
                        var vr_data = j < rec.VrData.Count ? rec.VrData[j] : new SSRInfo.VRTransform();
                        // Both flags are true here and in Read, so the block size agrees on both
                        // sides.
                        binaryWriter.Write(vr_data.ToBytes(SSRInfo.VRTransform.VRTransformSizeInBytes(true, true), true, true));
                    }

                    // Write calibration poses
                    binaryWriter.Write(suit_info.tPoses.Count);
                    // Each pose is written as time, sensor count and frame bytes. Read derives the
                    // frame length from the count, so frame must hold 4 + 60 × numOfSensors bytes.
                    for (var j = 0; j < suit_info.tPoses.Count; j++)
                    {
                        binaryWriter.Write(suit_info.tPoses[j].time);
                        binaryWriter.Write(suit_info.tPoses[j].numOfSensors);
                        binaryWriter.Write(suit_info.tPoses[j].frame);
                    }
                }
            }
        }
    }
}
