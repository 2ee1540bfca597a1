/*
 * Models one glove in the hierarchy. It holds a copy of the latest raw packet, one alignment
 * quaternion per sensor, and a bone tree. It answers selection, label and visibility queries
 * through its parent and through the sibling dummy body found among the parent's children. Raw
 * data comes in through RawData, which copies the packet and clears the posed flag.
 * GetOffsetsFromRaw and PutOffsetsInRaw move alignments between the raw sensor offsets and
 * rotationalignments. WorldRotation combines a sensor's alignment with its Unity rotation and can
 * nudge that alignment toward vertical using the accelerometer.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public partial class SmartGloves : INameable, ILabelInfo, IValuable, ISelectable, IHierarchyElement, IControlDrag, Ghosting,IVisibilityState,
        IVisibilityStateReadOnly, IFocusable
    {
        public const float HandSizeModelDefault = 0.19f;
        public string gloveID;
        public string uuid = Guid.NewGuid().ToString();
        public bool IsLive;
        public float timestamp;

        [SerializeField] private SmartGlovesRaw _raw;

        public Quaternion[] rotationalignments;
        public int[] rotationalsteps;
        public bool UseCollisions = true;
        public bool DebugMode;
        public Vector3 Velocity;
        public bool sensorsHasPosition;

        public bool DoContiniuesVerticalAlignment = true;
        public bool DoLimitRealignment = true;

        private bool _isPosed = false;

        public Color color;
        public BoneStruct BoneBase;

        private HierarchyDataSource _children;

        public int FPS;
        public int FrameCount;
        public float LastTimestamp;

        /// <summary>
        /// Flattens the bone tree depth first, each parent before its children: a root with
        /// children A (which has child C) and B yields root, A, C, B.
        /// </summary>
        public static BoneStruct[] List(BoneStruct bonebase)
        {
            var bonelist = new List<BoneStruct>();
            AddToList(ref bonelist,bonebase);
            return bonelist.ToArray();
        }

        /// <summary>
        /// Each bone's children must be a non-null array; a leaf needs an empty array, or the
        /// Length check throws.
        /// </summary>
        public static void AddToList(ref List<BoneStruct> bones, BoneStruct bone)
        {
            bones.Add(bone);
            for (int i = 0; i < bone.children.Length; i++)
            {
                AddToList(ref bones,bone.children[i]);
            }
        }

        public SmartGlovesRaw RawData
        {
            get { return _raw; }
            set
            {
                gloveID = value.gloveID;
                // Stores a copy so that later changes to the caller's packet leave this glove
                // alone; Copy does not carry over size or offsets.
                _raw = value.Copy();
                _isPosed = false;
                timestamp = value.timestamp;
            }
        }

        public SmartGloves(SmartGlovesRaw raw)
        {
            RawData = raw;
            _isPosed = false;
        }

        public bool IsPlayback
        {
            get => !IsLive;
            set => IsLive = !value;
        }

        public string Name => gloveID;

        /// <summary>
        /// Writes back only over the shorter of the two arrays, so surplus entries on either side
        /// keep their values.
        /// </summary>
        public void PutOffsetsInRaw()
        {
            for (int i = 0; i < Mathf.Min(_raw.Sensors.Length, rotationalignments.Length); i++)
            {
                _raw.Sensors[i].offset = rotationalignments[i];
            }
        }

        public void GetOffsetsFromRaw()
        {
            // In DebugMode the current alignments are kept. Otherwise the array is replaced and
            // sized to the sensor count.
            if (DebugMode) return;
            rotationalignments = new Quaternion[_raw.Sensors.Length];
            for (int i = 0; i < _raw.Sensors.Length; i++)
            {
                rotationalignments[i] = _raw.Sensors[i].offset;
            }
        }

        public bool IsPosed => _isPosed;

        public void SetPosed() => _isPosed = true;

        public bool Left => !Right;
        public bool Right => _raw.right;

        public float _size = HandSizeModelDefault;

        public float Size
        {
            get => _size;
            set
            {
                // Rescales the bones by the ratio of the new size to the old, read before _size
                // changes: going from 0.19 to 0.38 doubles every bone offset.
                if (value != _size)
                    BoneBase.Scale(value / Size);
                _size = value;
            }
        }

        public string AsValue()
        {
            return gloveID;
        }

        public SmartGloveSensor[] Sensors => _raw.Sensors;


        public Vector3 SelectablePosition
        {
            get
            {
                // Falls back to the origin when there is no parent or when no sibling dummy body
                // is found.
                if (Parent == null) return Vector3.zero;
                return GetParentDummyBody()?.SelectablePosition ?? Vector3.zero;
            }
        }

        public Vector3 SelectableLookRotation
        {
            get
            {
                if (Parent == null) return Vector3.forward;
                return GetParentDummyBody()?.SelectableLookRotation ?? Vector3.forward;
            }
        }

        public bool ValidSelectable => true;

        public string ElementName => Name;
        /// <summary>
        /// True only when the glove is live and the hierarchy root's visibility state is 2.
        /// </summary>
        public virtual bool Recordable => IsLive && forward;

        public bool forward
        {
            // Reads and writes the state of the element that HierarchyRoot returns; if that
            // element is not an IVisibilityState, the getter gives false and the setter does
            // nothing.
            get => (this.HierarchyRoot() as IVisibilityState)?.VisibilityState == 2;
            set
            {
                if (this.HierarchyRoot() is IVisibilityState visibilityState)
                {
                    visibilityState.VisibilityState = value ? 2 : 0;
                }
            }
        }
        
        public IHierarchyElement Parent { get; set; }

        public HierarchyDataSource Children
        {
            get
            {
                // The data source is created lazily, on first access, as a ScriptableObject
                // instance.
                if (_children == null) _children = ScriptableObject.CreateInstance<HierarchyDataSource>();

                return _children;
            }
        }

        /// <summary>
        /// Removing and clearing children do nothing here, in line with AcceptsChild refusing every
        /// child.
        /// </summary>
        public void RemoveChild(IHierarchyElement element)
        {
            
        }

        public void ClearChildren()
        {
            
        }

        public bool AcceptsChild(IHierarchyElement element)
        {
            return false;
        }

        /// <summary>
        /// A parent with bones supplies the matching hand bone's position. Left is defined as not
        /// Right, so one of the two branches always returns. Without such a parent, the first
        /// child's offset is rotated by the root rotation and added to the root position; this
        /// needs at least one child.
        /// </summary>
        private Vector3 armPosition
        {
            get
            {
                if (Parent != null)
                {
                    if (Parent is IHaveBones parent)
                    {
                        if (Left)
                            return parent.Bone(HumanBodyBones.LeftHand).position;
                        if (Right)
                            return parent.Bone(HumanBodyBones.RightHand).position;
                    }
                }

                if (BoneBase != null)
                {
                    return BoneBase.localPosition + BoneBase.localRotation * BoneBase.children[0].localPosition;
                }
                else return Vector3.zero;
            }
        }

        public Quaternion WorldRotation(int index, bool updatealignment = false)
        {
            // Clamps index to the range covered by both arrays: with 20 alignments and 16 sensors,
            // 30 becomes 15 and -1 becomes 0.
            index = Mathf.Clamp(index, 0, Mathf.Min(rotationalignments.Length, _raw.Sensors.Length) - 1);
            Quaternion q = _raw.Sensors[index].UnityQuaternion;
            if (updatealignment) // Search continuously for the most vertical alignment
            {
                {
                    // Rotates body acceleration into world space with the current alignment. It is
                    // used only when its magnitude lies between 0.9 and 1.1.
                    var ba = rotationalignments[index] * Sensors[index].UnityQuaternion * Sensors[index].UnityBodyAcceleration;
                    if (Mathf.Abs(ba.magnitude - 1) < 0.1f)
                    {
                        var f = Quaternion.FromToRotation(ba.normalized, Vector3.up);

                        // Tilts under 1 degree are ignored. Larger ones move the alignment 5
                        // percent of the way toward the rotation that maps ba onto up, so the
                        // alignment converges over many calls instead of jumping.
                        if (Vector3.Angle(ba.normalized, Vector3.up) > 1)
                        {
                            Quaternion newRot = f * rotationalignments[index];
                            rotationalignments[index] =
                                Quaternion.Lerp(rotationalignments[index], newRot, 0.05f);
                        }
                    }
                }
            }

            // Sensor 5 gets an extra 180-degree turn about Z; every other sensor gets an identity
            // rotation.
            if (index == 5)
                return rotationalignments[index] * q * Quaternion.Euler(0, 0, 180);
            else return rotationalignments[index] * q * Quaternion.Euler(0, 0, 0);
        }

        /// <summary>
        /// Unlike WorldRotation, this neither clamps index nor updates the alignment, so an index
        /// outside either array throws.
        /// </summary>
        public Vector3 worldAcceleration(int index)
        {
            Quaternion ra = rotationalignments[index];
            Quaternion q = _raw.Sensors[index].UnityQuaternion;
            return ra * q * Sensors[index].UnityBodyAcceleration;
        }

        public bool CanBeChild => true;

        public Color ElementColor => Parent?.ElementColor ?? Colors.LightGrey;
        public string ElementUid => uuid;
        public Vector3 LabelPosition => armPosition;
        public string LabelText => Name;
        public Color LabelColor => color;

        public bool IsDraggable => IsLive;

        private int visibilityState = 2;

        public int VisibilityState
        {
            get
            {
                if (Parent == null)
                {
                    return visibilityState;
                }

                if (Parent is IVisibilityState vs && vs.VisibilityState != 2)
                {
                    return vs.VisibilityState;
                }

                // Reached when the parent's state is 2 or the parent has no state. It yields 2
                // minus the dummy body's visibilityState field, or 0 when no body is found: a body
                // field of 2 gives 0, and 0 gives 2. The glove's own field is used only without a
                // parent.
                return (2 - GetParentDummyBody()?.visibilityState) ?? 0;
            }
            set => visibilityState = value;
        }


        /// <summary>
        /// Returns the first child of the parent that is a SmartGlovesDummyBody, meaning the
        /// glove's sibling, or null if there is none.
        /// </summary>
        private SmartGlovesDummyBody GetParentDummyBody()
        {
            if (Parent == null) return null;
            foreach (var child in Parent.Children)
            {
                if (child.Element is SmartGlovesDummyBody body) return body;
            }

            return null;
        }
    }
}
