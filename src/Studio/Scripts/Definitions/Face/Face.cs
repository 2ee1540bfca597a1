/*
 * Holds a named set of blend-shape weights and lets that set take part in the hierarchy, selection
 * and drag system. Visibility is not stored on the face. It is read from, and written to, the
 * hierarchy root when that root implements IVisibilityState, and otherwise falls back to visible.
 * Live and playback are one flag seen from two sides, and recording needs both live and forward.
 * faceId serves as the value, the display name and the uid.
 */
using System.Collections.Generic;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;
using HierarchyDataSource = Studio.Scripts.Definitions.DataSourceProvider.HierarchyDataSource;

namespace Studio.Scripts.Definitions.Face
{
    [System.Serializable]
    public class Face : IValuable, ISelectable, IHierarchyElement, IControlDrag, IVisibilityStateReadOnly
    {
        /// <summary>
        /// Three visibility levels: 0 hidden, 1 visible, 2 forward; visibility treats anything
        /// above 0 as shown.
        /// </summary>
        private const int VisibilityNone = 0;
        private const int VisibilityVisible = 1;
        private const int VisibilityForward = 2;

        public string faceId;
        public IFaceFunctionProvider functionProvider;
        public string connectionId;
        private HierarchyDataSource _children;

        public List<FaceAction> actions = new List<FaceAction>();
        public FaceInput rawInput;

        
        /// <summary>
        /// A face whose root has no IVisibilityState is never recordable: forward is then false
        /// even though VisibilityState reports 1.
        /// </summary>
        public virtual bool Recordable => this.IsLive && this.forward;
        public bool forward {
            get => this.HierarchyRoot() is IVisibilityState visible && visible.VisibilityState == VisibilityForward;
            set
            {
                if (this.HierarchyRoot() is IVisibilityState visibility)
                {
                    // Clearing forward drops the root to hidden (0), not to visible (1); with no
                    // IVisibilityState root the setter does nothing.
                    visibility.VisibilityState = (value ? VisibilityForward : VisibilityNone);
                }
            }
        }
        public bool visibility => this.VisibilityState > VisibilityNone;

        /// <summary>
        /// Defaults to visible (1) when the root has no visibility state.
        /// </summary>
        public int VisibilityState => (this.HierarchyRoot() as IVisibilityState)?.VisibilityState ?? VisibilityVisible;

        public bool IsLive { get; set; }

        /// <summary>
        /// Stored only through IsLive, so setting IsPlayback true sets IsLive false and the
        /// reverse.
        /// </summary>
        public bool IsPlayback
        {
            get { return !IsLive; }
            set { IsLive = !value; }
        }

        public virtual bool IsAlive => true;

        /// <summary>
        /// Names not found in actions are ignored without error.
        /// </summary>
        public void SetActionValue(string blendShape, float value)
        {
            var action = GetAction(blendShape);
            if (action != null)
            {
                action.value = value;
            }
        }

        /// <summary>
        /// Linear search returning the first match, so a later action with a duplicate blendShape
        /// is never updated.
        /// </summary>
        private FaceAction GetAction(string blendShape)
        {
            foreach (var action in actions)
            {
                if (action.blendShape == blendShape)
                {
                    return action;
                }
            }

            return null;
        }

        public string AsValue() => faceId;

        public Vector3 SelectablePosition { get; set; }

        public bool ValidSelectable => true;

        /// <summary>
        /// Only live faces can be dragged.
        /// </summary>
        public bool IsDraggable => IsLive;
        public string ElementName => faceId;

        public IHierarchyElement Parent { get; set; }

        /// <summary>
        /// Created lazily as a ScriptableObject instance on first access.
        /// </summary>
        public HierarchyDataSource Children
        {
            get
            {
                if (_children == null)
                {
                    _children = ScriptableObject.CreateInstance<HierarchyDataSource>();
                }

                return _children;
            }
        }

        public void AddChild(IHierarchyElement element) => this.AddChildDefault(element);
        public void RemoveChild(IHierarchyElement element) => this.RemoveChildDefault(element);

        public void ClearChildren() => this.ClearChildrenDefault();

        /// <summary>
        /// The hierarchy never offers children to a face, even though AddChild exists.
        /// </summary>
        public bool AcceptsChild(IHierarchyElement element) => false;

        public bool CanBeChild { get; } = true;
        /// <summary>
        /// Inherits the parent's color and uses light grey when there is no parent.
        /// </summary>
        public Color ElementColor => this.Parent?.ElementColor ?? Colors.LightGrey;
        public string ElementUid => this.faceId;
    }
}
