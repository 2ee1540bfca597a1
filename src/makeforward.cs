/*
 * Draws debug rays for this object's forward and up, plus a flattened heading that leans toward
 * up, or down, as forward tips toward vertical.
 */
using UnityEngine;

public class makeforward : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 forward = transform.forward;
        Vector3 up = transform.up;

        float dotty = Vector3.Dot(forward, Vector3.up);

        Debug.DrawRay(transform.position, forward, Color.blue);
        Debug.DrawRay(transform.position, up, Color.green);

        // amount is 0 when forward is level, 1 when it points straight down and -1 when it points
        // straight up.
        float amount = ((Mathf.Acos(dotty) / Mathf.PI) - 0.5f) * 2;

        Vector3 newFor = forward;
        float s = Mathf.Sign(amount);
        newFor = Vector3.Lerp(forward, up * s, amount*s );
        newFor.y = 0;
        newFor.Normalize();

        Debug.DrawRay(transform.position, newFor, Color.magenta);
    }
}
