/*
 * Visibility condition that passes while the BoolReference is true.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[ExecuteInEditMode]
public class ObjectsVisibilityByBool : ObjectVisibilityByCondition
{
	public BoolReference state;
	
	public override bool GetState()
	{
		return state.Value;
	}
}
