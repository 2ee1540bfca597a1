/*
 * Drives an IKbody from the editor's gizmo pass. A context-menu command builds the body from the
 * attached Animator, and each gizmo draw either captures targets or applies the pose, then draws
 * it.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Kinematics;

public class IKActor : MonoBehaviour
{
	public IKbody ikbody;

	public bool getposes;

	[ContextMenu("Setup IK body from Animator")]
	void Setupbody()
    {
		ikbody.SetupFromHumanoid(GetComponent<Animator>());
	}
	void Start()
    {
	}
	
	void Update()
    {
	}

	private void OnDrawGizmos()
	{
		if (enabled == false) return;
		var position = transform.position;

		if (getposes)
		{
			ikbody.SetTargets();
		}
        else
        {
			ikbody.PoseIt();
		}
		ikbody.DrawGizmo();
	}
}
