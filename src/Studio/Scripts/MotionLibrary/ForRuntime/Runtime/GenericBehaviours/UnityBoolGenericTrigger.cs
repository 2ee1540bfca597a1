/*
 * Base for conditions that compute a bool and invoke _onTrue or _onFalse only when that value
 * changes, or on the first evaluation after Dirty. Dirty also calls OnEnable so that subclasses
 * can reload the state that GetValue reads.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics.Behaviours;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    [Serializable]
    public abstract class UnityBoolGenericTrigger : IConditionalEvent
    {
        [SerializeField] protected UnityEvent _onTrue;
        [SerializeField] protected UnityEvent _onFalse;
        [ReadOnly][SerializeField] private bool _previousValue;

        /// <summary>
        /// Starts false, so before any Dirty call the first result is compared with the default
        /// false. A first GetValue of false then fires nothing.
        /// </summary>
        private bool _firstTime;

        protected abstract bool GetValue();

        public void Dirty()
        {
            _firstTime = true;
            OnEnable();
        }
        
        public void EvaluateAndExecute()
        {
            var newValue = GetValue();
            
            // Skips unless Dirty forced this evaluation or Changed reports a difference from the
            // stored value.
            if (!_firstTime && !Changed(_previousValue, newValue)) return;
            
            _firstTime = false;
            _previousValue = newValue;
            TriggerInternal(newValue);
        }

        protected virtual void OnEnable()
        {
            
        }

        private void TriggerInternal(bool value)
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

        /// <summary>
        /// Overridable comparison that decides whether a new value counts as a change.
        /// </summary>
        protected virtual bool Changed(bool previousValue, bool newValue)
        {
            return previousValue != newValue;
        }
    }
}
