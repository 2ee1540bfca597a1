/*
 * Base class for one live-streaming endpoint that holds an IP address, a port and an on flag. A
 * preset runs only while its own On flag and the shared master toggle given to PInit are both
 * true. Each setting change goes through RestartPreset and then asks the saver to persist.
 * Subclasses supply Init, StartPreset, StopPreset and Send.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Jalvorix.Smartsuit;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.Preset
{
    [Serializable]
    public abstract class LivePreset : IValuable
    {
        
        /// <summary>
        /// Replaced by a new GUID on each PInit call, so AsValue returns a different value after
        /// every load or creation.
        /// </summary>
        [NotNull]
        private string _uuid;
      
        
        [field: SerializeField]
        [NotNull]
        protected StudioInputData StudioInput { get; private set; }

        [field: SerializeField]
        [NotNull]
        protected ISaver Saver { get; private set; }
        
        [field: SerializeField]
        [NotNull]
        protected List<LiveConfiguration> Configurations { get; } = new List<LiveConfiguration>();
        
        [NotNull] private BoolVariable _masterToggle;

        /// <summary>
        /// Changing the address restarts a running preset so it reconnects to the new endpoint;
        /// Saver is null-checked because it is only set in PInit.
        /// </summary>
        public string IpAddress
        {
            get => ipAddress;
            [UsedImplicitly]
            set
            {
                ipAddress = value;
                RestartPreset();
                Saver?.Save();
            }
        }

        /// <summary>
        /// Setting On starts or stops the preset only while the master toggle is on; with the
        /// master off the flag is just stored and saved, and the master listener acts on it later
        /// through RestartPreset.
        /// </summary>
        public bool On
        {
            get => on;
            [UsedImplicitly]
            set
            {
                on = value;
                if (MasterToggleOn)
                {
                    if (on)
                    {
                        StartPreset();
                }
                else 
                    {
                        StopPreset();
                    }
                }

                Saver?.Save();
            }
        }

        public int PortNumber
        {
            get => portNumber;
            [UsedImplicitly]
            set
            {
                portNumber = value;
                RestartPreset();
                Saver?.Save();
            }
        }

        public string ipAddress = "127.0.0.1";
        public int portNumber = 14043;

        public bool on;

        protected bool MasterToggleOn => _masterToggle.Value;


        #region IValuable

        public string AsValue()
        {
            return _uuid;
        }

        public virtual string Description()
        {
            return $"IP {IpAddress} Port {PortNumber}";
        }

        #endregion

        /// <summary>
        /// Does nothing unless both this preset and the master are on; otherwise it stops and then
        /// starts, so the subclass reconnects with the current settings.
        /// </summary>
        protected void RestartPreset()
        {
            if (!On || !_masterToggle.Value) return;
            StopPreset();
            StartPreset();
        }

        public void PInit([NotNull] StudioInputData input, [NotNull] BoolVariable masterToggle, ISaver saver)
        {
            Saver = saver;
            StudioInput = input;
            _uuid = Guid.NewGuid().ToString();
            _masterToggle = masterToggle;
            // Turning the master on goes through RestartPreset; turning it off stops a preset
            // that is on.
            _masterToggle.OnChange.AddListener(value =>
            {
                if (value) RestartPreset();
                else if (On) StopPreset();
            });
            // Init runs before RestartPreset because StartPreset uses the objects that Init
            // creates.
            Init();
            RestartPreset();
        }

        public void Dispose()
        {
            StopPreset();
        }


        protected virtual void Awake()
        {
        }

        protected abstract void StartPreset();
        protected abstract void StopPreset();
        protected abstract void Init();

        public abstract void Send();
        public abstract LivePresetSettingsView SettingsView { get; }
    }
}
