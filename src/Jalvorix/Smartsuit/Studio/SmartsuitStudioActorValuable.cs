/*
 * Wraps a suit actor by hub id and live flag so it can be listed, labelled, selected and placed in
 * the hierarchy. Every access to Actor looks the actor up again in the live or playback set of
 * ActorsManager.I, so the wrapper holds no reference and follows whichever actor currently has
 * that hub id. Hierarchy, drag and visibility members forward straight to that actor. Equality
 * uses hub id and live flag, while ElementUid is new for each instance.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class SmartsuitStudioActorValuable : IValuable, ILabelInfo, ISelectable, IHaveBones, IHierarchyElement,
        IControlDrag, IVisibilityStateReadOnly
    {
        public string hubID;

        public bool live;

        private Transform _headVertex;

        /// <summary>
        /// A new Guid per instance, so two equal wrappers still have different element ids.
        /// </summary>
        public string ElementUid { get; private set; } //IHierarchyElement

        public SmartsuitStudioActorValuable()
        {
            ElementUid = Guid.NewGuid().ToString();
        }

        public SmartsuitStudioActor Actor => live
            ? ActorsManager.I.GetLiveByName(hubID)
            : ActorsManager.I.GetPlaybackByName(hubID);

        /// <summary>
        /// Places the label above the neck bone by 90% of head plus neck length, e.g. 0.25 and 0.1
        /// give 0.315; without a profile the offset is 0.4.
        /// </summary>
        public Vector3 LabelPosition
        {
            get
            {
                var result = Vector3.zero;
                if (Actor.HasProfile)
                {
                    result.y = (Actor.dimensions._head + Actor.dimensions._neck) * .9f;
                }
                else
                {
                    result.y = .4f;
                }

                return Actor.Bone(HumanBodyBones.Neck).position + result;
            }
        }

        public string LabelText
        {
            get
            {
                // Actors without a profile show a fixed name and a light grey colour.
                if (!Actor.HasProfile) return "Smartsuit Pro";
                return Actor.dimensions.ProfileName;
            }
        }

        public Color LabelColor
        {
            get
            {
                if (!Actor.HasProfile) return Colors.LightGrey;
                return Actor.dimensions.ProfileColor;
            }
        }

        public string AsValue()
        {
            return hubID;
        }

        /// <summary>
        /// Builds one wrapper per actor in enumeration order.
        /// </summary>
        public static List<SmartsuitStudioActorValuable> CreateFromRange(IEnumerable<SmartsuitStudioActor> actors)
        {
            var result = new List<SmartsuitStudioActorValuable>();
            foreach (var actor in actors)
            {
                result.Add(Create(actor));
            }

            return result;
        }

        public static SmartsuitStudioActorValuable Create(SmartsuitStudioActor actor)
        {
            return new SmartsuitStudioActorValuable()
            {
                hubID = actor.HubID,
                live = actor.isLive
            };
        }

        /// <summary>
        /// The exact type check means subclasses never equal this type; equal wrappers hash the
        /// same because the hash joins hubID and live with an underscore.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(SmartsuitStudioActorValuable)) return false;
            var other = obj as SmartsuitStudioActorValuable;
            if (other == null) return false;
            return hubID == other.hubID && live == other.live;
        }

        public override int GetHashCode()
        {
            return (hubID + "_" + live).GetHashCode();
        }

        /// <summary>
        /// Reaches bones through the actor's own Actor member.
        /// </summary>
        public Transform Bone(HumanBodyBones bone)
        {
            return Actor.Actor.Bone(bone);
        }

        //ISelectable
        public Vector3 SelectablePosition
        {
            get
            {
                // Returns the origin when no actor is found for this hub id.
                if (!Actor)
                {
                    return Vector3.zero;
                }
                
                return Actor.hipPosition;
            }
        }

        /// <summary>
        /// Invalid when the lookup finds no actor or the actor is hidden.
        /// </summary>
        public bool ValidSelectable => Actor != null && Actor.actorVisible;

        //IHierarchyElement
        public string ElementName => AsValue();

        public IHierarchyElement Parent
        {
            get => Actor.Parent;
            set => Actor.Parent = value;
        }

        public HierarchyDataSource Children => Actor.Children;

        public void AddChild(IHierarchyElement element)
        {
            Actor.AddChild(element);
        }

        public void RemoveChild(IHierarchyElement element)
        {
            Actor.RemoveChild(element);
        }

        public void ClearChildren()
        {
            Actor.ClearChildren();
        }

        public bool AcceptsChild(IHierarchyElement element)
        {
            return Actor.AcceptsChild(element);
        }

        public bool CanBeChild => Actor.CanBeChild;
        public Color ElementColor => Actor.ElementColor;

        //IControlDrag
        //IVisibilityState
        public bool forward
        {
            get => Actor.forwardActor;
            set => Actor.forwardActor = value;
        }

        public bool IsDraggable => Actor.IsDraggable;

     
        /// <summary>
        /// Read-only here; the actor owns the visibility state.
        /// </summary>
        public int VisibilityState => Actor.VisibilityState;
    }
}
