/*
 * Draws a guide from the object straight down to just above the ground, as a thin line plus a
 * circle gizmo at its foot, coloured after the object's material at half transparency. LateUpdate
 * keeps the guide in place every frame, and the line is shown or hidden to follow the shared
 * displayGuidesVar.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class VirtualObjectGuides : MonoBehaviour 
{
    LineRenderer lineRenderer;
    MeshRenderer meshRenderer;

    public Color color;
    public bool AutoColor = true;

    public BoolVariable displayGuidesVar;

	void Start ()
	{
		meshRenderer = this.GetComponentPerformance<MeshRenderer>();

		if (lineRenderer == null)
		{
		    lineRenderer = this.GetComponentPerformance<LineRenderer>();
		}
		
		// An existing LineRenderer is reused; one is added only if none is found.
		if (lineRenderer == null)
		{
		    lineRenderer = gameObject.AddComponent<LineRenderer>();
		}

		lineRenderer.positionCount = 2;
		lineRenderer.startWidth = 0.01f;
		lineRenderer.endWidth = 0.01f;
	    
	    // SetLineRenderer updates only while the line is enabled, so nothing is redrawn while
	    // displayGuidesVar is false.
	    SetLineRenderer();

        // Follows the shared variable until this guide is destroyed.
        lineRenderer.enabled = displayGuidesVar.Value;
        displayGuidesVar.OnChange.AddListener(OnDisplayGuidesChanged);
	}

    void OnDisplayGuidesChanged(bool v)
    {
        lineRenderer.enabled = v;
    }

    void OnDestroy()
    {
        if (displayGuidesVar != null)
        {
            // Removing the listener stops the shared variable from calling into a destroyed guide.
            displayGuidesVar.OnChange.RemoveListener(OnDisplayGuidesChanged);
        }
    }

    void SetLineRenderer()
    {
        if (lineRenderer.enabled)
        {
            Vector3 groundPoint = transform.position;
            // Index 1 is the object; index 0 is the same point dropped to y = 0.01.
            lineRenderer.SetPosition(1, groundPoint);

            groundPoint.y = 0.01f;
            lineRenderer.SetPosition(0, groundPoint);

            if (meshRenderer)
            {
                // With a MeshRenderer, the colour field is overwritten each frame from its
                // material with alpha 0.5; without one, the inspector colour is used.
                color = meshRenderer.material.color;
                color.a = 0.5f;
            }

            lineRenderer.startColor = color;
            lineRenderer.endColor = color;

            GizmoDrawer.DrawGizmo("VOG:" + transform.name, groundPoint, Quaternion.Euler(90, 0, 0), Vector3.one * 0.1f, color, GizmoDrawer.Shape.Circle, false);
        }
    }

    void LateUpdate()
    {
        SetLineRenderer();
    }
}
