/*
 * Damped spring that moves a point toward a target each time a MoveTowards overload or Update is
 * called. It keeps position and velocity between calls, so it should be stepped once per frame.
 * Teleport sets position and target together. The capped MoveTowards keeps the point within a
 * given distance of the target.
 */
using UnityEngine;

[System.Serializable]
public class SmoothingSpring
{
	public float bGravity;
	private Vector3 force;
	private Vector3 acc;
	private Vector3 vel;
	private Vector3 dynamicPos = Vector3.zero;
	private Vector3 targetPos = Vector3.zero;
	public float bStiffness = 0.1f;
	public float bMass = 0.9f;
	public float bDamping = 0.75f;
	public float frequency = 60f;

	public SmoothingSpring()
    {
		dynamicPos = Vector3.zero;
	}
	public SmoothingSpring(Vector3 start)
    {
		dynamicPos = start;
		targetPos = start;
	}

	public Vector3 getPosition()
    {
		return dynamicPos;
	}
	public Vector3 getVelocity()
    {
		return vel;
	}

	//aproach length limiter
	void capLag(float length)
    {
		Vector3 displacement = dynamicPos - targetPos;
		float dist = displacement.magnitude;
		if (length < dist)
        {
			// Past the cap, the acceleration is projected onto the plane normal to the
			// displacement, and the point is clamped back to exactly length from the target.
			acc = Vector3.ProjectOnPlane(acc, displacement);
		}
		dynamicPos = targetPos + Vector3.ClampMagnitude(displacement, length);
	}
	void capLag2(float length)
    {
		Vector3 displacement = dynamicPos - targetPos;
		float dist = displacement.magnitude;
		Vector3 aim = Vector3.ProjectOnPlane(acc, displacement);
		acc = (acc + aim).normalized * acc.magnitude;
		Debug.DrawRay(dynamicPos, acc, Color.red);
	}

	public Vector3 MoveTowards(Vector3 newTarget, float CappedDistance)
    {
		targetPos = newTarget;
		// Capping both before and after the step keeps the returned point within CappedDistance of
		// the new target.
		capLag(CappedDistance);
		Update(-1);
		capLag(CappedDistance);
		return dynamicPos;
	}

	public Vector3 MoveTowards(Vector3 newTarget)
    {
		targetPos = newTarget;
		Update(-1);
		return dynamicPos;
	}

	public Vector3 MoveTowards(float customDeltaTime, Vector3 newTarget)
    {
		targetPos = newTarget;
		Update(customDeltaTime);
		return dynamicPos;
	}

	public void Teleport(Vector3 newTarget, bool resetVelocity = false)
    {
		targetPos = newTarget;
		dynamicPos = newTarget;
		if (resetVelocity)
        {
			vel = Vector3.zero;
		}
	}

	public void Update(float deltaTime = -1)
    {
		//predestination is: dynamic position, target and _ilnertia (velocity)
		force = (targetPos - dynamicPos) * bStiffness;
		force.y -= bGravity / 10;
		acc = force / bMass;
		// Velocity grows by acc scaled by (1 - bDamping), the time step and frequency; at 60 fps
		// with frequency 60 the step factor is 1. A deltaTime of zero or less falls back to
		// Time.deltaTime.
		vel += acc * (1 - bDamping) * (deltaTime > 0 ? deltaTime: Time.deltaTime) * frequency;

		// Force is added to the position directly as well as through velocity.
		dynamicPos += vel + force;
	}
}
