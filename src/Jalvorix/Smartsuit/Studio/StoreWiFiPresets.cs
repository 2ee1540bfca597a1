/*
 * Scriptable store that saves WiFi presets through a persistor and loads them into a WifiPresets
 * object the caller supplies. With no persistor, Save returns false and Load leaves the object
 * unchanged.
 */
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreWiFiPresets.Asset", menuName = "Studio/Stores/WiFi presets", order = 2)]
    public class StoreWiFiPresets : SourceStore
    {
        public SourcePersistorWiFiPresets persistor;

        public bool Save(WifiPresets wifiPresets)
        {
            return persistor && persistor.Save(wifiPresets);
        }

        public void Load(WifiPresets wifiPresets)
        {
            if (persistor)
            {
                persistor.Load(wifiPresets);
            }
        }
    }
}
