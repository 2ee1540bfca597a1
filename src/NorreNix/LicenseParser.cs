/*
 * Turns a license string into a LicenseFile that holds only the teams passing every check. Parse
 * wraps the input, and ParseTeams base64-decodes the teams blob and AES-CBC-decrypts it into a
 * JSON array. For each team it then keeps the entry only when a subscription contains the studio
 * prefix, its binary feature block parses and verifies, and ValidateTeam finds it unexpired. A
 * team failing a check is just skipped, while an exception anywhere in the chain is logged and
 * makes Parse return null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace NorreNix
{
	public class LicenseParser
	{
		/// <summary>
		/// Matched as a substring anywhere in a subscription name, not only at its start.
		/// </summary>
		string studioPlanPrefix = "telridex_studio";

		/// <summary>
		/// Base64 text decoded into the AES key in DecryptTeams; the decoded length must be a valid
		/// AES key size or the key assignment throws.
		/// </summary>
		private const string PUBLIC_KEY = "<BASE64_AES_KEY>";

		/// <summary>
		/// Parsing of the license: decrypts the teams and keeps the valid Studio plan teams
		/// </summary>
		public LicenseFile Parse(string license, string userId)
		{
			try
			{
				LicenseFile licenseFile = new LicenseFile(userId, license);

				licenseFile = ParseTeams(licenseFile);

				return licenseFile;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		class Header
		{
			public string alg;
			public string kid;
		}

		/// <summary>
		/// Decryption and processing of the Teams object. 
		/// Skipping the teams that are not a Studio plan subscription
		/// (is checked by the prefix "telridex_studio").
		/// </summary>
		/// <param name="license"></param>
		private LicenseFile ParseTeams(LicenseFile license)
		{
			// Replaced on every call, so parsing the same LicenseFile again does not accumulate
			// teams.
			license.licenses = new List<TeamLicense>();

			JArray json = JArray.Parse(DecryptTeams(license));

			Debug.Log("team count: " + json.Count);
			foreach (JToken teamObject in json)
			{
				// Each array element is cast to JObject; an element that is not an object throws,
				// which aborts the whole parse back in Parse.
				TeamLicense team = ((JObject)teamObject).ToObject<TeamLicense>(); // from JSON to JObject
				
				bool isStudioPlan = false;
				foreach(string sub in team.subscriptions)
				{
					if(sub.Contains(studioPlanPrefix))
					{
						isStudioPlan = true;
						break;
					}
				}

				// skip only this team
				if (!isStudioPlan)
				{
					continue;
				}

				// The && short-circuits, so a team whose feature block fails is never checked for
				// expiry and never writes expiry data into the license.
				if (ParseFeatures(team) && ValidateTeam(license, team))
				{
					license.licenses.Add(team);
				}
			}
			Debug.Log("license.licenses count: " + license.licenses.Count);
			return license;
		}

		private string DecryptTeams(LicenseFile license)
		{
			using (var encrypted = new MemoryStream(Convert.FromBase64String(license.teams)))
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.Key = Convert.FromBase64String(PUBLIC_KEY);
				// The IV is built from the license subject: each regex keeps a subset of its
				// characters, the first character of each result is dropped and the two are joined
				// as ASCII bytes, which must total 16 for AES.
				aes.IV = Encoding.ASCII.GetBytes(Regex.Replace(license.sub, "..(.)?", "$1").Substring(1) + Regex.Replace(license.sub, "..(.)...?", "$1").Substring(1));

                using (CryptoStream crypto = new CryptoStream(encrypted, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(crypto))
                {
                    // Reading to the end drives decryption and PKCS7 unpadding, so a wrong key or
                    // IV usually fails here with a CryptographicException.
                    return sr.ReadToEnd();
                }
			}
		}

		/// <summary>
		/// Parses the features for one team
		/// </summary>
		private bool ParseFeatures(TeamLicense team)
		{
            // Maps the wire IDs used in the feature block to FeatureType; IDs absent from this
            // table are still read and then skipped, so the stream stays aligned.
            Dictionary<ushort, FeatureType> ALL_FEATURES = new Dictionary<ushort, FeatureType>
            {
            	{ 0x9F, FeatureType.FBX_EXPORT },
                { 0x463, FeatureType.BVH_EXPORT },
                { 0x5A0, FeatureType.CSV_EXPORT },
                { 0x8, FeatureType.BODY_PROFILES },
                { 0x2710, FeatureType.IP_FORWARDING_INTERNAL },
                { 0x1388, FeatureType.RECORD_VIDEO_REF },
                { 0x302C, FeatureType.COMMAND_API },
                { 0x244E, FeatureType.VIVE_TRACKERS },
                { 0xD7D, FeatureType.C3D_EXPORT },
                { 0xEC8, FeatureType.FACE_TRACKING_INPUTS },
                { 0x53B, FeatureType.EXPORT_FPS },
                { 0xB1B, FeatureType.EXPORT_CSV_ANGULAR_VELOCITY },
                { 0x1858, FeatureType.EXPORT_CSV_VELOCITY },
                { 0x743, FeatureType.EXPORT_CSV_ANGULAR_ACCELERATION },
                { 0x1D59, FeatureType.EXPORT_CSV_ACCELERATION },

                { 0x1258, FeatureType.UNITY_FORWARD },
                { 0x6A2, FeatureType.UNREAL_FORWARD },
                { 0x4ED, FeatureType.MOTIONBUILDER_FORWARD },
                { 0x704, FeatureType.ICLONE_FORWARD },
                { 0xD43, FeatureType.ISADORA_FORWARD },
                { 0x26D0, FeatureType.SIEMENSJACK_FORWARD },
                { 0x6B5, FeatureType.CUSTOM_FORWARD },
                { 0x2047, FeatureType.MAYA_FORWARD },
                { 0x1BE5, FeatureType.BLENDER_FORWARD },
                { 0x1134, FeatureType.ALLOWED_FORWARD_APPLICATIONS_NUMBER },
                { 0x6F6, FeatureType.ML_GET_ACCOUNT_BALANCE },
                { 0x1379, FeatureType.ML_LIST_ENTITLEMENTS },
                { 0x194B, FeatureType.ML_LIST_ORDERS },
                { 0xF7D, FeatureType.ML_LIST_TOP_UPS },
                { 0x584, FeatureType.ML_TOP_UP },
                { 0xD9D, FeatureType.ML_CHECKOUT },
                { 0x1E69, FeatureType.ML_DOWNLOAD_FBX },
                { 0xF60, FeatureType.ML_MANAGE_TEAM },
                { 0x674, FeatureType.ML_BILLING },
            };
            try
			{
				// Layout of the decoded block: a version byte, 36 bytes of signature text, a
				// feature count byte, then per feature a ushort ID, a flag byte and a ushort or
				// bool payload, then a 24-byte checksum and an Int32 ttl.
				byte[] raw = Convert.FromBase64String(team.features as string);
				MemoryStream MS = new MemoryStream(raw);
				BinaryReader BR = new BinaryReader(MS);

                // ByteVersion
                byte byteVersion = BR.ReadByte();
                if (byteVersion < 0x01 || byteVersion > 0x01)
                {
                    Debug.LogWarning("Unsupported format version");
                    return false;
                }
                // Signature
                string signature = Encoding.UTF8.GetString(BR.ReadBytes(36));
                if (signature != "9248504b-69fd-44f2-beb4-160c116e1799")
                {
                    Debug.LogWarning("INVALID SIGNATURE: " + signature);
                    return false;
                }

                // Features
                team.featureMap = new Dictionary<FeatureType, Feature>();
                // A single byte, so a team carries at most 255 features.
                byte featureCounts = BR.ReadByte();
                for (int i = 0; i < featureCounts; i++)
                {
                    ushort featureId = BR.ReadUInt16();

                    // The flag picks the payload size, two bytes for a number or one for a bool,
                    // and the payload is consumed even for unknown IDs.
                    if (BR.ReadBoolean()) // intValue 
                    {
                        ushort intValue = BR.ReadUInt16();
                        
                        if (ALL_FEATURES.ContainsKey(featureId))
                        {
                            FeatureType feature = ALL_FEATURES[featureId];
                            // A repeated ID overwrites the earlier entry for that feature.
                            team.featureMap[feature] = new Feature(feature, intValue);
                        }
                        else
                        {
                            Debug.LogWarning("Unknown featureId. Skipping it");
                        }
                    }
                    else // boolValue
                    {
                        bool boolValue = BR.ReadBoolean();
                        
                        if (ALL_FEATURES.ContainsKey(featureId))
                        {
                            FeatureType feature = ALL_FEATURES[featureId];
                            team.featureMap[feature] = new Feature(feature, boolValue);
                        }
                        else
                        {
                            Debug.LogWarning("Unknown featureId. Skipping it");
                        }
                    }


                }
                

                // checksum
                long pos = BR.BaseStream.Position;
                // An MD5 hash is 16 bytes, and its base64 form is exactly 24 characters, which is
                // why this field is 24 bytes long.
                string checkSum = Encoding.UTF8.GetString(BR.ReadBytes(24));
                // Clearing bytes for md5 calculate 
                MS.Position = pos;
                // MemoryStream writes straight into the raw array it wraps, so zeroing these 24
                // bytes blanks the checksum field inside raw before the hash is taken over the
                // whole block.
                BinaryWriter BW = new BinaryWriter(MS);
                for (int i = 0; i < 24; i++)
                {
                    BW.Write((Byte)0);
                }
                byte[] hash = MD5.Create().ComputeHash(raw);
                string hMd5 = Convert.ToBase64String(hash);

                if (hMd5 != checkSum)
                {
                    Debug.LogError("Checksum Verification failed!");
                    return false;
                }
                // Writing the zeros left the position just past the checksum, so this reads the
                // ttl that follows it and compares it with the ttl from the JSON.
                int ttl = BR.ReadInt32();
                if (team.ttl != ttl)
                {
                    Debug.LogError("TTL mismatch!");
                    return false;
                }
            }
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
            return true;
		}

		public bool ValidateTeam(LicenseFile license, TeamLicense team)
		{
			// Zero or negative times are rejected before any arithmetic is done with them.
			if (team.iat <= 0 || team.ttl <= 0)
			{
				Debug.LogWarning("Invalid iat or ttl license values");
				return false;
			}

			// Example: iat 1,700,000 and ttl 86,400 give an expTime of 1,786,400 Unix seconds.
			int expTime = team.iat + team.ttl;
			int timeNow = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
			int timeDiff = expTime - timeNow;

			Debug.Log("TTL: " + team.ttl + ", IAT: " + team.iat + ", EXP: " + expTime);
			Debug.Log("License Diff: " + timeDiff);

			if (timeDiff < 0)
			{
				Debug.LogWarning("Expired license");
				// Rounds the ttl up to whole hours, so 5,400 seconds is stored as 2.
				license.expiredLicenseTtl = Mathf.CeilToInt(team.ttl / 3600f);
				return false;
			}
			else if (timeDiff < 600*1000)
			{
				// 3,600 seconds is one hour; below that a warning is logged as well.
				if (timeDiff < 60*60) // 1 hour left
				{
					Debug.LogWarning($"License is about to expire - {timeDiff} seconds left.");
				}
				// Only teams with under 600,000 seconds (about 6.9 days) left get an entry, keyed
				// by team and holding the Unix expiry time; a later team with the same key
				// overwrites it.
				license.teamExpiryTime[team.team] = expTime;
			}
			return true;
		}

	} // LicenseParser
} // namespace
