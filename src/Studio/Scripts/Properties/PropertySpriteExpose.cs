/*
 * Raises _onSprite with the Sprite found at the path whenever it differs from the last one seen,
 * checking at Start and every LateUpdate.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Studio.Scripts.Properties
{
    [System.Serializable]
    public class UnityEventSprite : UnityEvent<Sprite>
    {
        
    }
    public class PropertySpriteExpose : PropertyBehaviour
    {
        protected override PropertyType Conversion { get; } = PropertyType.Object;

        [SerializeField]
        private UnityEventSprite _onSprite;

        private Sprite _previous;

        private void Start()
        {
            TriggerIfDifferent(GetPropertyAs<Sprite>());

        }
        private void LateUpdate()
        {
            TriggerIfDifferent(GetPropertyAs<Sprite>());
        }

        private void TriggerIfDifferent(Sprite newSprite)
        {
            // Unity's == is used, so a destroyed sprite equals null; since _previous starts null,
            // a path that stays null never fires the event.
            if (_previous == newSprite)
            {
                return;
            }
            
            _previous = newSprite;
           
            _onSprite.Invoke(newSprite);
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
