/*
 * Int version of PropertyEventGeneric that sends each changed int to _onValue. The baseline stays
 * the default 0, so a first read of 0 fires only while _firedOnce is false.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventInt : UnityEvent<int> {}

    public class PropertyEventIntBehaviour : PropertyEventGeneric<int, UnityEventInt>
    {
        [SerializeField] private UnityEventInt _onValue;

        protected override PropertyType Conversion { get; }

        protected override void TriggerEvent(int value)
        {
            _onValue.Invoke(value);
        }
    }
}
