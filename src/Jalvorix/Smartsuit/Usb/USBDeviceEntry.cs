/*
 * Shows one hub as a UI row: its name, a suit or glove icon, a loader and warning or success
 * tooltips. Initialize must run first, since it stores the hub, subscribes to its four events and
 * fills in the row; OnDestroy removes those handlers. Hub events drive the row: a data request
 * shows the loader, and loaded data updates the row and, for a broken config, shows a warning and
 * forces selection off. A write result toggles the tooltips. SetSelected raises onSelectedChanged
 * on every call, even when the value is unchanged.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Usb
{
    public class USBDeviceEntry : MonoBehaviour
    {
        [SerializeField] private Color activeColor = Color.white;
        [SerializeField] private Color inactiveColor = Color.gray;
        [SerializeField] private Text deviceName;
        [SerializeField] private Image deviceImage;
        [SerializeField] private Sprite suitIcon;
        [SerializeField] private Sprite gloveIcon;
        [SerializeField] private GameObject loader;

        [SerializeField] private Tooltip warningTooltip;
        [SerializeField] private Tooltip successTooltip;

        /// <summary>
        /// Starts true, so a hub with a valid config shows the active colour after Initialize.
        /// </summary>
        private bool isSelected = true;
        public HubInterface hubInterface { get; private set; }
        public event EventHandler<EventArgs<bool>> onSelectedChanged;

        public void Initialize(HubInterface hubInterface)
        {
            this.hubInterface = hubInterface;
            this.hubInterface.onDataLoaded += HubInterface_onDataLoaded;
            this.hubInterface.onDataRequested += HubInterface_onDataRequested;
            this.hubInterface.onBeginWriteConfiguration += HubInterface_onBeginWriteConfiguration;
            this.hubInterface.onCompleteWriteConfiguration += HubInterface_onCompleteWriteConfiguration;

            UpdateValues();
            UpdateImageColor();
            // Shows the loader if the hub is already connecting when the row is created.
            ToggleLoader(hubInterface.isConnecting);

            warningTooltip.gameObject.SetActive(false);
            successTooltip.gameObject.SetActive(false);
        }

        public void UpdateValues()
        {
            deviceName.text = hubInterface.config.suitName;
            // IsSmartsuit returns true for a null or unknown port, so such a hub gets the suit
            // icon.
            deviceImage.sprite = USBHubManager.instance.IsSmartsuit(hubInterface.config.comName) ? suitIcon : gloveIcon;
        }

        public void ToggleSelected()
        {
            SetSelected(!isSelected);
        }

        public void SetSelected(bool selected)
        {
            // A hub whose config is broken can never be selected, whatever value the caller asks
            // for.
            if (hubInterface.HasBrokenConfig())
            {
                isSelected = false;
            }
            else
            {
                isSelected = selected;
            }

            UpdateImageColor();
            // Listeners receive the resulting state, which may differ from the requested value
            // when the config is broken.
            onSelectedChanged?.Invoke(this, new EventArgs<bool>(isSelected));
        }

        private void UpdateImageColor()
        {
            deviceImage.color = isSelected ? activeColor : inactiveColor;
        }

        private void ToggleLoader(bool show)
        {
            // The loader is optional; rows without one skip it.
            if (loader != null)
            {
                loader.SetActive(show);
            }
        }

        private void OnDestroy()
        {
            if (hubInterface != null)
            {
                this.hubInterface.onDataLoaded -= HubInterface_onDataLoaded;
                this.hubInterface.onDataRequested -= HubInterface_onDataRequested;
                this.hubInterface.onBeginWriteConfiguration -= HubInterface_onBeginWriteConfiguration;
                this.hubInterface.onCompleteWriteConfiguration -= HubInterface_onCompleteWriteConfiguration;
            }
        }

        /// <summary>
        /// Hides both result tooltips so the last write's outcome is not shown while a new write
        /// runs.
        /// </summary>
        private void HubInterface_onBeginWriteConfiguration(object sender, EventArgs e)
        {
            warningTooltip.gameObject.SetActive(false);
            successTooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// A result code of 0 counts as success. Any other code shows the warning with the title
        /// and description from UsbErrors. Exactly one of the two tooltips ends up active.
        /// </summary>
        private void HubInterface_onCompleteWriteConfiguration(object sender, Int32 e)
        {
            var errorInfo = UsbErrors.ToUsbErrorInfo(e);
            warningTooltip.gameObject.SetActive(e != 0);
            warningTooltip.tip = $"{errorInfo.Title}\n{errorInfo.Description}";

            successTooltip.gameObject.SetActive(e == 0);
        }

        private void HubInterface_onDataLoaded(object sender, EventArgs e)
        {
            UpdateValues();
            ToggleLoader(false);

            // Reads the sender rather than the stored hubInterface, so a sender that is not a
            // HubInterface fails here with a null reference.
            if ((sender as HubInterface).HasBrokenConfig())
            {
                warningTooltip.gameObject.SetActive(true);
                warningTooltip.tip = "Invalid device Data.\nPlease reconnect your USB device and/or reopen the application.";
                // Both calls leave isSelected false because SetSelected forces false for a broken
                // config. Listeners get onSelectedChanged twice with false.
                ToggleSelected();
                SetSelected(false);
            }
        }

        private void HubInterface_onDataRequested(object sender, EventArgs e)
        {
            warningTooltip.gameObject.SetActive(false);
            ToggleLoader(true);
        }
    }
}
