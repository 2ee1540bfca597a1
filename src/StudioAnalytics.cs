/*
 * Sends Unity Analytics custom events tagged with a per-install id and the studio version.
 */
using NorreNix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class StudioAnalytics
{
    static string appId;

    static string AppID
    {
        get
        {
            if (appId == null)
            {
                if (Application.isEditor)
                {
                    appId = "Editor";
                }
                else
                {
                    // In a player, the id is a GUID created once and kept in PlayerPrefs, so later
                    // runs reuse it; the editor always reports Editor.
                    if (!PlayerPrefs.HasKey( "app_id"))
                        PlayerPrefs.SetString( "app_id", System.Guid.NewGuid().ToString());
                    appId = PlayerPrefs.GetString( "app_id");
                }
            }
            return appId;
        }
    }

    public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
    {
        // The caller's dictionary is left unchanged. It must not be null or already hold app_id or
        // version, because the constructor and Add throw in those cases.
        Dictionary<string, object> newData = new Dictionary<string, object>(eventData);
        newData.Add("app_id", AppID);
        newData.Add("version", SmartsuitStudioVersion.Version);

        // Reads the backing field, which the AppID call two lines up has already filled.
        Analytics.SetUserId(appId);
        Analytics.CustomEvent(eventName, newData);
    }

    public static void CustomEvent(string eventName)
    {
        CustomEvent (eventName, new Dictionary<string, object> {});
    }
}
