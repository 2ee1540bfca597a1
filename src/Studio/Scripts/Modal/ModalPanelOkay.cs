/*
 * Shows a message and runs a callback when OK is pressed. Init must run before OK, because OK
 * invokes the callback that Init stores.
 */
using System;
using TMPro;
using UnityEngine;

namespace Studio.Scripts.Modal
{
    public class ModalPanelOkay : ModalPanelAbstract
    {
        private Action                  _onOk;
        [SerializeField] private TextMeshProUGUI _text;

        public void OK()
        {
            // The panel is hidden before the callback runs.
            this.PanelVisibility = false;
            _onOk.Invoke();
        }

        public void Init(string text, Action onOk)
        {
            _onOk         = onOk;
            _text.text    = text;
        }
    }
}
