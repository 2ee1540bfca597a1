/*
 * On each physics step, projects the target's offset position into the canvas camera's viewport,
 * clamps it to the screen and moves a 2D target joint and its object to that point.
 */
using UnityEngine;

public class LabelFollow : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
		
	}
    public Transform target;
    public Vector3 offset;
    public TargetJoint2D joint;
    public Canvas canvas;


    Vector3 position2D
    {
        get
        {
            if (!target || !canvas) return Vector3.zero;
            return Vector3.Scale( canvas.worldCamera.WorldToViewportPoint(target.position + offset), new Vector3(Screen.width, Screen.height));
        }
    }


    private void FixedUpdate()
    {
        if (target && canvas && joint)
        {
            var v = canvas.worldCamera.WorldToViewportPoint(target.position + offset);
            // Clamping keeps the label on screen: viewport (1.3, 0.4) on a 1920x1080 screen gives
            // (1920, 432).
            var v2 = Vector3.Scale(new Vector3(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y)), new Vector3(Screen.width, Screen.height));
            // Subtracting the anchor places the joint's anchor point, not its pivot, on the
            // target.
            var n = v2 - (Vector3)joint.anchor;
            joint.transform.position = n;

            joint.target = v2;
        }
    }
}
