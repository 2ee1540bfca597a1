/*
 * Holds dialog text set in the inspector, and Show sends it to the first IDialog in the scene
 * together with optional confirm and cancel callbacks.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Definitions
{
    public class ShowDialog : MonoBehaviour
    {
        public string title;

        [TextArea(3, 10)]
        public string body;

        [Header("If cancel text is empty the button is hidden")]
        public string cancelText;
        public string confirmText;

        public void Show(UnityAction onConfirm = null, UnityAction onCancel = null)
        {
            // An active IDialog must exist; with none, FindObjectOfType returns null and this call
            // throws.
            FindObjectOfType<IDialog>().Show(new DialogOptions()
            {
                title         = title,
                body          = body,
                cancelText    = cancelText,
                confirmText   = confirmText,
                cancelAction  = onCancel,
                confirmAction = onConfirm
            });
        }
    }
}
