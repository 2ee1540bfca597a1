/*
 * Turns membership of this object's ISelectable in a shared DataSourceSelectable into OnSelected
 * and OnDeselected events. The ISelectable is read through an IHaveSelectable found on this object
 * or a parent. AddSelectable and RemoveSelectable change the shared list. The list's add and
 * remove events invoke this object's UnityEvents only when the item is its own selectable.
 * LateUpdate re-subscribes the handlers when needed. It also re-checks membership whenever the
 * resolved selectable changes, so the events match the list even if it changed while no handlers
 * were attached.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;


namespace Jalvorix.Smartsuit.Studio
{
  
    public class SelectableBehaviour : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("selectables")] [SerializeField]private DataSourceSelectable _selectables;

        private IHaveSelectable _selectable;

        private ISelectable Selectable
        {
            get
            {
                // Only the provider is cached, and the lookup is retried on each access until one
                // is found; the ISelectable itself is re-read every time, so a replaced selectable
                // is noticed.
                if (_selectable == null)
                {
                    _selectable = this.GetComponentInParentPerformance<IHaveSelectable>();
                }

                return _selectable?.Selectable;
            }
        }
        
        private ISelectable _currentSelectable;
        /// <summary>
        /// While false, the next LateUpdate re-runs TriggerItemChange even if the selectable has
        /// not changed.
        /// </summary>
        private bool _triggeredOnce = false;
        private bool _previouslySelected;
        public UnityEvent OnSelected;
        public UnityEvent OnDeselected;
        
        
        public bool debug;
        

        protected void Start()
        {
            BehaviourStarted();
        }

        /// <summary>
        /// Subclass hook run from Start.
        /// </summary>
        protected virtual void BehaviourStarted()
        {

        }

        public void AddSelectable()
        {
            var selectable = Selectable;
            if (selectable != null)
            {
                // AddIfNotExist keeps the shared list from holding the same selectable twice.
                _selectables.AddIfNotExist(selectable);
            }
        }

        public void RemoveSelectable()
        {
            _selectables.Remove(Selectable);
        }

        private bool _registeredEvents = false;
     

        void OnEnable()
        {
            // Prevents subscribing the handlers twice when OnEnable is also called from
            // LateUpdate.
            if (_registeredEvents)
            {
                return;
            }
            TriggerItemChange();
            // The reset makes the first LateUpdate evaluate membership again, after Start has let
            // subclasses add listeners.
            _triggeredOnce = false;
            
            _selectables.OnAddItem += TriggerAddItem;
            _selectables.OnRemoveItem += TriggerRemoveItem;
            
            _registeredEvents = true;
        }

        void OnDisable()
        {
            if (!_registeredEvents)
            {
                return;
            }
            _selectables.OnAddItem -= TriggerAddItem;
            _selectables.OnRemoveItem -= TriggerRemoveItem;
            _registeredEvents = false;
        }
        
        void LateUpdate()
        {
            if (!_registeredEvents)
            {
                OnEnable();
            }
            var selectable = Selectable;
            // Skips work once evaluated as long as the resolved selectable is the same one as last
            // time.
            if (_triggeredOnce && selectable == _currentSelectable)
            {
                return;
            }

            _triggeredOnce = true;
            TriggerItemChange();
        }

        private void TriggerItemChange()
        {
            
            var selectable = Selectable;
            // Fires whichever event matches the current membership, so listeners reflect the
            // list's state rather than a single change.
            if (_selectables.Contains(selectable))
            {
                TriggerAddItem(selectable);
            }
            else
            {
                TriggerRemoveItem(selectable);
            }

            _currentSelectable = selectable;
        }

        private void TriggerAddItem(ISelectable item)
        {
            if(debug && _selectables.Count > 0)
                Debug.Log("Selectable added: " + Selectable.ElementUid + " - " + item.ElementUid + " === " + (item == Selectable));
            // With interface-typed operands, == compares references, so only this exact selectable
            // instance raises the event.
            if (item == Selectable)
            {
                OnSelected.Invoke();
            }
        }
        
        private void TriggerRemoveItem(ISelectable item)
        {
            if (item == Selectable)
            {
                OnDeselected.Invoke();
            }
        }
 

      
    }
}
