using UnityEngine;

[ExecuteInEditMode]
public class ScaleBetween : MonoBehaviour
{
    public MeshFilter _MeshFilter;

    public Renderer _Renderer;

    public Transform StartTransform;

    public Transform EndTransform;

    public int axis;

    private void Start()
    {
    }

    private void Update()
    {
        if (_MeshFilter && _Renderer && StartTransform && EndTransform)
        {
            // The two lines below build the unit vector for axis 0, 1 or 2. Any other value makes
            // extents[axis] throw.
            var defaultAxis = axis != 0 ? 0 : 1;
            var axisVector = new Vector3(defaultAxis, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
            // Full mesh length along the axis. For example, extents of 0.5 give 1, so a span of 3
            // gives a scale of 3.
            var num3 = _MeshFilter.sharedMesh.bounds.extents[axis] * 2f;
            var vector2 = EndTransform.position - StartTransform.position;
            var num4 = vector2.magnitude / num3;
            transform.localScale = new Vector3(
                axis == 0 ? num4 : transform.localScale.x,
                axis == 1 ? num4 : transform.localScale.y,
                axis == 2 ? num4 : transform.localScale.z);
            // Re-centres on the renderer bounds, so a pivot away from the mesh centre still lands
            // at the midpoint.
            var center = _Renderer.bounds.center;
            var vector3 = (StartTransform.position + EndTransform.position) / 2f;
            transform.position += vector3 - center;
            var vector4 = StartTransform.rotation * axisVector;
            transform.rotation = Quaternion.FromToRotation(vector4, vector2) * StartTransform.rotation;
        }
    }
}
