/*
 * Defines a prop's shape and reference points: box dimensions, colour, tracker offset, pivot and
 * grip points, plus a uuid and name. Create builds a blank profile, CopyFrom overwrites an
 * existing one in place and Clone returns a new one. In both copies uuid and name move only on a
 * full copy, and grips are added item by item so the list object itself is not shared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class PropProfile : IValuable, INameable
    {
        public string name;

        public string uuid;

        public Vector3 dimensions;

        public Color color;

        public ReferencePoint trackerOffset;

        public ReferencePoint pivot;

        public List<RadiusReferencePoint> grips;

        public VrPropType propType;

        /// <summary>
        /// Struct values, so copying a grip or reference point copies its data.
        /// </summary>
        [Serializable]
        public struct RadiusReferencePoint
        {
            public float radius;
            public Vector3 position;
            public Vector3 rotation;
        }

        /// <summary>
        /// rotation holds Euler angles in degrees, as Prop converts the pivot's rotation with
        /// Quaternion.Euler.
        /// </summary>
        [Serializable]
        public struct ReferencePoint
        {
            public Vector3 position;
            public Vector3 rotation;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Starts with zero offsets, no grips, a fresh uuid, the name Prop and white colour;
        /// dimensions stay zero.
        /// </summary>
        public static PropProfile Create(VrPropType propType)
        {
            var newprofile = new PropProfile();

            newprofile.trackerOffset = new ReferencePoint()
            {
                position = Vector3.zero,
                rotation = Vector3.zero
            };

            newprofile.pivot = new ReferencePoint()
            {
                position = Vector3.zero,
                rotation = Vector3.zero
            };

            newprofile.grips = new List<RadiusReferencePoint>();

            newprofile.uuid = Guid.NewGuid().ToString();
            newprofile.propType = propType;
            newprofile.name = "Prop";
            newprofile.color = Color.white;

            return newprofile;
        }

        public string AsValue()
        {
            return uuid;
        }

        /// <summary>
        /// Without fullCopy this profile keeps its own uuid and name and takes everything else;
        /// other must have a grip list, as its items are added one by one.
        /// </summary>
        public void CopyFrom(PropProfile other, bool fullCopy = false)
        {
            if (fullCopy)
            {
                this.uuid = other.uuid;
                this.name = other.name;
            }

            this.dimensions = other.dimensions;
            this.trackerOffset = other.trackerOffset;
            this.pivot = other.pivot;
            this.color = other.color;
            if (this.grips == null) this.grips = new List<RadiusReferencePoint>();
            this.grips?.Clear();
            other.grips.ForEach((g) => { this.grips.Add(g); });
            this.propType = other.propType;
        }

        /// <summary>
        /// Unlike CopyFrom, fullCopy defaults to true here, so a plain Clone keeps the uuid.
        /// </summary>
        public PropProfile Clone(bool fullCopy = true)
        {
            var other = new PropProfile();
            
            if (fullCopy)
            {
                other.uuid = this.uuid;
                other.name = this.name;
            }

            other.dimensions = this.dimensions;
            other.trackerOffset = this.trackerOffset;
            other.pivot = this.pivot;
            other.color = this.color;
            other.grips = new List<RadiusReferencePoint>();
            this.grips.ForEach((g) => { other.grips.Add(g); });
            other.propType = this.propType;
            return other;
        }
    }
}
