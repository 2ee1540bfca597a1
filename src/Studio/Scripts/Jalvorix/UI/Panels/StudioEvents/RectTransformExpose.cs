/*
 * Passes this object's RectTransform to inspector listeners when Expose is called, including from
 * the "Expose" context menu entry.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class RectTransformExpose : MonoBehaviour
    {
        [SerializeField] private UnityEventRectTransform _expose;

        [ContextMenu("Expose")]
        public void Expose()
        {
            _expose.Invoke(GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Serializable so the event field can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventRectTransform : UnityEvent<RectTransform>
    {
    }
}
