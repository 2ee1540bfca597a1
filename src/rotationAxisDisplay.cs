/*
 * Draws a short debug line through the object along the axis it has turned about. preVector stores
 * world down in local space. Once that vector, taken back to world space, is more than minAngle
 * degrees from world down, their cross product scaled to size becomes the drawn axis and preVector
 * is captured again.
 */
using UnityEngine;

public class rotationAxisDisplay : MonoBehaviour
{
    public Vector3 axis = Vector3.up;
    public float size = 0.25f;
    public Color color = Color.white;
    public float minAngle = 2f;
    Vector3 cross = Vector3.down;
    Quaternion preRotation;
    Vector3 preVector;

    // Start is called before the first frame update
    void Start()
    {
        preRotation = transform.rotation;
        preVector = transform.InverseTransformVector(Vector3.down);
    }

    void FixedUpdate()
    {
        var a = transform.rotation * axis;
        var b = preRotation * axis;
        b = Vector3.down;
        a = transform.TransformVector(preVector) ;

        if(Vector3.Angle(a, b) > minAngle) {   
        cross = Vector3.Cross(a, b);    
        cross = cross.normalized * size;    
        preVector = transform.InverseTransformVector(Vector3.down)  ;
        }

        

        var pos = transform.position;
        
        Debug.DrawLine(pos + cross, pos - cross, color);
        
        preRotation = transform.rotation;
        
    }
}
