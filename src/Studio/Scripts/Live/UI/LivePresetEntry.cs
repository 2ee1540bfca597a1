using System;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Live.Preset;
using Studio.Scripts.Modal;
using UnityEngine;

namespace Studio.Scripts.Live.UI
{
    public class LivePresetEntry : LivePresetEntryBase, IHaveSerializedProperty
    {
	    [SerializeField] private IntVariable suitInputPort;
	    [SerializeField] private FloatingPanelHook _hook;

		public object Property => this;

        public void SaveProperty()
        {

        }

        public bool On
        {
            get => Value.On;
            set
            {
	            // The bin comes from the nearest parent entry. If no parent entry is found, bin is
	            // null and the check below is false, so turning on goes through the confirmation
	            // path.
	            var bin = this.GetComponentInParentPerformance<IDataViewEntry<LivePresetBin>>()?.Value;
	            if (!value || bin?.AllowedInstances > 1)
		            Value.On = value;
	            else if (NeedsConfirmation())
	            {
		            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal,
			            "You current plan allows for only one endpoint on at a time. " +
			            "Any other endpoint will be disabled.", 
			            () =>
			            {
				            Value.On = true;
				            DisableOtherPresets();
			            }, _hook);
	            }
	            else
		            Value.On = true;
            }
        }

        /// <summary>
        /// Updated only when PortNumber accepts a value. The alert callbacks write it back to the
        /// backing field.
        /// </summary>
        private int lastValidPortNumber = 14043;

        public string IpAddress
        {
            get => Value.IpAddress;
            set
            {
	            if (value == "127.0.0.1" && Value.PortNumber == suitInputPort.Value)
	            {
		            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal, $"Address 127.0.0.1:{suitInputPort.Value} is currently used for incoming data from Smartsuits. Please use a different configuration.", 
			            () =>
			            {
				            return;
			            }, _hook);
		            return;
	            }

	            // Format is checked after the collision test, so a colliding loopback address is
	            // reported as a collision.
	            if (!IsInputValidIP(value))
	            {
		            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal, $"Please enter a valid IP address.", 
			            () => { return; }, _hook);
		            return;
	            }

	            Value.IpAddress = value;
            }
        }

        public int PortNumber
        {
            get => Value.PortNumber;
            set
            {
	            // The same collision, checked from the port side. On OK, the callback writes
	            // lastValidPortNumber directly to the portNumber field instead of going through
	            // this setter.
	            if (value == suitInputPort.Value && Value.IpAddress == "127.0.0.1")
	            {
		            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal, $"Address 127.0.0.1:{value} is currently used for incoming data from Smartsuits. Please use a different configuration.", 
			            () => { Value.portNumber = lastValidPortNumber; }, _hook);
		            return;
	            }

	            // Ports outside 0–65535 are rejected. For example, 70000 shows the alert and 65535
	            // passes.
	            if (value < 0 || value > 65535)
	            {
		            FindObjectOfType<ModalFactory>().ShowOkayModal(ModalIdentity.AlertModal, $"Please enter a valid port number (0-65535)", 
			            () => { Value.portNumber = lastValidPortNumber; }, _hook);
		            return;
	            }
	            
	            Value.PortNumber = value;
	            lastValidPortNumber = value;
            }
        }

        /// <summary>
        /// Walks the presets of the parent provider and switches off every active one except this
        /// entry's own preset.
        /// </summary>
        private void DisableOtherPresets()
        {
            foreach (var p in GetComponentInParent<DataSourceProvider<LivePreset>>().Data)
            {
                if (!ReferenceEquals(p, Value) && p.On)
                {
                    p.On = false;
                }
            }
        }
        
        private bool IsInputValidIP(string v)
        {
            var parts = v.Split('.');
            if (parts.Length != 4)
                return false;
            foreach (var part in parts)
            {
                if (!int.TryParse(part, out var addr))
                    return false;
                
                if (addr < 0 || addr > 255)
                {
                    return false;
                }
            }
            return true;
        }

        private bool NeedsConfirmation()
        {
            // This count can include this preset itself, so any active preset in the parent
            // provider triggers confirmation.
            return GetComponentInParent<DataSourceProvider<LivePreset>>().Data.Count(b => b.On) > 0;
        }
    }
}
