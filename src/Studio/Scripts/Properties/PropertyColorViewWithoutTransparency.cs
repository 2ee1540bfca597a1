/*
 * Applies only the red, green and blue of the Color property to the Graphic on this object each
 * LateUpdate.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class PropertyColorViewWithoutTransparency : PropertyBehaviour
    {
        private Graphic _graphic;

        private void Start()
        {
            _graphic = this.GetComponentPerformance<Graphic>();
        }

        private void LateUpdate()
        {
            var color = GetPropertyAs<Color>();
            // The graphic's current alpha is kept, so transparency set elsewhere survives each
            // frame.
            color.a = _graphic.color.a;
            _graphic.color = color;
        }
        
        protected override string GetStringValue()
        {
            return "";
        }
        
        protected override PropertyType Conversion { get; } = PropertyType.Color;
    }
}
