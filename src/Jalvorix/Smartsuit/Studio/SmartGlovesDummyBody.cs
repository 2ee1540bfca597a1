/*
 * Stands in for a body next to gloves in the hierarchy. It has a fixed name, hands bone lookups to
 * skeletonRig, and uses the transform named CameraFPV in boneHierarchy as its selection point and
 * view direction. Its visibility follows the hierarchy root above it whenever that root's state is
 * not 2, and otherwise its own field. Live status comes from the parent.
 */
using System;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public partial class SmartGlovesDummyBody : INameable, ILabelInfo, IValuable, ISelectable,
        IHierarchyElement, IControlDrag, Ghosting,IVisibilityState,IVisibilityStateReadOnly, IFocusable,IHaveBones
    {
        public TransformHierarchy boneHierarchy;
        public IHaveBones skeletonRig;
        
        private const string CameraFPVTransformName = "CameraFPV";

        private HierarchyDataSource _children;

        public string Name => "GlovesBody";

        public string LabelText => Name;

        /// <summary>
        /// Without a boneHierarchy, the point defaults to 1.5 units above the origin.
        /// </summary>
        public Vector3 SelectablePosition => boneHierarchy?.GetTransform(CameraFPVTransformName).position ?? 1.5f * Vector3.up;

        public Vector3 SelectableLookRotation
        {
            get
            {
                var t = boneHierarchy?.GetTransform(CameraFPVTransformName);
                if (t == null) return Vector3.forward;
                // Returns the camera's facing as Euler angles in degrees, from 0 to 360, not as a
                // direction.
                return Quaternion.LookRotation(t.forward).eulerAngles;
            }
        }

        public bool ValidSelectable => true;

        public string uuid = System.Guid.NewGuid().ToString();
        public string ElementUid => uuid;
        public string ElementName => Name;
        public IHierarchyElement Parent { get; set; }

        public HierarchyDataSource Children
        {
            get
            {
                if (_children == null) _children = ScriptableObject.CreateInstance<HierarchyDataSource>();

                return _children;
            }
        }

        public Color ElementColor => Parent?.ElementColor ?? Colors.LightGrey;

        public bool IsDraggable => false;

        /// <summary>
        /// True only when the parent reports live status through IHaveLiveStatus.
        /// </summary>
        public bool IsLive => Parent is IHaveLiveStatus liv && liv.IsLive;
        
        public int VisibilityState
        {
            get
            {
                // A root state other than 2 overrides this body's own field; the field defaults to
                // 2.
                if (this.HierarchyRootExcludeSelf() is IVisibilityState root && root.VisibilityState != 2)
                    return root.VisibilityState;
                return visibilityState;
            }
            set=> visibilityState = value;
        }

        /// <summary>
        /// The interface member always returns true, whatever the public CanBeChild field holds.
        /// </summary>
        bool IHierarchyElement.CanBeChild => true;

        public bool AcceptsChild(IHierarchyElement element) => false;

        public void AddChild(IHierarchyElement element) => HierarchyExtensions.AddChildDefault(this,element);

        public string AsValue() => Name;

        public void ClearChildren() => this.ClearChildrenDefault();

        public void RemoveChild(IHierarchyElement element) => this.RemoveChildDefault(element);

        public bool CanBeChild = true;
        /// <summary>
        /// SmartGloves reads this field directly and derives a glove's visibility as 2 minus this
        /// value.
        /// </summary>
        public int visibilityState = 2;

        /// <summary>
        /// skeletonRig must be set before any bone is queried; SmartGloves uses this to find hand
        /// positions.
        /// </summary>
        public Transform Bone(HumanBodyBones bone) => skeletonRig.Bone(bone);
    }
}
