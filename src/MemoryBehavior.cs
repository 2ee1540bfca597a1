/*
 * Keeps session values in a static dictionary keyed by StudioMemorySetting and shared by every
 * instance. SetMemorySetting adds or replaces an entry and then raises OnMemorySettingEvent.
 * GetMemorySetting returns the caller's default for a missing key and checks the stored type
 * before casting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class MemoryBehavior : MonoBehaviour
{
    public enum StudioMemorySetting
    {
        // Options on first row of bottom panel
        SPEED,
        ZOOM_START,
        ZOOM_END,

        // Tutorial bubbles
        TUTORIAL_ON,

        // Left-panel filters
        SELECTED_FILTER,

        // Input source selection
        SELECTED_PLAYBACK_SUIT,
        SELECTED_VIDEO_CAMERA,
        SELECTED_AUDIO_CHANNEL,

        // The same settings under the names other panels read and set them by
        SliderStartTime = ZOOM_START,
        SliderEndTime = ZOOM_END,
        /// <summary>
        /// Aliases share the number of the setting they name, so PlaybackValuable and SelectedActor
        /// read and write the same entry as SELECTED_PLAYBACK_SUIT.
        /// </summary>
        PlaybackValuable = SELECTED_PLAYBACK_SUIT,
        SelectedActor = SELECTED_PLAYBACK_SUIT,
        CameraLive = SELECTED_VIDEO_CAMERA,
    }

    private static Dictionary<StudioMemorySetting, object> memoryValues = new Dictionary<StudioMemorySetting, object>();

    //Called Whenever there is an Input Source Change
    protected delegate void OfflineSettingDel(StudioMemorySetting setting, object value);

    protected static event OfflineSettingDel OnMemorySettingEvent;

    //Called on another player behviour
    public static void SetMemorySetting<T>(StudioMemorySetting setting, T value)
    {
        if (!memoryValues.ContainsKey(setting))
        {
            memoryValues.Add(setting, value);
        }
        else
        {
            memoryValues[setting] = value;
        }

        // Listeners are called on every set, even when the value did not change.
        OnMemorySettingEvent?.Invoke(setting, value);
    }

    public static T GetMemorySetting<T>(StudioMemorySetting setting, T defaultValue = default)
    {
        if (!memoryValues.ContainsKey(setting))
        {
            return defaultValue;
        }
        var type = memoryValues[setting].GetType();
        var targetType = typeof(T);

        bool sameClass = type == targetType;
        bool inheritsClass = type.IsSubclassOf(targetType);
        bool inheritsInterface = type.GetInterfaces().Contains(targetType);

        // The check uses the stored runtime type, so a value stored as an int and requested as a
        // float throws instead of converting.
        if (!sameClass && !inheritsClass && !inheritsInterface)
        {
            throw new UnityException("MemorySettingConversionException: the stored value is of type " + type.Name + ", but the requested value is of type " + targetType.Name + " " + 
          $"-- {!sameClass} " + 
          $"-- {!inheritsClass} " +
          $"-- {!inheritsInterface}");
        }

        return (T)memoryValues[setting];
    }


    #region Specialized Shortcuts

    /// <summary>
    /// Zoom settings are fractions of the recording length. A length of 120 with ZOOM_START 0.25
    /// gives 30, and with no current recording the result is 0.
    /// </summary>
    public static float ZoomedStartTime =>
        (RawPlayback.currentRecording?.Duration ?? default) * GetMemorySetting(StudioMemorySetting.ZOOM_START, 0f);

    public static float ZoomedEndTime =>
        (RawPlayback.currentRecording?.Duration ?? default) * GetMemorySetting(StudioMemorySetting.ZOOM_END, 1f);

    #endregion
}
