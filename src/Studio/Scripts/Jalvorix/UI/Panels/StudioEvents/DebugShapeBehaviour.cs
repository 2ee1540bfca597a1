/*
 * Each LateUpdate asks GizmoDrawer to draw the configured shape and color at this object's
 * position. It uses no rotation and a scale equal to the vector scale multiplied by the uniform
 * scale.
 */
using Studio.Scripts.Definitions.References;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DebugShapeBehaviour : MonoBehaviour
{
    [SerializeField]
    private GizmoDrawer.Shape _shape;
    [SerializeField]
    private ColorReference _color;
    [SerializeField]
    private Vector3Reference _scale;
    [SerializeField]
    private FloatReference _uniformScale;

    public void LateUpdate()
    {
        // The key includes the instance id, so each component has its own entry.
        GizmoDrawer.DrawGizmo($"debugshape_{GetInstanceID()}",
            new GizmoDrawer.GizmoTransform() { position = transform.position, rotation = Quaternion.identity, scale = _scale.Value * _uniformScale }
            , _color, _shape);
    }
}
}
