/*
 * Serializable reference that pairs an AnimationCurve with an AnimationCurveVariable and adds no
 * members of its own.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Definitions.References
{
	[Serializable]
	public class AnimationCurveReference : VariableReference<AnimationCurve, Variables.AnimationCurveVariable>
	{
	}
}
