/*
 * Texture2D version of PropertyEventGeneric that forwards the property's texture to _onValue. Only
 * switching to another texture object counts as a change; edits made inside the same texture do
 * not.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    [System.Serializable]
    public class UnityEventTexture : UnityEvent<Texture2D> { }

    public class PropertyEventTextureBehaviour : PropertyEventGeneric<Texture2D, UnityEventTexture>
    {
        [SerializeField] private UnityEventTexture _onValue;

        protected override void TriggerEvent(Texture2D value)
        {
            _onValue.Invoke(value);
        }
        
        protected override PropertyType Conversion { get; } = PropertyType.Texture2D;
    }
}
