/*
 * Reads the bound property as a bool only when Expose is called and passes it to _expose, with no
 * per-frame polling; the empty GetStringValue means it offers no text form.
 */
using Studio.Scripts.Definitions.Generics.Behaviours;
using Studio.Scripts.Properties;
using UnityEngine;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class PropertyBoolExpose : PropertyBehaviour
    {
        [SerializeField] private UnityEventBool _expose;
        
        protected override string GetStringValue()
        {
            return "";
        }

        protected override PropertyType Conversion { get; } = PropertyType.Bool;

        public void Expose()
        {
            _expose.Invoke(GetPropertyAs<bool>());
        }
    }
}
