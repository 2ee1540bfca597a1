/*
 * Snapshots a prop into a serializable frame of name, id, pose, live flag and profile.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Live
{
	using Prop = global::Jalvorix.Smartsuit.Studio.Prop;
	[Serializable]
	public class PropFrame
	{
		/// <summary>
		/// Copies the prop's uuid into id and converts its profile through PropProfileFrame.From,
		/// so a prop with a null profile throws there.
		/// </summary>
		public static PropFrame From(Prop prop)
		{
			return new PropFrame
			{
				name = prop.name, id = prop.uuid, position = prop.position, rotation = prop.rotation, isLive = prop.IsLive, profile = PropProfileFrame.From( prop.profile )
			};
		}

		public static implicit operator PropFrame( Prop prop ) => From( prop );
		
		public string name;
		public string id;
		public Vector3Frame position;
		public Vector4Frame rotation;
		public bool isLive;
		public PropProfileFrame profile;
	}
}
