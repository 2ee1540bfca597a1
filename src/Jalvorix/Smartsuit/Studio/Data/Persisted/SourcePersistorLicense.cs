/*
 * Caches a license string per user and a separate time log as AES-CBC encrypted files in a "cache"
 * folder under persistent data. Save and SaveTimeLog delete any existing file, encrypt the ASCII
 * bytes of the text and write the result. Load and LoadTimeLog reverse this and return null when
 * the file is missing or reading fails. GetAes builds the cipher and chooses the key by which file
 * is handled, so a file must be read back with the same flag it was written with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorLicense.Asset", menuName = "Studio/Persistors/License")]
	public class SourcePersistorLicense : ScriptableObject
	{
		/// <summary>
		/// On any I/O or crypto exception this logs it and returns false, and the earlier file may
		/// already be deleted by then.
		/// </summary>
		public bool Save(string license, string userId)
		{
			try
			{
				string path = CrossPlatform.PathPersistentData("cache");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}

				// The file name embeds userId, so each user has a separate cached license and a
				// different userId finds nothing.
				string fullFileName = CrossPlatform.PathPersistentData("cache", GetFileName(userId));
				if (File.Exists(fullFileName))
				{
					File.Delete(fullFileName);
				}

				// Create a file to write to.
				using (FileStream fs = File.Create(fullFileName))
				{
					Aes aes = GetAes();
					// Encoding.ASCII turns every non-ASCII character into '?', so only ASCII text
					// survives the round trip unchanged.
					using (MemoryStream sourceStream = new MemoryStream(Encoding.ASCII.GetBytes(license)))
					using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						sourceStream.CopyTo(cryptoStream);
						// FlushFinalBlock writes the last PKCS7-padded block. Without it the
						// ciphertext would be cut short and decryption in Load would fail.
						cryptoStream.FlushFinalBlock();
					}
				}

				Debug.Log("Saved license to disk");

				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

        public bool SaveTimeLog(string log)
        {
            try
            {
                string path = CrossPlatform.PathPersistentData("cache");
                if (!Directory.Exists(path))
                {
					Directory.CreateDirectory(path);
                }

                string fileName = CrossPlatform.PathPersistentData("cache", GetTimeLogName());
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                // Create a file to write to.
                using (FileStream fs = File.Create(fileName))
                {
                    // The time log uses the other key from GetAes(true), so LoadTimeLog must pass
                    // the same flag.
                    Aes aes = GetAes(true);
                    using (MemoryStream sourceStream = new MemoryStream(Encoding.ASCII.GetBytes(log)))
                    using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        sourceStream.CopyTo(cryptoStream);
                        cryptoStream.FlushFinalBlock();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

		public string Load(string userId)
		{
			try
			{
				string fileName = CrossPlatform.PathPersistentData("cache", GetFileName(userId));
				if (!File.Exists(fileName))
				{
					// A missing file means nothing is cached for this user, which is signalled by
					// null rather than an empty string.
					return null;
				}

				using (FileStream fs = File.OpenRead(fileName))
				{
					Aes aes = GetAes();
					using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read))
					using (StreamReader reader = new StreamReader(cryptoStream))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		public string LoadTimeLog()
		{
			try
			{
				string fileName = CrossPlatform.PathPersistentData("cache", GetTimeLogName());
				if (!File.Exists(fileName))
				{
					return null;
				}

				using (FileStream fs = File.OpenRead(fileName))
				{
					Aes aes = GetAes(true);
					using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read))
					using (StreamReader reader = new StreamReader(cryptoStream))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		string GetFileName(string userId)
		{
			return "ff9a8" + userId + "y78d3";
		}

		string GetTimeLogName()
		{
			return "as9d899383";
		}

		/// <summary>
		/// Both modes share the IV from IvStr, which must give exactly 16 ASCII bytes, the AES
		/// block size, or setting IV throws.
		/// </summary>
		Aes GetAes(bool forTimeLog = false)
		{
			var aes = Aes.Create();

			if (forTimeLog)
			{
                aes.Key = Convert.FromBase64String("TIME_LOG_AES_KEY_BASE64_PLACEHOLDER");
			}
			else
			{
				aes.Key = Convert.FromBase64String("LICENSE_AES_KEY_BASE64_PLACEHOLDER");
			}
			
			aes.IV = Encoding.ASCII.GetBytes(IvStr());
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			return aes;
		}

		string IvStr()
		{
			return "89c6bf1e0b76409a";
		}
	}
}
