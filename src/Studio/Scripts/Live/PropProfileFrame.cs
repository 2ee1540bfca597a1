/*
 * Converts a prop profile, with its reference points and grip list, into serializable frame
 * structs and classes. Reference points keep position and rotation as three-component frames;
 * grips add a radius. PropProfileFrame.From builds the whole tree, relying on the point types'
 * implicit conversions for each grip and offset.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Live
{
	[Serializable]
	public struct ReferencePointFrame
	{
		public static implicit operator ReferencePointFrame(PropProfile.ReferencePoint point)
		{
			return new ReferencePointFrame { position = point.position, rotation = point.rotation };
		}

		public Vector3Frame position;
		/// <summary>
		/// Rotation is three components here, unlike the Vector4Frame rotations used by the prop
		/// and tracker frames.
		/// </summary>
		public Vector3Frame rotation;
	}

	[Serializable]
	public struct RadiusReferencePointFrame
	{
		public static implicit operator RadiusReferencePointFrame(PropProfile.RadiusReferencePoint point)
		{
			return new RadiusReferencePointFrame { radius = point.radius, position = point.position, rotation = point.rotation };
		}

		public float radius;
		public Vector3Frame position;
		public Vector3Frame rotation;
	}

	[Serializable]
	public class PropProfileFrame
	{
		public static PropProfileFrame From( PropProfile profile )
		{
			var frame = new PropProfileFrame
			{
				name = profile.name, uuid = profile.uuid, dimensions = profile.dimensions, color = profile.color, trackerOffset = profile.trackerOffset, pivot = profile.pivot, propType = profile.propType, grips = new List<RadiusReferencePointFrame>()
			};

			// Grips are copied into a fresh list, each converted by the implicit operator on Add;
			// a null grips collection throws here.
			foreach (PropProfile.RadiusReferencePoint grip in profile.grips)
			{
				frame.grips.Add( grip );
			}

			return frame;
		}
		public string name;
		public string uuid;
		public Vector3Frame dimensions;
		public Vector3Frame color;

		public ReferencePointFrame trackerOffset;
		public ReferencePointFrame pivot;

		public List<RadiusReferencePointFrame> grips;
		
		public VrPropType propType;
	}

}
