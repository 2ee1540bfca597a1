using System;
using System.Globalization;
using UnityEngine;

namespace NorreNix
{
    /// <summary>
    /// The studio's persisted settings. Each setting is kept in PlayerPrefs under its own name as
    /// text, so a value written as a bool reads back as 1/0 through GetInt and an int reads back
    /// as a bool through GetBool. Every change raises OnSettingChange with the value as given.
    /// </summary>
    public static class SolutionSettingsManager
    {
        public enum Setting
        {
            no_setting,
            browser_lock,
            studio_actors_start_invisible,
            studio_advanced_playback,
            studio_autoload_last_project,
            studio_bool_audio,
            studio_bool_first_time_walkthrough,
            studio_bool_poor_data_warning,
            studio_city,
            studio_country,
            studio_first_time_local_settings,
            studio_forward_ip,
            studio_forward_port,
            studio_forward_raw,
            studio_has_chosen_team,
            studio_int_graphics_quality,
            studio_internal,
            studio_last_camera_transform,
            studio_last_project,
            studio_last_recording,
            studio_setting_floor,
            // The onboarding panel's name for the first-time walkthrough flag that TutorialPanel reads.
            Onboarding = studio_bool_first_time_walkthrough
        }

        public static event Action<Setting, object> OnSettingChange;

        public static bool HasSetting(Setting setting)
        {
            return setting != Setting.no_setting && PlayerPrefs.HasKey(setting.ToString());
        }

        /// <summary>
        /// A special setting is a switch that is only on when it has been stored as on.
        /// </summary>
        public static bool HasSpecialSetting(Setting setting)
        {
            return HasSetting(setting) && GetBool(setting);
        }

        /// <summary>
        /// The stored text, or "" when the setting was never set.
        /// </summary>
        public static object GetValue(Setting setting)
        {
            return GetString(setting);
        }

        public static string GetString(Setting setting)
        {
            return HasSetting(setting) ? PlayerPrefs.GetString(setting.ToString(), "") : "";
        }

        public static int GetInt(Setting setting)
        {
            var text = GetString(setting);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                return i;
            if (bool.TryParse(text, out var b))
                return b ? 1 : 0;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                return (int)f;
            return 0;
        }

        public static bool GetBool(Setting setting)
        {
            var text = GetString(setting);
            if (bool.TryParse(text, out var b))
                return b;
            return GetInt(setting) != 0;
        }

        public static float GetFloat(Setting setting)
        {
            var text = GetString(setting);
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                return f;
            return GetInt(setting);
        }

        public static void SetString(Setting setting, string value)
        {
            Store(setting, value ?? "", value);
        }

        public static void SetInt(Setting setting, int value)
        {
            Store(setting, value.ToString(CultureInfo.InvariantCulture), value);
        }

        public static void SetBool(Setting setting, bool value)
        {
            Store(setting, value.ToString(), value);
        }

        public static void SetFloat(Setting setting, float value)
        {
            Store(setting, value.ToString(CultureInfo.InvariantCulture), value);
        }

        static void Store(Setting setting, string text, object value)
        {
            if (setting == Setting.no_setting)
                return;

            PlayerPrefs.SetString(setting.ToString(), text);
            PlayerPrefs.Save();
            OnSettingChange?.Invoke(setting, value);
        }
    }
}
