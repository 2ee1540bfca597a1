/*
 * A view entry for one LivePresetBin. It exposes the bin's name and presets, creates and removes
 * presets, and turns the bin on or off. The On setter checks the plan license first, then the
 * allowed-application count. When only one application is allowed and another bin is already on,
 * it asks for confirmation through an OkayCancel modal. Confirming turns this bin on and switches
 * off every other bin in both the standard and enterprise sources.
 */
using System;
using JetBrains.Annotations;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Live.Preset;
using Studio.Scripts.Modal;
using UnityEngine;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetBinEntry : LivePresetBinEntryBase, IHaveSerializedProperty, IOkModalTrigger
    {
        [SerializeField] private FloatingPanelHook _hook;
        [SerializeField] private IntVariable _allowedApplications;
        [SerializeField] private LivePresetBinDataSource _standardBins;
        [SerializeField] private LivePresetBinDataSource _enterpriseBins;

        public object Property => this;

        public void SaveProperty()
        {

        }

        public string Name => Value.Name;
        public StudioDataSource<LivePreset> PresetSource => Value.PresetSource;
        
        public void CreatePreset() => Value.CreateNewPreset();

        public void RemovePreset(LivePresetEntry preset) => Value.RemovePreset(preset.Value);

        public void ShowWarning(string msg, Action onOk)
        {
            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal, msg, onOk, _hook);
        }

        public void ToggleOn() => On = !On;

        [UsedImplicitly]
        public bool On
        {
            get => Value.On;
            set
            {
                // When the plan does not allow this bin, every set is ignored, including turning
                // it off.
                if (!AllowedByLicense())
                {
                    return;
                }
                
                // Turning off always goes straight through. Turning on skips the
                // single-integration check only when more than one application is allowed, for
                // example when the value is 2.
                if (!value || _allowedApplications.Value > 1)
                {
                    Value.On = value;
                    return;
                }

                if (NeedsConfirmation())
                {
                    // The callback turns this bin on before clearing the others, so
                    // DisableOtherBins can identify it by reference.
                    FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.OkayCancel, 
                        "Your plan allows for only one integration at a time, the others will be turned off", 
                        () =>
                        {
                            Value.On = true;
                            DisableOtherBins();
                        }, _hook);
                }
                else
                {
                    Value.On = true;
                }
            }
        }

        /// <summary>
        /// ReferenceEquals skips this entry's own bin, so only the other active bins in both
        /// sources are switched off.
        /// </summary>
        private void DisableOtherBins()
        {
            foreach (var p in _standardBins)
            {
                if (!ReferenceEquals(p, Value) && p.On)
                {
                    p.On = false;
                }
            }
            
            foreach (var p in _enterpriseBins)
            {
                if (!ReferenceEquals(p, Value) && p.On)
                {
                    p.On = false;
                }
            }
        }

        private bool AllowedByLicense()
        {
            return Value.AllowedInPlan();
        }

        private bool NeedsConfirmation()
        {
            // This counts active bins across both sources, which can include this bin. For
            // example, one standard bin already on gives 1, which is greater than 0, so a modal is
            // shown.
            return _standardBins.DataList.Count(b => b.On) + _enterpriseBins.DataList.Count(b => b.On) > 0;
        }

        [UsedImplicitly]
        public bool IsLocked => !AllowedByLicense();

        /// <summary>
        /// Switches off a bin that is on but not streaming.
        /// </summary>
        public void TurnOffIfNoEndPoint()
        {
            if (Value.On && !Value.Streaming)
                Value.On = false;
        }
    }
}
