/*
 * Camera rig that a key toggles between smoothly following a target on the horizontal plane and
 * snapping back to its starting spot. Start records the start position and the offset to the
 * target, and Update uses both each frame.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float followSpeed = 0.5f;
    public float maxSpeed = 10f;
    public Transform toFollow;
    public KeyCode toggleKey = KeyCode.T;

    bool following = false;
    Vector3 originalPosition;
    Vector3 posOffset;
    Vector3 velocity;

    // Start is called before the first frame update
    void Start()
    {
        originalPosition = transform.position;
        posOffset = transform.position - toFollow.position;
        velocity = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // The toggle key is ignored while Jalvorix.KeyState.KeyEdit is set.
        if (!Jalvorix.KeyState.KeyEdit)
        {
            if (Input.GetKeyDown(toggleKey))
            {
                following = !following;
            }
        }
        
        if (following)
        {
            // Only X and Z chase the target plus the recorded offset; Y keeps its current value.
            transform.position = Vector3.SmoothDamp(transform.position, new Vector3(toFollow.position.x + posOffset.x, transform.position.y, toFollow.position.z + posOffset.z), ref velocity, followSpeed, maxSpeed);
        }
        else
        {
            transform.position = originalPosition;
        }
    }
}
