/*
 * Spins this object about Axis at RotateSpeed degrees per second, scaled by deltaTime so the speed
 * does not depend on frame rate.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
    public Vector3 Axis = Vector3.up;
    public float RotateSpeed = 100;

    void Update()
    {
        Rotate();
    }

    public void Rotate()
    {
        transform.Rotate(Axis * RotateSpeed * Time.deltaTime);
    }
}
