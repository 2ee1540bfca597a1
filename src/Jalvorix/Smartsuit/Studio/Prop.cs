/*
 * A prop placed in the studio scene: a named, positioned item with a profile for size, pivot and
 * colour, shown as a label, selection point and hierarchy node. VR trackers can be attached as
 * children, and attaching one stamps the prop's uuid onto it as its connection id. Visibility is
 * an integer state whose VISIBLE value drives forward and whose non-zero values make the prop
 * selectable. Create makes a new prop with a fresh uuid, and Clone copies an existing one.
 */
using System;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Hierarchy;
using static SSRInfo;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /**
     * This can  be counted as Valuable because it implements
     * now IValuable
     */
    [Serializable]
    public class Prop : INameable, ILabelInfo, IValuable, ISelectable, IHierarchyElement, IControlDrag,
        Ghosting,
        IVisibilityState, IVisibilityStateReadOnly
    {
        public string name;

        public string uuid;

        public Vector3 position;

        public Quaternion rotation;

        public PropProfile profile;
        
        private HierarchyDataSource _children;

        public bool forward => VisibilityState == Visibility.VISIBLE;

        /// <summary>
        /// New props get a fresh uuid and start visible.
        /// </summary>
        public static Prop Create()
        {
            var newprop = new Prop();
            newprop.uuid = Guid.NewGuid().ToString();
            newprop.VisibilityState = Visibility.VISIBLE;
            return newprop;
        }

        /// <summary>
        /// Copies name, visibility and a cloned profile, and the uuid only with fullcopy, so a
        /// partial copy has a null uuid; position, rotation and IsLive are left at their defaults.
        /// </summary>
        public Prop Clone(bool fullcopy = true)
        {
            var other = new Prop();
            other.name = name;
            if(fullcopy)
                other.uuid = uuid;
            other.VisibilityState = VisibilityState;
            other.profile = profile.Clone(fullcopy);
            return other;
        }

        public string Name
        {
            get { return name; }
        }

        public bool IsPlayback
        {
            get { return !IsLive; }
            set => IsLive = !value;
        }

        public string AsValue()
        {
            return uuid;
        }

        //ISelectable
        public Vector3 SelectablePosition
        {
            get { return position; }
        }

        /// <summary>
        /// Any state above HIDDEN counts as selectable.
        /// </summary>
        public bool ValidSelectable
        {
            get { return VisibilityState > 0; }
        }

        //IhierarchyElement
        public string ElementName
        {
            get { return name; }
        }

        public IHierarchyElement Parent { get; set; }

        /// <summary>
        /// The child list is created on first access, so a prop whose children are never read
        /// allocates none.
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

        /// <summary>
        /// After the default attach, a VR tracker is bound to this prop by taking its uuid as
        /// connection id.
        /// </summary>
        public void AddChild(IHierarchyElement element)
        {
            this.AddChildDefault(element);

            if (element is VRTrackerHierarchy tracker)
            {
                tracker.connectionId = uuid;
            }
        }

        /// <summary>
        /// The tracker's connection id is cleared before it is detached, undoing what AddChild set.
        /// </summary>
        public void RemoveChild(IHierarchyElement element)
        {
            if (element is VRTrackerHierarchy tracker)
            {
                tracker.connectionId = "";
            }

            this.RemoveChildDefault(element);
        }

        public void ClearChildren()
        {
            this.ClearChildrenDefault();
        }

        /// <summary>
        /// Only a VR tracker with the same live state is accepted, and only while no child is
        /// attached, so through this check a prop takes one tracker.
        /// </summary>
        public bool AcceptsChild(IHierarchyElement element)
        {
            if (element is VRTrackerHierarchy tracker)
            {
                return tracker.IsLive == IsLive && Children.Count == 0;
            }

            return false;
        }

        /// <summary>
        /// Get-only and never assigned here, so it reads false; IsDraggable below is the same.
        /// </summary>
        public bool CanBeChild { get; }
        public Color ElementColor => profile.color;

        //ILabelInfo
        public Vector3 LabelPosition
        {
            // Undoes the pivot to find the box before casting downward onto it: with identity
            // rotation, zero pivot rotation and pivot position (0, 0.5, 0), a prop at (1, 1, 1)
            // gives a box at (1, 0.5, 1). Without a profile the raw position is used.
            get
            {
                if (profile != null)
                {
                    //pivotPosition
                    Quaternion targetRotation = rotation * Quaternion.Inverse(Quaternion.Euler(profile.pivot.rotation));
                    var targetPosition = position - targetRotation * profile.pivot.position;

                    return Jalvorix.Physics.RayCastOnBox(Vector3.down,
                        targetPosition,
                        profile.dimensions,
                        targetRotation);
                }
                else
                {
                    return position;
                }
            }
        }

        public string LabelText
        {
            get { return name; }
        }

        public Color LabelColor
        {
            get { return profile.color; }
        }

        //IControlDrag
        public string ElementUid => uuid;

        public bool IsDraggable { get; }

        /// <summary>
        /// New props are live; IsPlayback reads and writes the inverse of this.
        /// </summary>
        public bool IsLive { get; set; } = true;

        //Ghost
        public int VisibilityState { get; set; } = Visibility.VISIBLE;

        /// <summary>
        /// VisibilityState values the recordings store as one flag: shown (2) or hidden (0).
        /// </summary>
        public static class Visibility
        {
            public const int HIDDEN = 0, Hidden = 0, VISIBLE = 2, ShowOutsideHmd = 2;
        }
    }
}
