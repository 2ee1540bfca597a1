/*
 * Owns all LivePresets of one kind, their shared on/off master toggle, and their persistence in
 * PlayerPrefs. Init builds an empty data source, and LoadSetup fills it from the JSON stored under
 * _persistedName. LoadSetup initializes each preset with this bin as saver and _on as master, and
 * creates a default preset when none were stored. Preset setting changes and toggle changes call
 * Save, which rewrites the whole list. Send and Dispose reach only presets that are on, and only
 * while the bin itself is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public class LivePresetBin : IValuable, ISaver
    {

        /// <summary>
        /// PlayerPrefs key under which the whole preset list and the on flag are stored as JSON.
        /// </summary>
        [SerializeField] [NotNull] private string _persistedName;

        [SerializeField] [NotNull] private string _name;

        [SerializeField] [NotNull] private Sprite _logo;

        [SerializeField] [NotNull] private LivePresetSettingsView _settingsView;

        /// <summary>
        /// Instance limit: when it changes to 1 or less, only the first active preset is kept on,
        /// and AllowedInPlan treats 0 or less as not allowed.
        /// </summary>
        [SerializeField] [NotNull] private IntVariable _allowedInstances;

        [SerializeField] private bool _supportsSuit;
        [SerializeField] private bool _supportsFace;
        [SerializeField] private bool _supportsGloves;
        [SerializeField] private bool _supportsVp;

        private PresetsBox _presets = new PresetsBox();
        
        /// <summary>
        /// Master toggle handed to every preset in PInit; Init creates it when no instance was
        /// assigned.
        /// </summary>
        [NotNull] private BoolVariable _on;
        [SerializeField] [NotNull] private StudioInputData _input = null;

        public LivePresetDataSource PresetSource => _presets.presets;

        public LivePresetSettingsView SettingsView
        {
            get => _settingsView;
            set => _settingsView = value;
        }

        public string PersistedName
        {
            get => _persistedName;
            set => _persistedName = value;
        }

        public int AllowedInstances => _allowedInstances.Value;

        public Sprite Logo
        {
            get => _logo;
            set => _logo = value;
        }

        public string Name => _name;


        // Functionality support
        public bool SupportsSuit
        {
            get => _supportsSuit;
            set => _supportsSuit = value;
        }

        public bool SupportsFace
        {
            get => _supportsFace;
            set => _supportsFace = value;
        }

        public bool SupportsGloves
        {
            get => _supportsGloves;
            set => _supportsGloves = value;
        }

        public bool SupportsVp
        {
            get => _supportsVp;
            set => _supportsVp = value;
        }

        [UsedImplicitly]
        public bool On
        {
            get => _on.Value;
            set => _on.Value = value;
        }

        [UsedImplicitly]
        public bool Streaming
        {
            get
            {
                if (!On) return false;
                return PresetSource.DataList.Count(p => p.On) > 0;
            }
        }

        /// <summary>
        /// Counts presets that are on even when the bin is off, unlike Streaming.
        /// </summary>
        public int ActiveEndPoints => PresetSource.DataList.Count(p => p.On);

        #region IValuable

        public string AsValue()
        {
            return _name;
        }

        #endregion

        public void Init()
        {
            Debug.Log("Initting live preset bin presets!!");
            _presets.presets = ScriptableObject.CreateInstance<LivePresetDataSource>();
            if (!_on)
            {
                _on = ScriptableObject.CreateInstance<BoolVariable>();
            }

            LoadSetup();
            // Set after LoadSetup, so the presets initialized there are already subscribed to _on,
            // while the save listener below is attached only afterwards.
            _on.Value = _presets.isOn;
            _on.OnChange.AddListener(value =>
            {
                _presets.isOn = value;
                Save();
            });

            // Example: with three presets on and the limit changed to 1, KeepTheFirstOneOn turns
            // the second and third off; a change to 2 or more returns without touching them.
            _allowedInstances.OnChange.AddListener(val =>
            {
                if (val > 1) return;
                PresetSource.KeepTheFirstOneOn();
                Save();
            });
            Debug.Log("done live preset bin presets!!");
        }

        private void LoadSetup()
        {
            // If deserialization yields null, Apply skips it, and the empty list leads to a
            // default preset below.
            _presets.Apply(StudioSerializerUtility.FromJSon<PersistedPresetBox>(PlayerPrefs.GetString(_persistedName)));
            PresetSource.DataList.ForeachAct(p => p.PInit(_input, _on, this));

            if (PresetSource.Count == 0)
            {
                CreateNewPreset();
            }
        }


        /// <summary>
        /// Copies the current list and flag into a PersistedPresetBox, because the PresetsBox
        /// fields are marked NonSerialized.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetString(_persistedName,
                StudioSerializerUtility.ToJson(PersistedPresetBox.From(_presets)));
        }

        public void UnSave()
        {
            PlayerPrefs.DeleteKey(_persistedName);
        }

        /// <summary>
        /// Skips everything while the bin is off; otherwise each preset with On set sends once.
        /// </summary>
        public void Send()
        {
            if (!On) return;
            PresetSource.DataList.WhereAndAct(p => p.On, p => p.Send());
        }

        /// <summary>
        /// Presets are stopped only when the bin is on and the preset itself is on.
        /// </summary>
        public void Dispose()
        {
            if (!On) return;
            PresetSource.DataList.WhereAndAct(p => p.On, p => p.Dispose());
        }

        /// <summary>
        /// The bin's settings view chooses which preset class is created, so one bin holds presets
        /// of a single kind.
        /// </summary>
        public void CreateNewPreset()
        {
            Debug.Log($"Creating new preset : {_settingsView}");
            switch (_settingsView)
            {
                case LivePresetSettingsView.JACK:
                    _presets.presets.Add(new LivePresetJack());
                    break;
                case LivePresetSettingsView.MOBU:
                    _presets.presets.Add(new LivePresetMobu());
                    break;
                case LivePresetSettingsView.LEGACY:
                    _presets.presets.Add(new LivePresetLegacy());
                    break;
                case LivePresetSettingsView.GENERIC:
                    _presets.presets.Add(new LivePresetGeneric());
                    break;
                case LivePresetSettingsView.LEGACY_SUIT:
                    _presets.presets.Add(new LivePresetLegacySuit());
                    break;
                case LivePresetSettingsView.BLENDER:
                    _presets.presets.Add(new LivePresetBlender());
                    break;
                case LivePresetSettingsView.JSONv3:
                    _presets.presets.Add(new LivePresetJsonv3());
                    break;
                case LivePresetSettingsView.JSONv3_LZ4:
                    _presets.presets.Add(new LivePresetJsonv3_LZ4());
                    break;
                // DEFAULT adds nothing, so there is no new preset to initialize.
                case LivePresetSettingsView.DEFAULT:
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Initializes the last list entry with the same input, master toggle and saver that
            // LoadSetup uses; nothing is saved here.
            _presets.presets.DataList.Last().PInit(_input, _on, this);
        }

        /// <summary>
        /// Stops the preset before it leaves the list; this method does not save the removal.
        /// </summary>
        public void RemovePreset(LivePreset preset)
        {
            preset.Dispose();
            PresetSource.Remove(preset);
        }

        public bool AllowedInPlan()
        {
            return _allowedInstances.Value > 0;
        }
    }
}
