/*
 * Evaluates a list of conditions every frame and fires each one's event only when its value
 * changes. Each condition remembers the last value it fired. OnEnable marks every condition dirty,
 * so each fires once with its current value after reactivation. Update then fires only on change.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Definitions.Generics.Behaviours
{
    [Serializable]
    public abstract class ConditionalEventBase<T> : IConditionalEvent
    {
        private bool _firedOnce = false;
        protected T _previousValue;
        
        protected abstract T Evaluate();
        
        protected abstract void FireEvent(T value);

        
        /// <summary>
        /// The first call fires unconditionally, and later calls fire only when Equals reports a
        /// change: counts 0, 0, 3 fire false, then nothing, then true.
        /// </summary>
        public void EvaluateAndExecute()
        {
            var value = Evaluate();
            // _previousValue is compared only after a first fire, so its default value is never
            // used for comparison.
            if (!_firedOnce || !_previousValue.Equals(value))
            {
                _firedOnce = true;
                _previousValue = value;
                FireEvent(value);
            }
        }

        /// <summary>
        /// Forces the next EvaluateAndExecute to fire even if the value is unchanged.
        /// </summary>
        public void Dirty()
        {
            this._firedOnce = false;
        }
    }

    [Serializable]
    public class CountableAtLeastOneCondition : ConditionalEventBase<bool>
    {
        [SerializeField] private UnityEventBool _hasElements;
        [SerializeField] private ICountable _countable;
        /// <summary>
        /// True when the countable holds at least one element.
        /// </summary>
        protected override bool Evaluate()
        {
            return _countable.Count > 0;
        }
        
        protected override void FireEvent(bool value)
        {
            _hasElements.Invoke(value);
        }
    }
    
    [System.Serializable]
    public class UnityEventBool : UnityEvent<bool>
    {
        
    }

    public class GenericConditionalEventBehaviour : SerializedMonoBehaviour
    {
        [SerializeField]
        private List<IConditionalEvent> _conditionalEvents;

        private void OnEnable()
        {
            // Dirtying here makes listeners receive the current state again after the object is
            // re-enabled.
            _conditionalEvents.ForeachAct(e => e.Dirty());
        }

        private void Update()
        {
            _conditionalEvents.ForeachAct(e => e.EvaluateAndExecute());
        }
    }
}
