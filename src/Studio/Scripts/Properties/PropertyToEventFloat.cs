/*
 * Each LateUpdate reads the float property and passes it to onFrame; the stored value must be a
 * boxed float or the cast throws.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties
{

    public class PropertyToEventFloat : PropertyBehaviour
    {
        [SerializeField]
        private UnityEventFloat onFrame;
        protected override PropertyType Conversion { get; } = PropertyType.Float;
        protected override string GetStringValue()
        {
            return "";
        }

        private void LateUpdate()
        {
            onFrame.Invoke(GetPropertyAs<float>());
        }
    }
}
