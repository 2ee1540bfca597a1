/*
 * Shows and hides a modal panel with a background overlay, and wires its buttons from a
 * DialogOptions value each time it opens. Start hides both and stores empty options, so Show
 * relies on Start having run first to find the overlay; the current options are exposed as a
 * serialized property.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Dialog
{
    public class Dialog : IDialog, IHaveSerializedProperty
    {
        public Transform panel;
        public Button cancelButton;
        public Button confirmButton;

        private Image overlay;
        private DialogOptions dialogOptions;


        /// <summary>
        /// Start leaves the dialog closed, with the overlay disabled and the panel inactive.
        /// </summary>
        private void Start()
        {
            overlay = this.GetComponentPerformance<Image>();
            overlay.enabled = false;

            dialogOptions = DialogOptions.Empty();

            panel.gameObject.SetActive(false);
        }


        public override void Show(DialogOptions options)
        {
            dialogOptions = options;
            overlay.enabled = true;
            panel.gameObject.SetActive(true);

            //Reset position
            panel.GetComponentPerformance<RectTransform>().localPosition = Vector3.zero;


            //setToCancel
            if (string.IsNullOrEmpty(dialogOptions.cancelText))
            {
                // Null or empty cancel text hides the cancel button, giving a confirm-only dialog.
                cancelButton.gameObject.SetActive(false);
            }
            else
            {
                cancelButton.gameObject.SetActive(true);
                // Listeners are cleared so handlers from an earlier Show don't fire again, and
                // Close is added before the caller's action.
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(Close);
                if (options.cancelAction != null)
                {
                    cancelButton.onClick.AddListener(options.cancelAction);
                }
            }

            //setToConfirm
            confirmButton.onClick.RemoveAllListeners();
            // The confirm button is never hidden.
            confirmButton.onClick.AddListener(Close);
            if (options.confirmAction != null)
            {
                confirmButton.onClick.AddListener(options.confirmAction);
            }
        }

        public override void Close()
        {
            overlay.enabled = false;
            panel.gameObject.SetActive(false);
        }

        public override bool IsOpen()
        {
            // activeSelf reads only the panel's own flag, not whether its parents are active.
            return panel.gameObject.activeSelf;
        }

        #region serialized

        /// <summary>
        /// Holds the options from the latest Show, or the empty options set in Start.
        /// </summary>
        public object Property => dialogOptions;

        public void SaveProperty()
        {
        }

        GameObject IHaveSerializedProperty.gameObject => base.gameObject;

        #endregion
    }
}
