/*
 * Spins this GameObject about its local Y axis, speed degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public float speed = 5.0f;

    void Update()
    {
        transform.Rotate(new Vector3(0, speed, 0) * Time.deltaTime);
    }
}
