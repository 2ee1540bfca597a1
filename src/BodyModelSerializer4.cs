/*
 * Saves and loads a body-measurement profile as a binary file with a fixed field order: magic
 * bytes, version, a length-prefixed ASCII uuid, a 32-byte UTF-8 name, color, then the
 * measurements. WriteBodyModel moves any existing file to a ".backup" copy and writes the new one.
 * It then reads the file back with ReadBodyModel and compares name and ArmSpan, retrying up to ten
 * times. On a match the backup is deleted; if every attempt fails, the backup is moved back over
 * the path. ReadBodyModel returns BodyModel.Default() for a missing file, a wrong magic or a read
 * exception.
 */
using System;
using System.IO;
using System.Text; 
using Jalvorix.Smartsuit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jalvorix.Smartsuit.Studio;

public class BodyModelSerializer4
{
	public const int currentProfileFileVersion = 4;
    protected readonly static byte[] profiles_magic_number = { (byte)'R', (byte)'K', (byte)'K', (byte)'!', (byte)'S', (byte)'S' };

	public static void WriteBodyModel(string path, BodyModel profile)
	{
		bool success = false;
		int tries = 10;
		while(!success && tries>0){
			tries--;
			// tries is 9 only on the first pass, so later retries never replace the backup with a
			// bad file.
			if(tries == 9 && File.Exists(path)){
				if(File.Exists(path+".backup")){
					File.Delete(path+".backup");
				}
				File.Move(path, path+".backup");
			}
			// FileMode.Create truncates any partial file left by an earlier attempt.
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (BinaryWriter writer = new BinaryWriter(fs))
			{
				writer.Write(profiles_magic_number);
				writer.Write(currentProfileFileVersion);
				byte[] uuid_bytes =  Encoding.ASCII.GetBytes(profile.uuid);
				writer.Write(uuid_bytes.Length);
				writer.Write(uuid_bytes);
				// The name takes a fixed 32 bytes: "Ann" gives 3 bytes and 29 zero bytes, and
				// longer names are cut at 32 bytes.
				byte[] name_bytes = new byte[32];
				byte[] nameUTF8 = Encoding.UTF8.GetBytes(profile.name);
				Buffer.BlockCopy(nameUTF8, 0, name_bytes, 0, Math.Min(nameUTF8.Length, 32));

				writer.Write(name_bytes, 0, 32);
				// The reader takes exactly 3 bytes for color, so this write must produce 3 bytes.
				writer.Write(profile.color);
				writer.Write(profile.TotalHeight);
				writer.Write(profile.ShoulderHeight);
				writer.Write(profile.HipHeight);
				writer.Write(profile.HipWidth);
				writer.Write(profile.ShoulderWidth);
				writer.Write(profile.ArmSpan);
				writer.Write(profile.FootLength);
				writer.Write(profile.AnkleHeight);
				writer.Write(profile.HeelOffset);
				// Only a stored 1 reads back as true.
				writer.Write((byte)(profile.HasShoes ? 1 : 0));
				writer.Write(profile.KneeHeight);
				writer.Write(profile.ManusLength);
				writer.Write(profile.HipHeight2);
				writer.Write(profile.HipWidth2);
			}
			// The read-back runs after the writer is disposed, so it sees the flushed file.
			BodyModel read = ReadBodyModel(path);

			success = (read.name == profile.name && read.ArmSpan == profile.ArmSpan);
			Debug.Log("File written successfully " + success + " on trial " + (10-tries));
			if (success && File.Exists(path + ".backup"))
			{
				Debug.Log("Cleaning backup " + path + ".backup");
				File.Delete(path + ".backup");
			}
		}
		if(!success){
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
	public static BodyModel ReadBodyModel(string path)
	{
		if (!File.Exists(path))
		{
			return BodyModel.Default();
		}
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
		using (BinaryReader reader = new BinaryReader(fs))
		{
			try
			{
				if (!NorreNix.StudioSerializer.SameMagic(reader.ReadBytes(profiles_magic_number.Length), profiles_magic_number))
				{
					Debug.LogError("Invalid file format");
					return BodyModel.Default();
				}

				Int32 version = reader.ReadInt32();

				BodyModel profile = new BodyModel();
				Int32 uuidLength = reader.ReadInt32();
				profile.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLength));
				byte[] name_bytes = reader.ReadBytes(32);
				// Trimming removes the zero padding added on write.
				profile.name = Encoding.UTF8.GetString(name_bytes).TrimEnd('\0');
				profile.color = reader.ReadBytes(3);
				profile.TotalHeight = reader.ReadSingle();
				profile.ShoulderHeight = reader.ReadSingle();
				profile.HipHeight = reader.ReadSingle();
				profile.HipWidth = reader.ReadSingle();
				profile.ShoulderWidth = reader.ReadSingle();
				profile.ArmSpan = reader.ReadSingle();
				profile.FootLength = reader.ReadSingle();
				profile.AnkleHeight = reader.ReadSingle();
				profile.HeelOffset = reader.ReadSingle();
				profile.HasShoes = reader.ReadByte() == 1;
				profile.KneeHeight = reader.ReadSingle();
				profile.ManusLength = reader.ReadSingle();
				profile.HipHeight2 = reader.ReadSingle();
				profile.HipWidth2 = reader.ReadSingle();
				// absolutePath is not stored in the file; it comes from the path read.
				profile.absolutePath = path;

				return profile;
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to read body models. Invalid format.\n" + e.Message + "\n" + e.StackTrace);
			}
			return BodyModel.Default();
		}
	}
}
