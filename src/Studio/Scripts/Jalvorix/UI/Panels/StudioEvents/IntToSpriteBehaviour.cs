/*
 * Looks up the sprite stored under an int and raises _onTrigger with it, or with _fallbackSprite
 * when the key is absent or the catalog is null. Every call raises _onTrigger, even when the
 * fallback is null.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class IntToSpriteBehaviour : SerializedMonoBehaviour
    {
        [SerializeField]
        private Dictionary<int, Sprite> _spriteCatalog = new Dictionary<int, Sprite>();

        [SerializeField]
        private Sprite _fallbackSprite;

        [SerializeField]
        private UnityEventSprite _onTrigger;
        

        public void Trigger(int state)
        {
            if (_spriteCatalog != null &&
                _spriteCatalog.TryGetValue(state, out var sprite))
                _onTrigger.Invoke(sprite);
            else
                _onTrigger.Invoke(_fallbackSprite);
        }
    }

    /// <summary>
    /// Concrete serializable subclass so a Sprite event can be shown and wired in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventSprite : UnityEngine.Events.UnityEvent<Sprite>
    {
    }
}
