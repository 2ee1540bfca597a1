/*
 * Base for behaviours that read a property as T each LateUpdate and raise an event only when the
 * value changes. OnEnable sets whether the first read counts as already sent, and Start seeds
 * _previousValue from DefaultPreviousValue. ExposeInternal then calls Callback and TriggerEvent
 * for a new value and stores it. Expose clears the flag to force one event.
 */
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Properties;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public abstract class PropertyEventGeneric<T, H> : PropertyBehaviour
    {
        private T _currentValue;
        [Studio.Scripts.Definitions.Attributes.ReadOnly][SerializeField] private T _previousValue;
        /// <summary>
        /// When true, enabling marks the current state as already sent, so only a value that
        /// differs from _previousValue fires.
        /// </summary>
        [SerializeField] private bool _preventFireOnEnable;
        private bool _firedOnce = false;

        protected abstract void TriggerEvent(T value);

        protected virtual T DefaultPreviousValue()
        {
            return default;
        }

        protected void OnEnable()
        {
            _firedOnce = _preventFireOnEnable;
        }

        protected void Start()
        {
            _previousValue = DefaultPreviousValue();
        }

        protected void LateUpdate()
        {
            Performance.Measure("proprety.eventgeneric.lateupdate", ExposeInternal);
        }

        [ContextMenu("Expose")]
        [Button("Trigger event")]
        public void Expose()
        {
            _firedOnce = false;
            ExposeInternal();
        }
        
        private void ExposeInternal()
        {
            if(!enabled)
                return;
            
            _currentValue = GetPropertyAs<T>();

            // Two nulls in a row count as no change. For a non-nullable value type this test is
            // always false, so the Equals check below decides.
            if (_firedOnce && _currentValue == null && _previousValue == null)
                return;
            if (_firedOnce && _currentValue != null && _currentValue.Equals(_previousValue))
                return;
            
            Callback(_currentValue);
            TriggerEvent(_currentValue);

            _firedOnce = true;
            _previousValue = _currentValue;
        }

        protected virtual void Callback(T frameItem)
        {
            return;
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
