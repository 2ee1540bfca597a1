/*
 * Sends the bound property, read as StudioData, to _onValue each time PropertyEventGeneric detects
 * a change, and logs diagnostics first.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Properties;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventStudioData : UnityEvent<StudioData> {}

    public class PropertyDataSourceExposeBehaviour : PropertyEventGeneric<StudioData, UnityEventStudioData>
    {
        [SerializeField] private UnityEventStudioData _onValue;

        protected override void TriggerEvent(StudioData value)
        {
            _onValue.Invoke(value);
        }

        /// <summary>
        /// Runs just before TriggerEvent on each change and logs whether a value arrived. For a
        /// non-null value it also logs Count after casting to ScriptableSource, and that cast
        /// throws if the value is some other StudioData type.
        /// </summary>
        protected override void Callback(StudioData frameItem)
        {
            Debug.Log($"Callback for data source expose: {frameItem != null}");
            if (frameItem)
            {
                var source = (ScriptableSource)frameItem;
                Debug.Log(source.Count);  
            }
        }

        protected override PropertyType Conversion { get; } = PropertyType.AnimationCurve;

    }
}
