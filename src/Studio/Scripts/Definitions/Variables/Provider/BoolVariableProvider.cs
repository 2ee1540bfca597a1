/*
 * Exposes a BoolVariable through its base class and forwards its OnChange values to inspector
 * events: true invokes _onTrue and false invokes _onFalse. Toggle, SetTrue and SetFalse write to
 * the variable. CreateVariable reuses the current one unless _alwaysCreateNewInstance is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Definitions.Variables.Provider
{
    public class BoolVariableProvider : BoolVariableProviderBase
    {
        [SerializeField]
        private UnityEvent _onTrue;
        
        [SerializeField]
        private UnityEvent _onFalse;

        [SerializeField]
        private BoolReference _defaultValue;

        [SerializeField]
        private bool _alwaysCreateNewInstance;

        private void Start()
        {
            // The listener is added in Start, so changes made earlier do not reach the local
            // events.
            Value.OnChange.AddListener(TriggerLocalEvents);
        }

        void TriggerLocalEvents(bool value)
        {
            if (value)
            {
                _onTrue.Invoke();
            }
            else
            {
                _onFalse.Invoke();
            }
        }
        public override void Toggle()
        {
            Value.Toggle();
        }

        protected override BoolVariable CreateVariable()
        {
            return !_alwaysCreateNewInstance && Value != null ? Value : ScriptableObject.CreateInstance<BoolVariable>();
        }

        protected override bool DefaultValue => _defaultValue;


        public void SetTrue()
        {
            Value.Value = true;
        }

        public void SetFalse()
        {
            Value.Value = false;
        }
    }
}
