/*
 * Each frame, including in the editor, stretches this object along one local axis so its mesh
 * spans from StartTransform to EndTransform, centres its rendered bounds on their midpoint and
 * turns that axis onto the span.
 */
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
            var defaultAxis = axis != 0 ? 0 : 1;
            // An axis of 0, 1 or 2 gives the unit vector (1,0,0), (0,1,0) or (0,0,1).
            var axisVector = new Vector3(defaultAxis, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
            // This is the mesh's full length along the axis in its own units, so extents of 0.5
            // give 1.
            var meshLength = _MeshFilter.sharedMesh.bounds.extents[axis] * 2f;
            var span = EndTransform.position - StartTransform.position;
            // A 4-unit gap over a 1-unit mesh gives a scale of 4, and the other axes keep their
            // scale.
            var scale = span.magnitude / meshLength;
            transform.localScale = new Vector3(
                axis == 0 ? scale : transform.localScale.x,
                axis == 1 ? scale : transform.localScale.y,
                axis == 2 ? scale : transform.localScale.z);
            var center = _Renderer.bounds.center;
            var midpoint = (StartTransform.position + EndTransform.position) / 2f;
            // Moving by the offset between the bounds centre and the midpoint centres the visible
            // mesh, whatever the pivot.
            transform.position += midpoint - center;
            var startAxis = StartTransform.rotation * axisVector;
            // Rotates StartTransform's own copy of the axis onto the span and keeps its roll about
            // that axis.
            transform.rotation = Quaternion.FromToRotation(startAxis, span) * StartTransform.rotation;
        }
    }
}
