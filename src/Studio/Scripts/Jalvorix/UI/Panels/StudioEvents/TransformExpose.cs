/*
 * Passes this object's Transform to _expose listeners from Expose or from the "Expose Transform"
 * context menu entry.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class TransformExpose : MonoBehaviour
    {
        [SerializeField] private UnityEventTransform _expose;

        [ContextMenu("Expose Transform")]
        public void Expose()
        {
            _expose.Invoke(transform);
        }
    }

    /// <summary>
    /// Serializable Transform event type, so the _expose field is editable in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventTransform : UnityEvent<Transform>
    {
    }
}
