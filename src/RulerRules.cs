/*
 * Lays out a measuring tape parallel to the span from _begin to _end, pushed sideways by
 * _distance, and feeds its points to line renderers. LateUpdate finds the span, a sideways
 * direction perpendicular to it and to this object's forward axis, and the tape's two ends. When a
 * camera is set, it decides from the side the camera views from whether the tape texture is
 * mirrored. The tape renderer gets tiling and offset through a property block, and the leader
 * lines go into either two renderers or one four-point renderer.
 */
using UnityEngine;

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

    /// <summary>
    /// Exchanges _begin and _end from the Inspector context menu, which reverses the measured
    /// direction.
    /// </summary>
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
        if (_begin)
        {
            if (!_axis) _axis = transform;
            // Without _end, the code measures to a point one unit along _begin's up axis.
            var endPosition = _end ? _end.position : _begin.position + _begin.up;
            var flipT = false;
            var span = endPosition - _begin.position;
            // Only the part of the span along _axis.up is kept, so with that axis pointing up, a
            // span of (3,4,0) becomes (0,4,0).
            if (_aligntoAxis) span = Vector3.Project(span, _axis.up);
            var sideways = _axis.right;
            // A span nearly parallel to this object's forward axis would give a near-zero cross
            // product, so _axis.right is used. A zero span gives a zero offset either way.
            if (Mathf.Abs(Vector3.Dot(span.normalized, transform.forward)) > 0.99f)
                sideways = _axis.right;
            else
                sideways = Vector3.Cross(span, transform.forward);
            var offset = sideways.normalized * _distance;
            var tapeStart = _begin.position + offset;
            var tapeEnd = _begin.position + offset + span;
            Debug.DrawRay(tapeStart, span);
            Debug.DrawRay(_begin.position, offset);
            Debug.DrawLine(endPosition, _begin.position + offset + span);
            if (CameraTransform)
            {
                var forward = CameraTransform.forward;
                var endPlaneNormal = Vector3.Cross(tapeStart - endPosition, tapeStart - tapeEnd);
                var beginPlaneNormal = Vector3.Cross(tapeEnd - _begin.position, tapeStart - tapeEnd);
                Debug.DrawRay(tapeStart, beginPlaneNormal, Color.magenta);
                Debug.DrawRay(tapeEnd, endPlaneNormal, Color.cyan);
                // The plane on the side with the longer leader decides the flip. The begin leader
                // is as long as the offset, and the end leader runs from tapeEnd to endPosition.
                if (offset.magnitude > (tapeEnd - endPosition).magnitude)
                    flipT = Vector3.Dot(forward, beginPlaneNormal) < 0f;
                else
                    flipT = Vector3.Dot(forward, endPlaneNormal) < 0f;
                if (_reverse) flipT = !flipT;
                // _reverse and a camera facing the same way as this object each toggle the flip
                // once, so together they cancel.
                if (Vector3.Dot(forward, transform.forward) > 0f) flipT = !flipT;
            }

            Debug.DrawLine(_begin.position, _begin.position + span, Color.green);
            if (tapeRenderer)
            {
                var properties = new MaterialPropertyBlock();
                tapeRenderer.GetPropertyBlock(properties);
                // Tiling y of -1 with offset 1 mirrors the texture vertically, and flipT selects
                // the unmirrored 1 and 0 instead.
                properties.SetVector("_MainTex_ST",
                    new Vector4(_tile, flipT ? 1f : -1f, 0.02f, flipT ? 0 : 1));
                tapeRenderer.SetPropertyBlock(properties);
                // The order of the points decides which end the texture starts from.
                if (_reverse)
                    tapeRenderer.SetPositions(new[] { tapeStart, tapeEnd });
                else
                    tapeRenderer.SetPositions(new[] { tapeEnd, tapeStart });
            }

            if (lineRenderer)
            {
                // With two renderers, each one draws one leader and the method returns here.
                if (lineRenderer2)
                {
                    lineRenderer.SetPositions(new[] { _begin.position, tapeStart });
                    lineRenderer2.SetPositions(new[] { tapeEnd, endPosition });
                    return;
                }

                // A single renderer draws both leaders joined by the tape segment, so it needs
                // four points.
                lineRenderer.positionCount = 4;
                lineRenderer.SetPositions(new[] { _begin.position, tapeStart, tapeEnd, endPosition });
            }
        }
    }
}
