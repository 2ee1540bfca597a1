/*
 * Each LateUpdate turns the light to the main camera's heading flattened onto the horizontal
 * plane, then tilts it down by pitch degrees, so camera pitch and roll don't move it.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightNavigation : MonoBehaviour {

	public float pitch = 62.6f;

	Transform target;
	Light light;

	void Start () {

		

		target = Camera.main.transform;
		light = this.GetComponentPerformance<Light>();
	}

	void LateUpdate()
	{

		Vector3 tForward = target.forward;
		tForward.y = 0f;// constrain y 
		tForward = tForward.normalized;

		transform.rotation = Quaternion.LookRotation(tForward) * Quaternion.Euler(pitch,0,0);
	}
}
