/*
 * Sends the color set in the inspector to _onColor listeners on each SetColor call.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class SetColorBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEventColor _onColor;
        [SerializeField] private Color _color;

        public void SetColor()
        {
            _onColor.Invoke(_color);
        }
    }

    /// <summary>
    /// Serializable Color event type, so the _onColor field shows in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventColor : UnityEvent<Color>
    {
    }
}
