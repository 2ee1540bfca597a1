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
    public class StudioSerializer_v1_3 : StudioSerializer_v1_2
    {
        // Profile data
        protected const int currentProfileFileVersion = 3;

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
                    bw.Write(profile.HasShoes ? (byte)1 : (byte)0);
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
            if (!done)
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


        protected static BodyModel ReadBodyModel_v1_3(string path)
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
                    profile.HasShoes = br.ReadByte() == 1;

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

    }
}
