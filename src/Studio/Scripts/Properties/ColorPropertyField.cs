/*
 * Reports one channel of the color on the nearest parent Image as a float string, choosing the
 * channel from the last character of the property path. It has no per-frame update, so it only
 * supplies text when ApplyToProperty is called.
 */
using System.Globalization;
using Studio.Scripts.Definitions.Performance;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
    public class ColorPropertyField : PropertyBehaviour
    {
        private Image _image;

        protected override string GetStringValue()
        {
	        // For example a path ending in ".g" yields the green channel; any other last character
	        // yields "0".
	        switch (PropertyPath.LastChar())
	        {
		        case 'r': return _image.color.r.ToString(CultureInfo.InvariantCulture);
		        case 'g': return _image.color.g.ToString(CultureInfo.InvariantCulture);
		        case 'b': return _image.color.b.ToString(CultureInfo.InvariantCulture);
		        case 'a': return _image.color.a.ToString(CultureInfo.InvariantCulture);
		        default: return "0";
	        }
        }

        protected override PropertyType Conversion
        {
            get {return PropertyType.Float;}
        }

        private void Start()
        {
	        _image = this.GetComponentInParentPerformance<Image>();
        }
    }
}
