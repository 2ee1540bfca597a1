/*
 * Colors the Graphic on this object with the Color property at the path every LateUpdate; it only
 * reads, and a null value gives transparent black.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class PropertyColorView : PropertyBehaviour
    {
        private Graphic _graphic;

        private void Start()
        {
            _graphic = this.GetComponentPerformance<Graphic>();
        }

        private void LateUpdate()
        {
            _graphic.color = GetPropertyAs<Color>();
        }
        
        protected override string GetStringValue()
        {
            return "";
        }
        
        protected override PropertyType Conversion { get; } = PropertyType.Color;
    }
}
