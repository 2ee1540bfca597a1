/*
 * Watches a ScriptableSource, reports whether it holds elements, and forwards its add and remove
 * notifications as UnityEvents. Emptiness is polled in LateUpdate. When _fireOnce is set it
 * reports on the first frame after enable; after that it reports only when the count crosses
 * between zero and non-zero. The add and remove handlers are attached in Start and removed in
 * OnDestroy, so they keep forwarding while the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class DataSourceBehaviour : MonoBehaviour
    {
        [SerializeField]
        private ScriptableSource _source;
        [SerializeField]
        private UnityEventBool _hasElementsEvent;
        [SerializeField]
        private UnityEvent _onEmpty;
        [SerializeField]
        private UnityEvent _onNotempty;

        [SerializeField]
        private UnityEventString _onValuableAdded;
        [SerializeField]
        private UnityEvent _onItemRemoved;
        [SerializeField]
        private bool _reverse;
        [SerializeField]
        private bool _fireOnce = true;

        private bool _firedOnce;
        private int _previousCount;

        private void OnEnable()
        {
            // With _fireOnce true the flag starts unset, which forces one report on the next
            // LateUpdate. With it false, only transitions are reported.
            _firedOnce = !_fireOnce;
        }

        private void LateUpdate()
        {
            // This is true only when one count is zero and the other is positive: going from 0 to
            // 3 fires, but 2 to 5 does not, and neither does 0 to 0.
            if (!_firedOnce || (Mathf.Min(_source.Count, _previousCount) == 0 && Mathf.Max(_source.Count, _previousCount) > 0))
            {
                // Reverse swaps the meaning: an empty source sends true and runs _onNotempty.
                if (_reverse)
                {
                    _hasElementsEvent.Invoke(_source.Count == 0);
                    if (_source.Count == 0)
                        _onNotempty.Invoke();
                    else
                        _onEmpty.Invoke();
                }
                else
                {
                    _hasElementsEvent.Invoke(_source.Count > 0);
                    if (_source.Count > 0)
                        _onNotempty.Invoke();
                    else
                        _onEmpty.Invoke();
                }

                // This is only updated when an event fires, so it keeps the count from the last
                // reported state.
                _previousCount = _source.Count;
                _firedOnce = true;
            }
        }

        private void Start()
        {
            _source.OnAddValuable += TriggerAddedValuable;
            _source.OnRemoveItem += TriggerRemovedItem;
        }

        private void TriggerAddedValuable(string value)
        {
            _onValuableAdded.Invoke(value);
        }

        private void TriggerRemovedItem()
        {
            _onItemRemoved.Invoke();
        }

        private void OnDestroy()
        {
            _source.OnAddValuable -= TriggerAddedValuable;
            _source.OnRemoveItem -= TriggerRemovedItem;
        }
    }
}
