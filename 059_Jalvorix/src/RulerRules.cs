using UnityEngine;

/// <summary>
/// Draws a measuring tape parallel to the _begin-to-_end span, pushed sideways by _distance, with
/// leader lines back to both ends. It runs in edit mode so the scene view updates too.
/// </summary>
[ExecuteInEditMode]
public class RulerRules : MonoBehaviour
{
    public LineRenderer lineRenderer;

    public LineRenderer lineRenderer2;

    public LineRenderer tapeRenderer;

    public Transform _begin;

    public Transform _end;

    public Transform _axis;

    public float _distance;

    public float _tile = 5f;

    public bool _aligntoAxis;

    public bool _reverse;

    public Transform CameraTransform;

    private void Start()
    {
    }

    [ContextMenu("Swap Targets")]
    private void SwapTargets()
    {
        var tempTransform = _begin;
        var tempTransform2 = _end;
        _end = tempTransform;
        _begin = tempTransform2;
    }

    private void LateUpdate()
    {
        if ((bool)_begin)
        {
            if (!_axis) _axis = transform;
            // With no _end, the span is one unit along _begin.up.
            var vector = _end ? _end.position : _begin.position + _begin.up;
            var flipT = false;
            var vector2 = vector - _begin.position;
            // With _aligntoAxis set, only the part of the span along _axis.up is measured.
            if (_aligntoAxis) vector2 = Vector3.Project(vector2, _axis.up);
            var vector3 = _axis.right;
            // Near-parallel directions (within about 8 degrees) give a near-zero cross product, so
            // _axis.right is used for the sideways direction instead.
            if (Mathf.Abs(Vector3.Dot(vector2.normalized, transform.forward)) > 0.99f)
                vector3 = _axis.right;
            else
                vector3 = Vector3.Cross(vector2, transform.forward);
            var vector4 = vector3.normalized * _distance;
            var vector5 = _begin.position + vector4;
            var vector6 = _begin.position + vector4 + vector2;
            Debug.DrawRay(vector5, vector2);
            Debug.DrawRay(_begin.position, vector4);
            Debug.DrawLine(vector, _begin.position + vector4 + vector2);
            if ((bool)CameraTransform)
            {
                var forward = CameraTransform.forward;
                var vector7 = Vector3.Cross(vector5 - vector, vector5 - vector6);
                var vector8 = Vector3.Cross(vector6 - _begin.position, vector5 - vector6);
                Debug.DrawRay(vector5, vector8, Color.magenta);
                Debug.DrawRay(vector6, vector7, Color.cyan);
                if (vector4.magnitude > (vector6 - vector).magnitude)
                    flipT = Vector3.Dot(forward, vector8) < 0f;
                else
                    flipT = Vector3.Dot(forward, vector7) < 0f;
                if (_reverse) flipT = !flipT;
                if (Vector3.Dot(forward, transform.forward) > 0f) flipT = !flipT;
            }

            Debug.DrawLine(_begin.position, _begin.position + vector2, Color.green);
            if ((bool)tapeRenderer)
            {
                var properties = new MaterialPropertyBlock();
                tapeRenderer.GetPropertyBlock(properties);
                // A y tiling of -1 with a w offset of 1 maps v from 0..1 to 1..0, which flips the
                // tape texture vertically while keeping it in range.
                properties.SetVector("_MainTex_ST",
                    new Vector4(_tile, flipT ? 1f : -1f, 0.02f, flipT ? 0 : 1));
                tapeRenderer.SetPropertyBlock(properties);
                if (_reverse)
                    tapeRenderer.SetPositions(new[] { vector5, vector6 });
                else
                    tapeRenderer.SetPositions(new[] { vector6, vector5 });
            }

            if ((bool)lineRenderer)
            {
                if ((bool)lineRenderer2)
                {
                    lineRenderer.SetPositions(new[] { _begin.position, vector5 });
                    lineRenderer2.SetPositions(new[] { vector6, vector });
                    return;
                }

                // The renderer only draws positionCount points, so this is set before the four
                // positions.
                lineRenderer.positionCount = 4;
                lineRenderer.SetPositions(new[] { _begin.position, vector5, vector6, vector });
            }
        }
    }
}
