/*
 * Mirrors the visibility of one floating panel, chosen by _identity, into a BoolVariable created
 * at Awake, and opens, closes or toggles that panel when DoIt is called. LateUpdate re-reads the
 * visibility each frame and reports false when no panel with that identity is found. DoIt does
 * nothing while _allow is false.
 */
using Studio.Scripts.Definitions.Variables;
using Studio.Scripts.Definitions.Variables.Provider;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public class FloatingPanelOpenAction : MonoBehaviour, IProvideVariable
    {
        /// <summary>
        /// Created in Awake, so anything reading it through IProvideVariable before then gets null.
        /// </summary>
        public BoolVariable Value { get; private set; }

        [SerializeField]
        private BoolReference _allow = new BoolReference { constantValue = true };

        /// <summary>
        /// Keeps values that were saved under the old field name when the object is loaded.
        /// </summary>
        [FormerlySerializedAs("identity")]
        [SerializeField]
        private FloatingPanelIdentity _identity;

        public enum FloatingPanelAction
        {
            OPEN,
            CLOSE,
            TOGGLE
        }

        [FormerlySerializedAs("action")]
        [SerializeField]
        private FloatingPanelAction _action;

        //--------------------------------------------------------------------------------------------------------------

        private void Awake()
        {
            Value = ScriptableObject.CreateInstance<BoolVariable>();
            var panel = FloatingPanel.Get(_identity);
            if (panel)
            {
                Value.Value = panel.PanelVisibility;
            }
        }

        private void LateUpdate()
        {
            var panel = FloatingPanel.Get(_identity);
            if (panel)
            {
                Value.Value = panel.PanelVisibility;
            }
            else
            {
                Value.Value = false;
            }
        }

        public void DoIt()
        {
            if (!(bool)_allow)
            {
                return;
            }
            
            var panel = FloatingPanel.Get(_identity);
            switch (_action)
            {
                case FloatingPanelAction.OPEN:
                    panel.PanelVisibility = true;
                    // Only opening calls BringToTop; closing and toggling leave the panel order
                    // alone.
                    panel.BringToTop();
                    break;
                case FloatingPanelAction.CLOSE:
                    panel.PanelVisibility = false;
                    break;
                case FloatingPanelAction.TOGGLE:
                    panel.PanelVisibility = !panel.PanelVisibility;
                    break;
            }
        }
    }
}
