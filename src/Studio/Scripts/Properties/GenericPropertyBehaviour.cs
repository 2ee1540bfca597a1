/*
 * Lets the Inspector choose the conversion type through a serialized field instead of each
 * subclass fixing it.
 */
using UnityEngine;

namespace Studio.Scripts.Properties
{
    public abstract class GenericPropertyBehaviour : PropertyBehaviour
    {
        [SerializeField]
        private PropertyType _conversion;
        protected override PropertyType Conversion
        {
            get {return _conversion;}
        }
    }
}
