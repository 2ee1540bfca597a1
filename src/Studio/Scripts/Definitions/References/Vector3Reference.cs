/*
 * Serializable reference that pairs a Vector3 with a Vector3Variable and adds no members of its
 * own.
 */
using System;
using Studio.Scripts.Definitions.Variables;

namespace Studio.Scripts.Definitions.References
{
	[Serializable]
	public class Vector3Reference : VariableReference<UnityEngine.Vector3, Vector3Variable>
	{
	}	
}
