using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data
{
    using Face = global::Studio.Scripts.Definitions.Face.Face;
    using SmartGloves = global::Jalvorix.Smartsuit.Studio.SmartGloves;

    [Serializable]
    public class Bin: IValuable, ILabelInfo, ISelectable, IHierarchyElement, IControlDrag, IVisibilityState, IVisibilityStateReadOnly, IHaveLiveStatus
    {
        /// <summary>
        /// Uses the default model and a fresh Guid, so no two bins made this way compare Equal.
        /// </summary>
        public Bin() { model = BodyModel.Default(); ElementUid = Guid.NewGuid().ToString(); }

        public Bin(BodyModel bodyModel)
        {
            model = bodyModel;
            ElementUid = Guid.NewGuid().ToString();            
        }

        /// <summary>
        /// Keeps the given uid instead of making one; since Equals and GetHashCode use only
        /// ElementUid, the result equals any other bin with that uid whatever its model.
        /// </summary>
        public Bin(string uid)
        {
            model = BodyModel.Default(); ElementUid = uid;
        }

        public Bin(string uid, BodyModel bodyModel)
        {
            model = bodyModel;
            ElementUid = uid;
        }

        /// <summary>
        /// Serialized by Unity; the profile id, the names, the label text and both colours all read
        /// through this one model.
        /// </summary>
        [ReadOnly] 
        [SerializeField] 
        private BodyModel model;

        public string profileId => model.uuid;
        public string profileName => model.name;

        public BodyModel Model => model;

        public string AsValue()
        {
            return model.AsValue();
        }
        
        /// <summary>
        /// Gives the hubID of the first suit-actor child, or falls back to an empty string when the
        /// bin has no suit.
        /// </summary>
        public string PositionId => Children.DataList.FirstOrDefault(e => e.Element is SmartsuitStudioActorValuable)?.Element is SmartsuitStudioActorValuable sa ? sa.hubID : "";

        public global::Studio.Scripts.Definitions.Face.Face BinFace => Children.DataList.FirstOrDefault(e => e.Element is global::Studio.Scripts.Definitions.Face.Face)?.Element as global::Studio.Scripts.Definitions.Face.Face;

        public SmartsuitStudioActorValuable BinSuit => Children.DataList.FirstOrDefault(e => e.Element is SmartsuitStudioActorValuable)?.Element as SmartsuitStudioActorValuable;

        public SmartGlovesDummyBody SmartGlovesBody => Children.DataList.FirstOrDefault(e => e.Element is SmartGlovesDummyBody)?.Element as SmartGlovesDummyBody;

        public Vector3 SelectablePosition { get; } = Vector3.zero;

        public bool ValidSelectable { get; } = true;
        
        public string LabelText => model.name;

        public Color LabelColor => model._Color;
        
        public Vector3 LabelPosition { get; } = Vector3.zero;

        public int VisibilityState { get; set; } = (int) DataVisibility.Forward;


        public string ElementName => model.name;

        public IHierarchyElement Parent { get; set; }

        private HierarchyDataSource _children;

        /// <summary>
        /// Created on first read, so every typed lookup here (BinSuit, BinFace, SmartGlovesBody,
        /// PositionId) also creates it rather than failing on a fresh bin.
        /// </summary>
        public HierarchyDataSource Children
        {
            get
            {
                if (_children == null)
                {
                    _children = HierarchyDataSource.CreateInstance<HierarchyDataSource>();
                }
                return _children;
            }
        }

        public event EventHandler<EventArgs> onChildrenChange;

        public void AddChild(IHierarchyElement element)
        {
            // The row is added before the type-specific work, so the SmartGlovesBody lookup below
            // runs with the new suit already among the children.
            this.AddChildDefault(element);
            switch (element)
            {
                case SmartsuitStudioActorValuable ssActor:
                {
                    var actor = ssActor;
                    if (actor.live)
                    {
                        // The suit takes its body dimensions from this bin's model.
                        actor.Actor.SetBodyDimensions(model.body);
                    }
                    else
                    {
                        actor.Actor.SetBodyDimensions(model.body);
                    }
                    
                    // A suit takes the place of the gloves dummy body, so any dummy is removed
                    // through RemoveChild, which raises onChildrenChange of its own.
                    if (SmartGlovesBody != null)
                        RemoveChild(SmartGlovesBody);
                    
                    break;
                }
                case global::Studio.Scripts.Definitions.Face.Face face:
                    // Ties the face to this bin by giving it the bin's uid as its connection id.
                    face.connectionId = ElementUid;
                    break;
            }
            this.onChildrenChange?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveChild(IHierarchyElement element)
        {
            switch (element)
            {
                case SmartsuitStudioActorValuable ssActor:
                {
                    var actor = ssActor;
                    // In a live bin, losing the suit also clears the face's connection id; either
                    // way the suit's body is reset to the default model's body before its row
                    // goes.
                    if (IsLive && BinFace != null)
                        BinFace.connectionId = "";
                    actor.Actor.SetBody(BodyModel.Default().body);
                    break;
                }
                case global::Studio.Scripts.Definitions.Face.Face face:
                    // Only a live bin clears the face's connection id; in playback the id stays
                    // set.
                    if (IsLive)
                        face.connectionId = "";
                    break;
            }
            Debug.Log("Removing child from bin");
            this.RemoveChildDefault(element);
            onChildrenChange?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Clears through the default helper only, with no per-type cleanup and no
        /// onChildrenChange.
        /// </summary>
        public void ClearChildren()
        {
            this.ClearChildrenDefault();
        }

        /// <summary>
        /// A suit is refused only when one is already present, with no live check. Example: a
        /// playback bin with no face accepts a playback face but refuses a live one, and once a
        /// face is in, a second is refused. Gloves need only a matching live state, so several can
        /// be accepted.
        /// </summary>
        public bool AcceptsChild(IHierarchyElement element)
        {
            switch (element)
            {
                case SmartsuitStudioActorValuable _:
                    return BinSuit == null;
                case global::Jalvorix.Smartsuit.Studio.Prop prop:
                    if (prop.IsLive == IsLive)
                    {
                        return Children.DataList.FirstOrDefault(e => e.Element is global::Jalvorix.Smartsuit.Studio.Prop) == null;
                    }
                    return false;
                case global::Studio.Scripts.Definitions.Face.Face face:
                    if (face.IsLive == IsLive)
                        return BinFace == null;
                    return false;
                case global::Jalvorix.Smartsuit.Studio.SmartGloves gloves:
                    return gloves.IsLive == IsLive;
                    
                case SmartGlovesDummyBody _:
                    return true;
            }

            return false;
        }

        public bool CanBeChild { get; }

        public bool IsLive { get; set; }

        /// <summary>
        /// Inverse view of IsLive; setting it writes IsLive.
        /// </summary>
        public bool IsPlayback
        {
            get => !IsLive;
            set => IsLive = !value;
        }
        public Color ElementColor => model._Color;

        public string ElementUid { get; }

        public bool forward => VisibilityState == (int) DataVisibility.Forward;

        public bool IsDraggable => false;


        /// <summary>
        /// Equality uses only the uid, matching GetHashCode, so two bins with the same uid are
        /// equal even with different models.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Bin bin)
            {
                return bin.ElementUid == ElementUid;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return ElementUid.GetHashCode();
        }

        /// <summary>
        /// The dummy body should exist only when at least one gloves row is present and no suit is,
        /// and it should be the last row.
        /// </summary>
        public void CheckUpdateSmartGlovesDummyBody()
        {
            List<global::Jalvorix.Smartsuit.Studio.SmartGloves> childGloves = new List<global::Jalvorix.Smartsuit.Studio.SmartGloves>();
            foreach (RowElementWrapper rowElement in Children)
            {
                if (rowElement.Element is global::Jalvorix.Smartsuit.Studio.SmartGloves smartGloves)
                {
                    childGloves.Add(smartGloves);
                }
            }
            
            // check if we need to remove
            if (SmartGlovesBody != null)
            {
                // Removal goes through the default helper, so no onChildrenChange is raised for
                // it.
                if (childGloves.Count == 0 || BinSuit != null)
                {
                    this.RemoveChildDefault(SmartGlovesBody);
                }
            }
            
            // check if we need to add
            if (childGloves.Count > 0 && BinSuit == null && SmartGlovesBody == null)
            {
                // Goes through AddChild, which raises onChildrenChange.
                AddChild(new SmartGlovesDummyBody());
            }
            
            // check if should be last
            if (Children.Data.Count > 0 && Children.Data.Last().Element as SmartGlovesDummyBody != SmartGlovesBody)
            {
                // Trace: rows [Gloves, Dummy, Prop] end in Prop, whose cast gives null, which
                // differs from the dummy, so the dummy is removed and appended to give [Gloves,
                // Prop, Dummy]. With no dummy both sides are null and nothing moves.
                var dummyBody = SmartGlovesBody;
                this.RemoveChildDefault(dummyBody);
                this.AddChildDefault(dummyBody);
            }
        }

        /// <summary>
        /// Returns a new list of every gloves row in child order, empty when there are none.
        /// </summary>
        public List<global::Jalvorix.Smartsuit.Studio.SmartGloves> GetSmartGloves()
        {
            List<global::Jalvorix.Smartsuit.Studio.SmartGloves> childGloves = new List<global::Jalvorix.Smartsuit.Studio.SmartGloves>();
            foreach (RowElementWrapper rowElement in Children)
            {
                if (rowElement.Element is global::Jalvorix.Smartsuit.Studio.SmartGloves smartGloves)
                {
                    childGloves.Add(smartGloves);
                }
            }
            
            return childGloves;
        }
    }
}
