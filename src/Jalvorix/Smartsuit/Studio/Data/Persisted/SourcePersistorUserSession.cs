/*
 * Keeps the signed-in user session and a device id in two AES-encrypted files in a "cache" folder
 * under persistent data. Save turns the session and team list into JSON, and Load reads it back
 * into a UserSession and a team list. SaveDeviceId and LoadDeviceId do the same for a plain
 * string. Both pairs share GetAes, so anything written here can only be read with the same key,
 * IV, mode and padding. Failures are logged and reported as false or null instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

using System.IO;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorUserSession.Asset", menuName = "Studio/Persistors/User Session")]
    public class SourcePersistorUserSession : ScriptableObject
    {
        /// <summary>
        /// Always removes the old file first, so passing a null session or one without a userId
        /// clears the stored login and still returns true.
        /// </summary>
        public bool Save(UserSession session, List<RmpTeam> teams)
        {
            try
            {
                var cacheDir = Jalvorix.CrossPlatform.PathPersistentData("cache");
                if (!Directory.Exists(cacheDir))
                {
                    Directory.CreateDirectory(cacheDir);
                }
                var location = Jalvorix.CrossPlatform.PathPersistentData("cache", GetFileName());
                if (File.Exists(location))
                {
                    File.Delete(location);
                }
                if (session == null || session.userId == null) return true;
                Debug.LogWarning($"Will save consent: {((int)session.analyticsConsent)}");
                
                var jobj = new JObject
                {
                    ["userId"] = session.userId,
                    ["email"] = session.email,
                    ["refreshToken"] = session.refreshToken,
                    ["refreshExpirationTime"] = session.refreshExpirationTime,
                    ["analyticsConsent"] = (int) session.analyticsConsent
                };
                // storedTeamId and teams are only written when present; Load then reads them back
                // as null.
                if (!string.IsNullOrEmpty(session.storedTeamId))
                {
                    jobj["storedTeamId"] = session.storedTeamId;
                }

                if (teams != null && teams.Count > 0)
                {
                    var jArray = new JArray();
                    foreach (var rt in teams)
                    {
                        jArray.Add(JToken.FromObject(rt));
                    }
                    jobj["teams"] = jArray;
                }
                
                using (FileStream fs = File.Create(location))
                {
                    var aes = GetAes();
                    // The JSON text is encoded as ASCII bytes before encryption, and Load reads it
                    // back as text through a StreamReader.
                    MemoryStream memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(jobj.ToString()));
                    using (CryptoStream cs = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        memoryStream.CopyTo(cs);
                        // FlushFinalBlock writes the last padded block; without it the file would
                        // end short and fail to decrypt.
                        cs.FlushFinalBlock();
                    }
                }
                return true;
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns null when no file exists or when anything fails, including decryption or parse
        /// errors.
        /// </summary>
        public Tuple<UserSession, List<RmpTeam>> Load()
        {
            try
            {
                var location = Jalvorix.CrossPlatform.PathPersistentData("cache", GetFileName());
                if (!File.Exists(location))
                {
                    return null;
                }
                using (FileStream fs = File.OpenRead(location))
                {
                    Aes aes = GetAes();
                    using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read)) {
                        using(StreamReader reader = new StreamReader(cryptoStream))
                        {
                            var jObj = JObject.Parse(reader.ReadToEnd());
                            // Missing string fields become null and a missing analyticsConsent
                            // becomes state 0. refreshExpirationTime is read without a null check,
                            // so a file lacking it throws here and Load returns null.
                            return Tuple.Create(new UserSession()
                            {
                                userId = jObj["userId"]?.ToObject<String>(),
                                storedTeamId = jObj["storedTeamId"]?.ToObject<String>(),
                                email = jObj["email"]?.ToObject<String>(),
                                refreshToken = jObj["refreshToken"]?.ToObject<String>(),
                                refreshExpirationTime = jObj["refreshExpirationTime"].ToObject<DateTime>(),
                                analyticsConsent =  (CognitoHelper.ConsentState)(jObj["analyticsConsent"]?.ToObject<int>() ?? 0)
                            }, jObj["teams"]?.ToObject<List<RmpTeam>>());
                        }
                    }
                }

            } catch (Exception e) {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Derives the session file name from a fixed string with the Caesar extension; Save and
        /// Load both call this, so they always agree on the name.
        /// </summary>
        private string GetFileName()
        {
            return "asd7ya8d7832".Caesar(14069);
        }

        /// <summary>
        /// Builds a new Aes instance on each call with a fixed key and IV, CBC mode and PKCS7
        /// padding; the encryptor and decryptor must use these same settings.
        /// </summary>
        private Aes GetAes()
        {
            var aes = Aes.Create();
            aes.Key = Convert.FromBase64String("AES_KEY_BASE64_PLACEHOLDER");
            aes.IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER_0");
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        /// <summary>
        /// Replaces the device id file in the same way Save replaces the session file, under a
        /// fixed file name separate from the session file.
        /// </summary>
        public bool SaveDeviceId(string deviceId)
        {
            try
            {
                var cacheDir = Jalvorix.CrossPlatform.PathPersistentData("cache");
                if (!Directory.Exists(cacheDir))
                {
                    Directory.CreateDirectory(cacheDir);
                }
                var location = Jalvorix.CrossPlatform.PathPersistentData("cache", "asyda87dya78dy78"); 
                if (File.Exists(location))
                {
                    File.Delete(location);
                }
                    
                using (FileStream fs = File.Create(location))
                {
                    var aes = GetAes();
                    MemoryStream memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(deviceId));
                    using (CryptoStream cs = new CryptoStream(fs, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        memoryStream.CopyTo(cs);
                        cs.FlushFinalBlock();
                    }
                } 
                return true;
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or decryption fails; otherwise it returns the
        /// decrypted text as stored.
        /// </summary>
        public string LoadDeviceId()
        {
            try
            {
                var location = Jalvorix.CrossPlatform.PathPersistentData("cache", "asyda87dya78dy78");
                if (!File.Exists(location))
                {
                    return null;
                }
                using (FileStream fs = File.OpenRead(location))
                {
                    Aes aes = GetAes();
                    using (CryptoStream cryptoStream = new CryptoStream(fs, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using(StreamReader reader = new StreamReader(cryptoStream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
