/*
 * Supplies a rig's T-pose local positions, either copied unchanged or scaled by the product of
 * ancestor transform scales, and shows its geometry only while it is in use and its actor is
 * visible. GetTPoseLocalPosition starts from Root and dispatches on scaleType to one of two
 * builders. Both builders read and extend the inherited T-pose dictionaries, which are keyed by
 * transform name, and they seed a missing root entry from the rootName entries.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
	public class Personality : SkeletonRig
	{
		public enum ScaleType { ScaleByTranslation, ScaleByScale }

		[Header("Personality Values")]
		[SerializeField]
		ScaleType scaleType;

		[FormerlySerializedAs("persona")]
		public Persona Persona;
		[FormerlySerializedAs("actor")]
		public SmartsuitStudioActor Actor;
		[FormerlySerializedAs("geometry")]
		public GameObject Geometry;
		[FormerlySerializedAs("icon")]
		public Sprite Icon;
		public bool Use { get; set; }

		/// <summary>
		/// With no actor the geometry is forced hidden; otherwise it follows both Use and the
		/// actor's visibility flag.
		/// </summary>
		protected virtual void Update()
		{
			if (Geometry != null)
			{
				if (Actor != null)
				{
					Geometry.SetActive(Use && Actor.actorVisible);
				}
				else
				{
					Geometry.SetActive(false);
				}
			}
		}

		/// <summary>
		/// A MainPersonality is rooted at its actor's transform; every other personality is rooted
		/// at its own transform.
		/// </summary>
		public override Transform Root
		{
			get
			{
				if (GetType() != typeof(MainPersonality))
				{
					return this.transform;
				}
				return Actor.transform;
			}
		}

		public override Dictionary<string, Vector3> GetTPoseLocalPosition()
		{

			var pos = new Dictionary<string, Vector3>();
			var accumulatedScale = Vector3.one;

			CalcScaledTPose(ref pos, ref accumulatedScale, Root, true);
			return pos;
		}

		void CalcScaledTPose(ref Dictionary<string, Vector3> pos, ref Vector3 accumulatedScale, Transform trans, bool isRoot)
		{
			switch (scaleType)
			{
				case ScaleType.ScaleByTranslation:
					CalcScaledTPoseByTranslation(ref pos, trans);
					break;
				case ScaleType.ScaleByScale:
					CalcScaledTPoseByScale(pos, accumulatedScale, trans, isRoot);
					break;
			}
		}

		/// <summary>
		/// Requires rootName to already have entries in all four dictionaries, whose values are
		/// copied under the root transform's name. This path does not walk children: it copies
		/// every stored position unscaled into pos.
		/// </summary>
		void CalcScaledTPoseByTranslation(ref Dictionary<string, Vector3> pos, Transform trans)
		{
			// Add bones
			if (!tPoseLocationPosition.ContainsKey(trans.name))
			{
				tPoseLocationPosition.Add(trans.name, tPoseLocationPosition[rootName]);
				tPoseLocalScale.Add(trans.name, tPoseLocalScale[rootName]);
				tPoseLocalRotation.Add(trans.name, tPoseLocalRotation[rootName]);
				isBone.Add(trans.name, isBone[rootName]);
			}

			// Set positions
			foreach (var kv in tPoseLocationPosition)
			{
				pos.Add(kv.Key, kv.Value);
			}
		}

		/// <summary>
		/// Falls back to 0 when there is no actor or no ScaleAvatar below it.
		/// </summary>
		float GetLocalHipTposePosition()
		{
			return Actor?.GetComponentInChildrenPerformance<ScaleAvatar>()?.getLocalHipTposePosition().y ?? 0;
		}

		/// <summary>
		/// Recurses depth-first from the root. pos.Add throws if two transforms in the hierarchy
		/// share a name, and any name not already stored must start with Tracker: or Prop: to
		/// receive defaults.
		/// </summary>
		void CalcScaledTPoseByScale(IDictionary<string, Vector3> pos, Vector3 accumulatedScale, Transform trans, bool isRoot)
		{
			// Add bones
			if (isRoot && !tPoseLocationPosition.ContainsKey(trans.name))
			{
				tPoseLocationPosition.Add(trans.name, tPoseLocationPosition[rootName]);
				tPoseLocalRotation.Add(trans.name, tPoseLocalRotation[rootName]);
				tPoseLocalScale.Add(trans.name, tPoseLocalScale[rootName]);
				isBone.Add(trans.name, isBone[rootName]);
			}

			// Ensure all bones are included.
			EnsureBoneIsIncluded(trans);

			// Set position
			pos.Add(trans.name, new Vector3(
				tPoseLocationPosition[trans.name].x * accumulatedScale.x,
				trans == GetBoneTransform(HumanBodyBones.Hips) ? GetLocalHipTposePosition() : tPoseLocationPosition[trans.name].y * accumulatedScale.y,
				tPoseLocationPosition[trans.name].z * accumulatedScale.z));

			// A transform's own localScale is never applied to itself, only to its descendants.
			// For example, a root with scale 2 and a child with scale 0.5 leave the child's
			// position multiplied by 2 and the grandchild's position multiplied by 1.
			for (int i = 0; i < trans.childCount; i++)
			{
				CalcScaledTPoseByScale(pos, new Vector3(trans.localScale.x * accumulatedScale.x, trans.localScale.y * accumulatedScale.y, trans.localScale.z * accumulatedScale.z), trans.GetChild(i), false);
			}
		}

		/// <summary>
		/// Only tracker and prop objects get default entries: zero position, identity rotation,
		/// unit scale and not a bone. Existing entries are left untouched.
		/// </summary>
		void EnsureBoneIsIncluded(Object trans)
		{
			var name = trans.name;
			if (!name.StartsWith("Tracker:") && !name.StartsWith("Prop:"))
			{
				return;
			}

			if (!tPoseLocationPosition.ContainsKey(name))
			{
				tPoseLocationPosition.Add(name, Vector3.zero);
			}
			if (!tPoseLocalRotation.ContainsKey(name))
			{
				tPoseLocalRotation.Add(name, Quaternion.identity);
			}
			if (!tPoseLocalScale.ContainsKey(name))
			{
				tPoseLocalScale.Add(name, Vector3.one);
			}
			if (!isBone.ContainsKey(name))
			{
				isBone.Add(name, false);
			}
		}
	}
}
