/*
 * Turns changes in the item count of a ValuableGenericInstancer's data source into UnityEvents.
 * OnEnable can report whether any items exist. Start subscribes Source_OnChanged and OnDestroy
 * unsubscribes it. Each change compares the new count with lastItemCount to raise the empty,
 * not-empty, added and removed events.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Generics.Behaviours;
using UnityEngine;
using UnityEngine.Events;
namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class InstancerEventBehaviour : MonoBehaviour
    {
        [SerializeField]
        private ValuableGenericInstancer _Instancer;
        [SerializeField]
        private bool _CheckOnEnable = true;
        [SerializeField]
        private UnityEventBool _hasElementsEvent;

        [Header("Directly Hooked to DataSource")]
        [SerializeField]
        private UnityEvent _onBacameEmpty;
        [SerializeField]
        private UnityEvent _onBecameNotempty;
        [SerializeField]
        private UnityEvent _onValuableAdded;
        [SerializeField]
        private UnityEvent _onItemRemoved;

        private IChangeableDataSourceGeneric _source => _Instancer?.GetDataSource();
        /// <summary>
        /// This is 0 when no instancer or data source is set, so the events then treat the list as
        /// empty.
        /// </summary>
        private int _itemCount => _source?.DataListGeneric.Count ?? 0;
        private void OnEnable()
        {
            if (_CheckOnEnable)
            {
                CheckHasElements();
            }
        }
        public void CheckHasElements()
        {
            _hasElementsEvent?.Invoke(_itemCount > 0);

        }
        /// <summary>
        /// Starts at 0, so the first change that finds items fires the not-empty and added events,
        /// even if those items existed before Start.
        /// </summary>
        private int lastItemCount = 0;
        private void Start()
        {
            _source?.RegisterOnChange(Source_OnChanged);
        }

        private void Source_OnChanged()
        {
            if (_itemCount == 0)
            {
                //Previsouly had elements no longer have. Empty!
                _onBacameEmpty?.Invoke();
            }
            else if (_itemCount > 0 && lastItemCount == 0)
            {
                //Previsouly had no elements now have. Not empty!
                _onBecameNotempty?.Invoke();
            }
            // This check runs independently of the one above: 0 to 3 fires not-empty and added, 3
            // to 1 fires removed, and 1 to 0 fires empty and removed.
            if (_itemCount > lastItemCount)
            {
                _onValuableAdded?.Invoke();
            }
            else if (_itemCount < lastItemCount)
            {
                _onItemRemoved?.Invoke();
            }
            lastItemCount = _itemCount;
        }

        private void OnDestroy()
        {
            _source?.UnregisterOnChange(Source_OnChanged);
        }
    }
}
