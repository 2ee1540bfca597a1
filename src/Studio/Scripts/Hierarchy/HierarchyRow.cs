/*
 * Generic base for hierarchy rows that each display one element type T. A row is activated through
 * Inject, which checks the element's type and keeps the owning hierarchy row for subclasses. It
 * then initialises the entry and starts it. Name editing and property saving do nothing by
 * default, and row types that support them override these methods.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Hierarchy
{
    public abstract class HierarchyRow<T> : DataViewEntry<T>, IHierarchyRow, IHaveSerializedProperty, IHaveSelectable where T : IHierarchyElement, ISelectable
    {
        [SerializeField]
        private UnityEvent _mouseEnter;

        [SerializeField]
        private UnityEvent _mouseExit;

        protected IAmHierarchyRow row;

        public abstract Sprite GetSprite();

        public bool Accepts(IHierarchyElement element)
        {
            return element is T;
        }

        public void TriggerMouseEnter()
        {
            _mouseEnter.Invoke();
        }

        public void TriggerMouseExit()
        {
            _mouseExit.Invoke();
        }

        public virtual string GetElementName()
        {
            return Value.ElementName;
        }

        public virtual void SetElementName(string value)
        {
        }

        public virtual bool CanEditName()
        {
            return false;
        }

        public void Inject(IAmHierarchyRow inRow, IHierarchyElement element)
        {
            // An element of another type is ignored, so Inject can be offered to every row and
            // only the matching one becomes active.
            if (!Accepts(element))
            {
                return;
            }
            
            row = inRow;
            gameObject.SetActive(true);
            Init(0, (T) element);
            this.OnEntryStart();
        }

        public object Property => this;

        public virtual void SaveProperty()
        {
        }
        

        GameObject IHaveSerializedProperty.gameObject => gameObject;

        public ISelectable Selectable => Value;
    }
}
