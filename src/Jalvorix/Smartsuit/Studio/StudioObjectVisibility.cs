/*
 * Shows or hides its own GameObject, and optionally toggles a chosen behaviour, from boolean
 * settings. Start applies every memory entry and then every persistent entry in turn, so when
 * several entries exist the last one decides. Later changes to a listed setting are applied as
 * they arrive. When a CompareState is assigned, its Pass result is applied after the settings, so
 * it overrides them, and it is re-checked every frame unless OnlyOnStart is set. For each entry,
 * the target is on exactly when the setting value equals isVisible: isVisible false with the
 * setting false gives visible.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioObjectVisibility : StudioBehavior
    {
        /// <summary>
        /// Here isVisible names the setting value that makes the target shown. defaultValue is used
        /// when the memory setting has no stored value.
        /// </summary>
        [System.Serializable]
        public struct MemoryVisibilitySetting
        {
            public MemoryBehavior.StudioMemorySetting setting;
            public bool defaultValue;
            public bool isVisible;
        }

        [System.Serializable]
        public struct PersistentVisibilitySetting
        {
            public SolutionSettingsManager.Setting setting;
            public bool defaultValue;
            public bool isVisible;
        }

        /// <summary>
        /// When set, behavior.enabled follows the settings, provided a behaviour is assigned.
        /// </summary>
        public bool behaviorVisibility;

        public bool objectVisibility = true;

        public MonoBehaviour behavior;

        [Space(10)] 
        public MemoryVisibilitySetting[] memorySettings;
        
        public PersistentVisibilitySetting[] persistentSettings;

        /// <summary>
        /// When true, the CompareState is evaluated only once, at Start.
        /// </summary>
        public bool OnlyOnStart;
        public CompareState visibleState;

        /// <summary>
        /// Hides the base Start and calls it first so the overridden setting hooks and UpdateAnyway
        /// get subscribed.
        /// </summary>
        void Start()
        {
            base.Start();
            
            foreach (var setting in memorySettings)
            {
                var isEnable = MemoryBehavior.GetMemorySetting(setting.setting, setting.defaultValue);
                if (behaviorVisibility && behavior)
                    behavior.enabled = isEnable && setting.isVisible || 
                                       (!isEnable && !setting.isVisible);
                                       
                if (objectVisibility)
                    gameObject.SetActive(isEnable && setting.isVisible || 
                                     (!isEnable && !setting.isVisible));
            }
            
            foreach (var setting in persistentSettings)
            {
                // Persistent entries ignore defaultValue and read the stored setting through
                // GetSetting<bool>.
                var isEnable = GetSetting<bool>(setting.setting);
                if (behaviorVisibility && behavior)
                    behavior.enabled = isEnable && setting.isVisible || 
                                       (!isEnable && !setting.isVisible);
                                       
                if (objectVisibility)
                    gameObject.SetActive(isEnable && setting.isVisible || 
                                         (!isEnable && !setting.isVisible));
            }

            // Runs after the setting loops so that a CompareState result takes precedence over
            // them.
            RefreshStateUpdate();
        }

        /// <summary>
        /// Handles only boxed int values. It then reads the setting again as a bool instead of
        /// using the passed value.
        /// </summary>
        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (value.GetType() != typeof(int)) return; //only supports int, since it's usually 0 or 1.
            
            foreach (var persistentSetting in persistentSettings)
            {
                if (persistentSetting.setting == setting)
                {
                    var isEnable = GetSetting<bool>(persistentSetting.setting);
                    if (behaviorVisibility && behavior)
                        behavior.enabled = isEnable && persistentSetting.isVisible ||
                                           (!isEnable && !persistentSetting.isVisible);
                                           
                    if (objectVisibility)
                        gameObject.SetActive(isEnable && persistentSetting.isVisible ||
                                         (!isEnable && !persistentSetting.isVisible));
                }
            }
        }

        /// <summary>
        /// The raw value is used here, and only 1 counts as enabled. For example, 2 is treated as
        /// disabled, which for an isVisible true entry hides the target.
        /// </summary>
        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            if (value == null || value.GetType() != typeof(int)) return; //only supports int, since it's usually 0 or 1.

            foreach (var memorySetting in memorySettings)
            {
                if (memorySetting.setting == setting)
                {
                    var isEnable = (int)value == 1;
                    if (behaviorVisibility && behavior)
                        behavior.enabled = isEnable && memorySetting.isVisible ||
                                           (!isEnable && !memorySetting.isVisible);
                                           
                    if (objectVisibility)
                        gameObject.SetActive(isEnable && memorySetting.isVisible ||
                                         (!isEnable && !memorySetting.isVisible));
                }
            }
        }
        
        /// <summary>
        /// This runs through the engine's event even while this GameObject is inactive, which lets
        /// the CompareState turn the object back on.
        /// </summary>
        protected override void UpdateAnyway()
        {
            if(!OnlyOnStart)
                RefreshStateUpdate();
        }

        /// <summary>
        /// Does nothing when no CompareState is assigned.
        /// </summary>
        public void RefreshStateUpdate()
        {
            if (visibleState)
                gameObject.SetActive(visibleState.Pass());
        }
    }
}
