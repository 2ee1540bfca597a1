/*
 * A hierarchy row bound to a RowElementWrapper. On start it hands the wrapper's children to a
 * child HierarchyChildrenList. It then injects the element into the IHierarchyRow sub-views under
 * its first child transform that accept it, and delegates icon, hover, naming, selection and
 * saving to the last of them. It is also a drop target that adds a dropped row's element as a
 * child. Each LateUpdate refreshes its buttons and drives the expanded state held by a
 * BoolVariableProvider found among its parents.
 */
using System;
using JetBrains.Annotations;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Definitions.Variables.Provider;
using Studio.Scripts.Jalvorix;
using Studio.Scripts.Jalvorix.UI.Panels.StudioEvents;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Hierarchy {
    /// <summary>
    /// OnEntryStart asks each candidate sub-view through Accepts whether it handles the element,
    /// and injects the element into those that do.
    /// </summary>
    public interface IHierarchyRow : IHaveSerializedProperty, IHaveSelectable {
        bool Accepts(IHierarchyElement element);
        void Inject(IAmHierarchyRow row, IHierarchyElement element);
        Sprite GetSprite();
        void TriggerMouseEnter();
        void TriggerMouseExit();

        string GetElementName();
        void SetElementName(string value);
        bool CanEditName();
    }

    public interface IAmHierarchyRow {
        bool Expanded { get; }
    }

    public class HierarchyWrapperRowEntry : DataViewEntry<RowElementWrapper>, IHandleDrop, IControlDrag, IHaveSerializedProperty, IHaveSelectable, IHaveHierarchyElement, IAmHierarchyRow {
        [Serializable]
        public struct UI {
            public Image icon;
            public GameObject expandIcon;
            public GameObject removeFromParentButton;
            public GameObject removeButton;
        }

        private IHierarchyRow _subView;
        [SerializeField]
        private UI _ui;

        public bool expandOnlyRoots = true;
        
        /// <summary>
        /// Reads the field rather than ExpandedProvider, so it relies on OnEntryStart or
        /// ExpandedProvider having set _expanded first.
        /// </summary>
        public bool Expanded => _expanded.Value.Value;
        /// <summary>
        /// Children count seen on the previous LateUpdate, with a null list counted as 0. A root is
        /// auto-expanded only when this was 0 and children now exist.
        /// </summary>
        private int _previousChildrenCount;
        
        private Sprite GetSprite() {
            return _subView?.GetSprite();
        }

        private BoolVariableProvider _expanded;
        /// <summary>
        /// Finds the provider lazily if OnEntryStart has not yet assigned it.
        /// </summary>
        private BoolVariableProvider ExpandedProvider {
            get {
                if (!_expanded)
                    _expanded = this.GetComponentInParentPerformance<BoolVariableProvider>();
                return _expanded;
            }
        }

        protected override void OnEntryStart() {
            var list = this.GetComponentInChildrenPerformance<HierarchyChildrenList>();
            list.HierarchySource = Value.Children;

            var child = transform.GetChild(0);

            // Every accepting row is injected, but _subView ends up holding the last accepting one
            // in child order.
            for (var i = 0; i < child.childCount; ++i) {
                var row = child.GetChild(i).GetComponentPerformance<IHierarchyRow>();
                    
                if (row == null)
                    continue;
                
                if (row.Accepts(Value.Element)) {
                    row.Inject(this, Value.Element);
                    
                    _subView = row;
                }
            }
            
            _expanded = this.GetComponentInParentPerformance<BoolVariableProvider>();
        }

        /// <summary>
        /// True only when the dragged object has a HierarchyWrapperRowEntry whose element this
        /// row's wrapper accepts as a child. A null Value gives false.
        /// </summary>
        public bool AllowDrop(GameObject gameObject) {
            var entry = gameObject.GetComponentPerformance<HierarchyWrapperRowEntry>();
            
            return !(entry is null) && Value?.AcceptsChild(entry.Value.Element) == true;
        }
        
        public void PrepareForDrop(GameObject gameObject) {
            Debug.Log($"Preparing for drop...");
        }

        public void StopPrepareForDrop(GameObject gameObject) { }

        /// <summary>
        /// Adds the dropped row's element as a child of this wrapper. An object without a
        /// HierarchyWrapperRowEntry is ignored.
        /// </summary>
        public void HandleDrop(GameObject gameObject) {
            var entry = gameObject.GetComponentPerformance<HierarchyWrapperRowEntry>();

            if (!(entry is null)) {
                Value.AddChild(entry.Value.Element);
            }
        }

        public bool IsDraggable => Value.IsDraggable;
        public object Property => this;

        public void SaveProperty() {
            _subView.SaveProperty();
        }

        protected override void LateUpdatePerformance() {
            if (Value == null)
                return;
            
            _ui.icon.sprite = GetSprite();
            // The expand arrow appears only on roots (elements that cannot be children) that have
            // at least one child.
            _ui.expandIcon.SetActive(Value.Children != null && Value.Children.Count > 0 && !Value.CanBeChild);
            _ui.removeFromParentButton.SetActive(Value.Parent != null);
            _ui.removeButton.SetActive(Value.IsDraggable);
            
            // Child-capable rows are expanded exactly when they have at least one child.
            if (Value.CanBeChild) {
                if (Value.Children != null && Value.Children.Count > 0) {
                    ExpandedProvider.SetTrue();
                }
                else {
                    ExpandedProvider.SetFalse();
                }
            }
            else {
                // Toggle rather than set: collapses a root that emptied while expanded. A null
                // Children list keeps the row collapsed.
                if (Value.Children == null) {
                    ExpandedProvider.SetFalse();
                }
                else if (Value.Children.Count == 0 && ExpandedProvider.Value.Value) {
                    ExpandedProvider.Toggle();
                }
                else if (Value.Children.Count > 0 && _previousChildrenCount == 0 && !ExpandedProvider.Value.Value) {
                    ExpandedProvider.Toggle();
                }
            }

            _previousChildrenCount = Value.Children == null ? 0 : Value.Children.Count;
        }

        /// <summary>
        /// Expects a parent; the remove-from-parent button is shown only when Value.Parent is
        /// non-null.
        /// </summary>
        public void RemoveFromParent() {
            Debug.Log($"unparenting...");
            
            Value.Parent.RemoveChild(Value.Element);
        }

        public void TriggerMouseEnter() {
            _subView?.TriggerMouseEnter();
        }

        public void TriggerMouseExit() {
            _subView?.TriggerMouseExit();
        }

        public ISelectable Selectable => _subView?.Selectable;
        public IHierarchyElement HierarchyElement => Value;
        /// <summary>
        /// True for a draggable element that can be a child but has no parent yet.
        /// </summary>
        [UsedImplicitly]
        public bool NeedsPairing => Value != null && Value.IsDraggable && Value.CanBeChild && Value.Parent == null;
        /// <summary>
        /// Reads and writes go straight to the sub-view, so a row whose element no sub-view
        /// accepted cannot serve them.
        /// </summary>
        [UsedImplicitly]
        public string EditableName {
            get => _subView.GetElementName();
            set => _subView.SetElementName(value);
        }

        [UsedImplicitly]
        public bool IsNameEditable => _subView.CanEditName();

        /// <summary>
        /// Both explicit interface members return this component's own GameObject.
        /// </summary>
        GameObject IHandleDrop.gameObject => gameObject;
        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
