/*
 * Reacts to drag starts from any DragAndDropUIBehaviour by asking its nearest parent IHandleDrop
 * whether the dragged source would be accepted. While enabled it listens to the static start and
 * end events; an accepted start raises _onAcceptsSource and is remembered, and the matching end
 * raises _onFinished. Disabling unsubscribes and then runs the end path, so a target turned off
 * mid-drag still raises _onFinished.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class DropBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _onAcceptsSource;

        [SerializeField]
        private UnityEvent _onFinished;

        [SerializeField]
        private bool _debug;

        /// <summary>
        /// Set only after an accepted start, so _onFinished fires once for each _onAcceptsSource
        /// and never on its own.
        /// </summary>
        private bool _accepts;

        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        private IHandleDrop Handler => this.GetComponentInParentPerformance<IHandleDrop>();

        private void OnEnable()
        {
            DragAndDropUIBehaviour.OnDragStartWithSource.AddListener(DragStart);
            DragAndDropUIBehaviour.OnDragEndWithSource.AddListener(DragEnd);
        }

        private void OnDisable()
        {
            DragAndDropUIBehaviour.OnDragStartWithSource.RemoveListener(DragStart);
            DragAndDropUIBehaviour.OnDragEndWithSource.RemoveListener(DragEnd);

            DragEnd(null);
        }

        private void DragStart(GameObject source)
        {
            if (_debug)
                Debug.Log($"drag started and accepted: {Handler?.AllowDrop(source) ?? false}");

            if (!(Handler?.AllowDrop(source) ?? false)) return;

            _accepts = true;
            _onAcceptsSource.Invoke();
        }

        private void DragEnd(GameObject source)
        {
            if (!_accepts) return;
            _accepts = false;
            _onFinished.Invoke();
        }
    }
}
