/*
 * Lists the devices registered to the current team when the team has reached its device limit, so
 * the user can mark the first listed device for revocation. When the team is under its limit, the
 * panel hides itself, raises onListNotFull and sets invokeDeviceVariable. It rebuilds on enable,
 * on team change and on device data change, but only while it is visible.
 */
#nullable enable
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class UserDevicePanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.USER_DEVICE_PANEL;

        public DataSourceUserDevices devices = null!;
        public StringAlwaysRaiseVariable currentTeamId = null!;
        public StringAlwaysRaiseVariable deviceIdToRevoke = null!;
        public BoolVariable invokeDeviceVariable = null!;
        public Transform deviceListContainer = null!;
        public DeviceRow deviceRowPrefab = null!;
        public UnityEngine.Events.UnityEvent onListNotFull = null!;
        public Button useThisDeviceButton = null!;
        public Text headerText = null!;
        public Text panelText = null!;
        /// <summary>
        /// First device of the last rebuilt list, or null when none was listed; read by
        /// UseThisDevice.
        /// </summary>
        private string? topDeviceId;

        private void Start()
        {
            base.Start();

            currentTeamId.OnChange.AddListener(OnTeamChange);

            devices.RegisterOnChange(OnDeviceChange);
        }

        public void OnEnable()
        {
            if (!PanelVisibility)
            {
                return;
            }

            Debug.LogWarning("UserDevicePanel -> OnEnable()");
            RefreshUI();
        }

        private void OnTeamChange(string teamId)
        {
            if (PanelVisibility)
            {
                RefreshUI();
            }
        }

        private void OnDeviceChange()
        {
            if (PanelVisibility)
            {
                RefreshUI();
            }
        }

        public void UseThisDevice()
        {
            // Does nothing when no device was listed.
            if (!string.IsNullOrEmpty(topDeviceId))
            {
                deviceIdToRevoke.Value = topDeviceId;
            }
        }

        private void RefreshUI()
        {
            foreach (Transform child in deviceListContainer)
            {
                Destroy(child.gameObject);
            }

            // Cleared before the search, so a missing team or a team under its limit leaves the
            // button disabled.
            topDeviceId = null;
            useThisDeviceButton.interactable = false;

            RmpUserDevices? userDevice = null;

            foreach (var device in devices)
            {
                // The first entry whose team matches is used.
                if (device.team_id == currentTeamId.Value)
                {
                    userDevice = device;
                    break;
                }
            }

            if (userDevice == null)
            {
                return;
            }

            // With a limit of 3 and 2 devices, the panel hides and signals; 3 or more devices are
            // listed.
            if (userDevice.devices.Count < userDevice.device_limit)
            {
                PanelVisibility = false;
                onListNotFull.Invoke();
                invokeDeviceVariable.Value = true;

                return;
            }

            foreach (var deviceInfo in userDevice.devices)
            {
                var row = Instantiate(deviceRowPrefab);

                row.SetDevice(deviceInfo);
                row.transform.SetParent(deviceListContainer);

                // Only the first row sets the id and enables the button.
                if (topDeviceId == null)
                {
                    topDeviceId = deviceInfo.device_id;
                    useThisDeviceButton.interactable = true;
                }
            }
        }
    }
}
