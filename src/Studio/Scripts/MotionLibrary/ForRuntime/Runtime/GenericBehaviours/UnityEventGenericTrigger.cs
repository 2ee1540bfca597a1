/*
 * Generic form of the change trigger that invokes onChange with the new value of type T. It fires
 * when Changed reports a difference, or on the first evaluation after Dirty, which also calls
 * OnEnable so that subclasses can refresh.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics.Behaviours;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    public abstract class UnityEventGenericTrigger<T, U> : IConditionalEvent where U : UnityEvent<T>
    {
        [SerializeField] protected U onChange;
        [ReadOnly][SerializeField] private T _previousValue;

        /// <summary>
        /// Starts false, so without a Dirty call the first value is compared with default(T).
        /// </summary>
        private bool _firstTime;

        protected abstract T GetValue();

        public void Dirty()
        {
            _firstTime = true;
            OnEnable();
        }
        
        public void EvaluateAndExecute()
        {
            var newValue = GetValue();

            if (!_firstTime && !Changed(_previousValue, newValue)) return;
            
            _firstTime = false;
            _previousValue = newValue;
            TriggerInternal(newValue);
        }

        protected virtual void OnEnable()
        {
            
        }

        private void TriggerInternal(T value)
        {
            onChange.Invoke(value);
        }

        protected virtual bool Changed(T previousValue, T newValue)
        {
            // Two nulls count as unchanged. Exactly one null counts as a change. Otherwise Equals
            // decides, which for reference types without an override means reference identity.
            if (newValue == null && previousValue == null) return false;
            if (newValue == null) return true;
            if (previousValue == null) return true;
            
            return !newValue.Equals(previousValue);
        }
    }
}
