/*
 * Keeps an int-state input and an int property in step, writing on each input change, then raising
 * onApply, and pushing the property into the input every LateUpdate. Conversion has no
 * initializer, so it holds PropertyType's default value, which decides how the State text is
 * parsed.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class PropertyToggleInt : PropertyBehaviour
    {
        private IInputIntState _inputField;
        [SerializeField]
        private UnityEvent onApply;


        protected override string GetStringValue()
        {
            return _inputField.State.ToString();
        }

        protected override PropertyType Conversion { get;  }


        private void Start()
        {
            _inputField = this.GetComponentPerformance<IInputIntState>();

            _inputField.OnValueChangedEvent.AddListener(ApplyToProperty);

            ApplyPropertyToInput();
        }

        private void ApplyToProperty(int val)
        {
            // Logs the parent's name on every write.
            Debug.Log("Apply to property!! " + transform.parent.name);
            ApplyToProperty();
            onApply.Invoke();
        }
        

        private void LateUpdate()
        {
            ApplyPropertyToInput();
        }

        private void ApplyPropertyToInput()
        {
           
            _inputField.SilentState = GetPropertyAs<int>();
        }
    }
}
