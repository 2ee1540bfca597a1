#define DEBUG_ENABLED
#define STAGING
#define UNITY_ANIMATION_AVAILABLE
#define SMARTGLOVES_AVAILABLE
#define FINGER_ANGLES

#if ((UNITY_STANDALONE_WIN || UNITY_EDITOR_WIN) && (CPP_ENABLED))
#define SMARTSUIT_CPP_AVAILABLE
#endif

using System;
using System.IO;
using System.Text;
using UnityEngine;
using Jalvorix.Smartsuit;

namespace NorreNix
{
    /// <summary>
    /// Contains all the functions and structures corresponding to the recorded file.
    /// </summary>
    public class StudioSerializer_v1_2 : StudioSerializer_v1_1
    {
        // Profile data
        protected const int currentProfileFileVersion = 2;

        // Recording data
        protected const byte file_version = 3;
        public new const int recordingVersion = file_version;

        public static void WriteBodyModel(string path, BodyModel profile)
        {
            bool done = false;
            int trial = 10;

            while (!done && trial > 0)
            {
                trial--;
                if (File.Exists(path))
                {
                    if (File.Exists(path + ".backup"))
                    {
                        File.Delete(path + ".backup");
                    }
                    File.Move(path, path + ".backup");
                }
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(profiles_magic_number);
                    bw.Write(currentProfileFileVersion); //4B
                    byte[] uuidarray = Encoding.ASCII.GetBytes(profile.uuid);
                    bw.Write(uuidarray.Length);
                    bw.Write(uuidarray);

                    byte[] namearray = new byte[32];
                    byte[] namearrayFromProfile = Encoding.ASCII.GetBytes(profile.name);
                    Buffer.BlockCopy(namearrayFromProfile, 0, namearray, 0, namearrayFromProfile.Length);

                    //name
                    bw.Write(namearray, 0, 32);

                    //color

                    bw.Write(profile.color);
                    bw.Write(profile.TotalHeight);
                    bw.Write(profile.ShoulderHeight);
                    bw.Write(profile.HipHeight);
                    bw.Write(profile.HipWidth);
                    bw.Write(profile.ShoulderWidth);
                    bw.Write(profile.ArmSpan);
                    bw.Write(profile.FootLength);
                    bw.Write(profile.AnkleHeight);
                    bw.Write(profile.HeelOffset);
                }
                BodyModel read_profile = ReadBodyModel(path);
                done = (
                    read_profile.name == profile.name &&
                    read_profile.ArmSpan == profile.ArmSpan);
                Debug.Log("File written successfully " + done + " on trial " + (10 - trial));
                if (done && File.Exists(path + ".backup"))
                {
                    Debug.Log("Cleaning backup " + path + ".backup");
                    File.Delete(path + ".backup");
                }
            }
            if (!done) {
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

        protected static BodyModel ReadBodyModel_v1_2(string path)
        {
            if (!File.Exists(path))
            {
                return BodyModel.Default();
            }

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                try
                {
                    if (
                        !global::Studio.Scripts.NorreNix.API.HeaderSerializer.SameMagic(
                            br.ReadBytes(StudioSerializer_v1_0.profiles_magic_number.Length),
                            StudioSerializer_v1_0.profiles_magic_number))
                    {
                        Debug.LogError("Invalid file format");
                        return BodyModel.Default();
                    }
                    int fileVersion = br.ReadInt32();

                    BodyModel profile = new BodyModel();

                    int uuid_size = br.ReadInt32();
                    profile.uuid = Encoding.ASCII.GetString(br.ReadBytes(uuid_size));
                    profile.name =
                        Encoding.ASCII.GetString(br.ReadBytes(32)).TrimEnd('\0');

                    profile.color = br.ReadBytes(3);

                    profile.TotalHeight = br.ReadSingle();
                    profile.ShoulderHeight = br.ReadSingle();
                    profile.HipHeight = br.ReadSingle();
                    profile.HipWidth = br.ReadSingle();
                    profile.ShoulderWidth = br.ReadSingle();
                    profile.ArmSpan = br.ReadSingle();
                    profile.FootLength = br.ReadSingle();
                    profile.AnkleHeight = br.ReadSingle();
                    profile.HeelOffset = br.ReadSingle();
                    profile.absolutePath = path;
                    return profile;
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to read body models. Invalid format.\n" + ex.Message + "\n" + ex.StackTrace);
                    return BodyModel.Default();
                }
            }
        }

        public static void WriteRecording(RecInfo rec, string path)
        {
            global::RecordingSerializer14.WriteRecording(rec, path);
        }

        public static RecInfo ReadRecording_v1_2(string path)
        {
            Debug.LogError("Reading recording v1_2 " + path);
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    RecInfo rec = new RecInfo();
                    rec.fullpath = path;
                    if (!global::Studio.Scripts.NorreNix.API.HeaderSerializer.SameMagic(br.ReadBytes(StudioSerializer_v1_0.rec_magic_number.Length), StudioSerializer_v1_0.rec_magic_number))
                    {
                        return null;
                    }

                    var str_version = br.ReadByte();
                    br.ReadBytes(4);
                    rec.Version = br.ReadByte();
                    byte numberOfRecordings = br.ReadByte();
                    br.ReadByte();
                    br.ReadByte();
                    int reservedFutureInt = br.ReadInt32();
                    int namesize = br.ReadInt32();
                    String recordingName = Encoding.ASCII.GetString(br.ReadBytes(namesize));

                    for (int recordingId = 0; recordingId < numberOfRecordings; recordingId++)
                    {
                        SSRInfo info = new SSRInfo();
                        byte id_form_the_file = br.ReadByte();
                        String suit_name = Encoding.ASCII.GetString(br.ReadBytes(3));
                        info.suitIds = new global::Jalvorix.Smartsuit.SmartsuitHubInfo();
                        info.suitIds.unique_id = new UInt32[4];
                        info.suitIds.unique_id[0] = br.ReadUInt32();
                        info.suitIds.unique_id[1] = br.ReadUInt32();
                        info.suitIds.unique_id[2] = br.ReadUInt32();
                        info.suitIds.unique_id[3] = br.ReadUInt32();
                        info.suitIds.firmware = br.ReadUInt32();
                        info.suitIds.bootloader = br.ReadUInt32();
                        info.suitIds.serial_number = br.ReadBytes(12);
                        info.suitIds.usb_api_version = br.ReadUInt32();
                        info.suitIds.wifi_api_version = br.ReadUInt32();
                        info.suitIds.bt_api_version = br.ReadUInt32();

                        String suit_profile_name = Encoding.ASCII.GetString(br.ReadBytes(32)).TrimEnd('\0');
                        float totalHeight = br.ReadSingle();
                        float shoulderHeight = br.ReadSingle();
                        float legLenght = br.ReadSingle();
                        float waistWidth = br.ReadSingle();
                        float shoulderWidth = br.ReadSingle();
                        float armSpan = br.ReadSingle();
                        float footHeight = br.ReadSingle();
                        float ankleHeight = br.ReadSingle();
                        float heelOffset = br.ReadSingle();
                        byte[] bodyColor = br.ReadBytes(3);
                        byte sensorsCount = br.ReadByte();
                        info.sensorInfo = new SmartsuitSensorsInfo() {
                            details = new global::Jalvorix.Smartsuit.SmartsuitSensorInfo[sensorsCount]
                        };
                        for (int i = 0; i < sensorsCount; i++)
                        {
                            Jalvorix.Smartsuit.SmartsuitSensorInfo sensorInfo = new global::Jalvorix.Smartsuit.SmartsuitSensorInfo();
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
                            sensorInfo.reserved = new UInt32[3];
                            sensorInfo.reserved[0] = br.ReadUInt32();
                            sensorInfo.reserved[1] = br.ReadUInt32();
                            sensorInfo.reserved[2] = br.ReadUInt32();
                            sensorInfo.id_unique = new UInt32[4];
                            sensorInfo.id_unique[0] = br.ReadUInt32();
                            sensorInfo.id_unique[1] = br.ReadUInt32();
                            sensorInfo.id_unique[2] = br.ReadUInt32();
                            sensorInfo.id_unique[3] = br.ReadUInt32();
                            sensorInfo.version = br.ReadUInt32();
                            info.sensorInfo.details[i] = sensorInfo;
                        }

                        int number_of_frames = br.ReadInt32();
                        info.suitname = suit_name;
                        info.bodyModel = new global::Jalvorix.Smartsuit.BodyModel()
                        {
                            name = suit_profile_name,
                            color = bodyColor,
                            TotalHeight = totalHeight,
                            HipHeight = legLenght,
                            ShoulderHeight = shoulderHeight,
                            HipWidth = waistWidth,
                            ShoulderWidth = shoulderWidth,
                            ArmSpan = armSpan,
                            AnkleHeight = ankleHeight,
                            FootLength = footHeight,
                            HeelOffset = heelOffset
                        };
                        {

                            int Ts = br.ReadInt32();
                            for (int j = 0; j < Ts; j++)
                            {
                                info.AddT(br.ReadInt32());
                            }
                        }
                        for (int j = 0; j < number_of_frames; j++)
                            info.AddS(br.ReadSingle());

                        for (int j = 0; j < number_of_frames; j++)
                            info.AddHipPosition(new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()));

                        int SIZE = 4 + 60 * sensorsCount;
                        for (int j = 0; j < number_of_frames; j++)
                            info.AddRaw(br.ReadBytes(SIZE));
                        rec.AddInfo(info);
                    }

                    rec.version = "v1.2";
                    rec.LengthInBinaryFile = br.BaseStream.Position;
                    return rec;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
                return null;
            }
        }

        protected class Doctor_v1_2 : StudioSerializer_v1_1.Doctor_v1_1
        {
            public static readonly uint SUIT_HEADER_SIZE = 124;
            public static readonly uint SUIT_SENSOR_INFO_SIZE = 64;
        }

        public static StudioSerializer_v1_1.DoctorAnalysis SanityCheck_v1_2(string path)
        {
            if (global::Studio.Scripts.NorreNix.API.HeaderSerializer.ReadRecordingFileVersion(path) == file_version)
            {
                byte[] bytes = File.ReadAllBytes(path);

                byte numOfSuits = StudioSerializer_v1_1.RecordingsNumber(ref bytes);

                int posInFile =
                    (int)Doctor_v1_2.FILE_HEADER_SIZE
                    + BitConverter.ToInt32(bytes, (int)Doctor_v1_2.FILE_HEADER_SIZE)
                    + sizeof(int) ;

                for (int suitIndex = 0; suitIndex < numOfSuits; suitIndex++)
                {
                    byte sensorCount = bytes[posInFile + (Doctor_v1_2.SUIT_HEADER_SIZE - 1)];

                    posInFile += (int)Doctor_v1_2.SUIT_HEADER_SIZE + sensorCount * (int)Doctor_v1_2.SUIT_SENSOR_INFO_SIZE;

                    int frames = BitConverter.ToInt32(bytes, posInFile);
                    posInFile += 4;
                    int ts = BitConverter.ToInt32(bytes, posInFile);
                    posInFile += 4;

                    posInFile += (int)(Doctor_v1_2.T_BLOCK_SIZE * ts);
                    posInFile += (int)(Doctor_v1_2.S_BLOCK_SIZE * frames);
                    posInFile += (int)(Doctor_v1_2.HIP_BLOCK_SIZE * frames);
                    posInFile +=
                        (int)
                        (frames * (Doctor_v1_2.RAW_BLOCK_HEAD + Doctor_v1_2.RAW_BLOCK_SIZE * sensorCount));
                }

                bool healthy = (posInFile == bytes.Length);
                return new StudioSerializer_v1_1.DoctorAnalysis()
                {
                    status = (healthy ? 0 : 1),
                    description =
                        "v3 - suits: " +
                        numOfSuits + " - frames: " +
                        " head: " + posInFile + " total : " + bytes.Length +
                        " - status: " +
                        (healthy ? "It looks fine to me" : "it doesnt look good")
                };
            }
            return
                new StudioSerializer_v1_1.DoctorAnalysis()
                {
                    status = 2,
                    description = "I can only understand version " + file_version + " recordings."
                };
        }

    }
}
