/*
 * Turns this transform and its single-child descendants into a physics chain. Each link gets a
 * Rigidbody, a sphere or capsule collider, and a CharacterJoint tied to its parent's body. Setup
 * recurses until a link has zero or several children or chainLimit is reached, and then the
 * component removes itself, leaving the physics components in place.
 */
using UnityEngine;

public class jiggleThisChain : MonoBehaviour
{
	public float defaultsize = 0.1f;
	Vector3 avgOffset = Vector3.zero;
	public float spring = 10.0f;
	public bool gravity = true;
	public float limit = 10;
	public float bounciness = 0.1f;
	public Vector3 axis = Vector3.forward;
	public Vector3 swing = Vector3.up;
	public bool useCylinders;
	public int chainLimit = 10;

	int count;

	public void Setup()
	{
		Setup(this.transform, defaultsize);
    }

	void Setup(Transform child, float size)
    {
		Rigidbody rbody = child.gameObject.AddComponent<Rigidbody>();

		#region colliders 

		// avgOffset is only recomputed for a link with exactly one child. Otherwise the previous
		// link's value is reused, or zero for the first link.
		if (child.childCount == 1)
        {
			avgOffset = child.GetChild(0).localPosition / 2.0f;
		}

		if (useCylinders)
        {
			CapsuleCollider capsule = child.gameObject.AddComponent<CapsuleCollider>();
			// A capsule direction of 2 means the Z axis, to match the child offset.
			capsule.direction = 2;
			capsule.radius = size;
			capsule.center = avgOffset;
			// For example, an avgOffset.z of 0.05 and a size of 0.1 give a height of 0.3, spanning
			// the link plus a radius at each end.
			capsule.height = (avgOffset.z*2 + size*2); //tweaked to lenght
		}
		else
        {
			SphereCollider sphere = child.gameObject.AddComponent<SphereCollider>();
			sphere.radius = size;
			sphere.center = avgOffset;
		}

		#endregion

		#region joint
		CharacterJoint joint = child.gameObject.AddComponent<CharacterJoint>();
		joint.axis = axis;
		joint.swingAxis = swing;

		rbody.angularDrag = 0.1f;
		rbody.drag = 0.1f;
		rbody.useGravity = gravity;

		var cgBendJoint = new SoftJointLimit();
		// The twist limits are symmetric at -limit and +limit degrees, sharing one bounciness.
		cgBendJoint.limit = -limit;
		cgBendJoint.bounciness = bounciness;
		joint.lowTwistLimit = cgBendJoint;

		cgBendJoint = new SoftJointLimit();
		cgBendJoint.limit = limit;
		cgBendJoint.bounciness = bounciness;
		joint.highTwistLimit = cgBendJoint;

		// The parent's Rigidbody is looked up after the parent's own Setup has added it, so each
		// link attaches to the link above it.
		joint.connectedBody = child.parent.GetComponent<Rigidbody>(); // orientation space of chain
		joint.autoConfigureConnectedAnchor = true;
		#endregion

		count++;
		// count is a field shared across the recursion, so chainLimit caps the total number of
		// links set up.
		if (child.childCount == 1 && count < chainLimit)
        {
			Transform nextChild = child.GetChild(0);
			Setup(nextChild, size);
		}
    }

	private void Start()
	{
		count = 0;
		avgOffset = Vector3.zero;
		Setup();
		// The component is removed as soon as the chain is built, so Setup runs only once per
		// Start.
		Destroy(this);
	}
}
