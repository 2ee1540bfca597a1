/*
 * Shows an OK-only modal unless a rule switches it off. The caller's ModalIdentity name selects a
 * rule from _rules. If that rule is user-disabled, the method either runs onOk straight away or
 * does nothing. Otherwise it clones _okayPanel under _container, hands it to the hook and makes it
 * visible after a short wait.
 */
using System;
using System.Threading.Tasks;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Modal
{
    public class ModalFactory : MonoBehaviour
    {
        [SerializeField] private ModalRulesDataSource _rules;
        [SerializeField] private ModalPanelOkay       _okayPanel;
        [SerializeField] private Transform            _container;

        public async void ShowOkayModal(ModalIdentity identity, string text, Action onOk, FloatingPanelHook hook)
        {
            var rule = _rules.FindByStringValue(identity.ToString());
            // A missing rule (null) counts as not disabled, so the modal is shown.
            if (rule?.userDisabled.Value is true)
            {
                if (!rule.doActionIfUserDisabled.Value) return;
                onOk.Invoke();
                return;
            }

            var modal = Instantiate(_okayPanel, _container, true);
            modal.gameObject.SetActive(true);
            modal.Init(text, onOk);

            hook.OverridePanel(modal);
            // Visibility is set 100 ms after OverridePanel, not in the same frame.
            await Task.Delay(100);
            modal.PanelVisibility = true;
        }
    }
}
