/*
 * Stores body model profiles as .ssprof files in a "profiles" folder under persistent data, and
 * writes and reads them through NorreNix.StudioSerializer. Save builds a unique file name from the
 * profile name and sets absolutePath to it, so renaming a profile moves its file. LoadProfiles
 * reads every profile file and calls AutoSize on each one. Any profile without a uuid gets a new
 * one and is saved again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorBodyModelBinary.Asset", menuName = "Studio/Persistors/Body model binary", order = 2)]
	public class SourcePersistorBodyModelBinary : SourcePersistorBodyModel
	{
		/// <summary>
		/// Returns false and changes nothing when no file exists at absolutePath.
		/// </summary>
		public override bool Delete(BodyModel p)
		{
			Debug.Log("Deleting : " + p.absolutePath + " -- " + File.Exists(p.absolutePath));
			if (File.Exists(p.absolutePath))
			{
				CrossPlatform.DeleteFile(p.absolutePath);
				return true;
			}

			return false;
		}

		public override bool Save(BodyModel profile)
		{
			if (!Directory.Exists(CrossPlatform.PathPersistentData("profiles")))
			{
				Directory.CreateDirectory(CrossPlatform.PathPersistentData("profiles"));
			}

			if (!string.IsNullOrEmpty(profile.absolutePath))
			{
				// When the stored file's name no longer matches profile.name, the profile has been
				// renamed, and the old file is removed so no stale copy stays behind under the old
				// name.
				if (File.Exists(profile.absolutePath) && CrossPlatform.Filename(profile.absolutePath) != profile.name)
				{
					File.Delete(profile.absolutePath);
				}
			}

			// absolutePath is reassigned before the write, so after Save the profile points at the
			// file it actually went to.
			string fileName = CrossPlatform.MakeUniqueFileName(profile.name, ".ssprof", CrossPlatform.PathPersistentData("profiles"));
			string path = CrossPlatform.PathPersistentData("profiles", fileName);
			profile.absolutePath = path;

			NorreNix.StudioSerializer.WriteBodyModel(profile.absolutePath, profile);
			return true;
		}

		public override List<BodyModel> LoadProfiles()
		{
			try
			{
				if (!Directory.Exists(CrossPlatform.PathPersistentData("profiles")))
				{
					Directory.CreateDirectory(CrossPlatform.PathPersistentData("profiles"));
				}
				string path = CrossPlatform.PathPersistentData("profiles");
				List<BodyModel> profiles = new List<BodyModel>();
				profiles.AddRange(NorreNix.StudioSerializer.ReadBodyModels(path, ".ssprof"));
				foreach (var profile in profiles)
				{
					profile.AutoSize();
					if (string.IsNullOrEmpty(profile.uuid))
					{
						Debug.LogWarning("Upgrading profile : " + profile.name + " to version 1.2 with uuid");
						profile.GenerateNewUUID();
						// Writes the upgraded profile back so the new uuid persists, which can
						// also change its absolutePath.
						Save(profile);
					}
				}
				return profiles;
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to deserialize\n" + e.Message + "\n" + e.StackTrace);
				return new List<BodyModel>();
			}
		}
	}
}
