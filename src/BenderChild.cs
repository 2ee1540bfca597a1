/*
 * Places this object at the end of a curved path from its parent's origin, bending from the
 * parent's facing toward its own. The path is recomputed and drawn whenever gizmos draw.
 */
using UnityEngine;

public class BenderChild : MonoBehaviour
{

    public float length;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    void placeit()
    {
        if (transform.parent == null)
        {
            return;
        }

        Vector3 parentforward = transform.parent.forward;
        Vector3 forward = transform.forward;

        Vector3 right = transform.parent.InverseTransformDirection(Vector3.Cross(parentforward, forward));

        float angle = Vector3.Angle(parentforward, forward);

        Vector3 position = Vector3.zero;

        int steps = 10;

        Vector3 lastpos= Vector3.zero;

        for (int i = 0; i < steps; i ++)
        {
            lastpos = position;
            // Each of the 10 segments is length/10 long and is turned about the bend axis by a
            // growing share of the angle; for 90 degrees, segment 1 turns about 8.2 degrees and
            // segment 10 about 81.8.
            position += Quaternion.AngleAxis(angle * (1f / (steps+1) * (i + 1)), right) * Vector3.forward*1/steps *length;
            Debug.DrawLine(transform.parent.TransformPoint(lastpos), transform.parent.TransformPoint(position));
        }

        transform.position = transform.parent.TransformPoint(position);

    }

    void OnDrawGizmos() 
    {
        placeit();
    }
}
