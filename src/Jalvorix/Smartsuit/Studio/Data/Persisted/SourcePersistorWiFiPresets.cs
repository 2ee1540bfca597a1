/*
 * Keeps WiFi presets as JSON in PlayerPrefs under the key "wifipresets", encrypted and decrypted
 * through StudioSecurity. The JSON variant saves and loads; the dummy variant neither reads nor
 * writes.
 */
using System;
using Jalvorix.Smartsuit.Studio.Security;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorWiFiPresets : ScriptableObject
    {
        public abstract bool Save(WifiPresets wifiPresets);
        public abstract void Load(WifiPresets wifiPresets);
    }

    [CreateAssetMenu(fileName = "PersistorWiFiPresetsJSon.Asset", menuName = "Studio/Persistors/WiFi presets json", order = 2)]
    public class SourcePersistorWiFiPresetsJSon : SourcePersistorWiFiPresets
    {
        public override bool Save(WifiPresets wifiPresets)
        {
            PlayerPrefs.SetString("wifipresets", StudioSecurity.Encrypt(JsonUtility.ToJson(wifiPresets)));
            return true;
        }

        /// <summary>
        /// Fills the given object in place with FromJsonOverwrite, so fields absent from the stored
        /// JSON keep their current values; with no stored key the object is left unchanged.
        /// </summary>
        public override void Load(WifiPresets wifiPresets)
        {
            try
            {
                if (PlayerPrefs.HasKey("wifipresets"))
                    JsonUtility.FromJsonOverwrite(StudioSecurity.Decrypt(PlayerPrefs.GetString("wifipresets", "")), wifiPresets);
            }
            catch (Exception e)
            {
                // The log shows the stored string as it is, still encrypted.
                Debug.LogError("Failed to load wifi presets from : " + PlayerPrefs.GetString("wifipresets", "") + "\n" + e.Message + "\n" + e.StackTrace);
            }
        }
    }

    [CreateAssetMenu(fileName = "PersistorWiFiPresetsDummy.Asset", menuName = "Studio/Persistors/WiFi presets dummy", order = 2)]
    public class SourcePersistorWiFiPresetsDummy : SourcePersistorWiFiPresets
    {
        public override void Load(WifiPresets wifiPresets)
        {
        }

        public override bool Save(WifiPresets wifiPresets)
        {
            return true;
        }
    }
}
