/*
 * Keeps one scene-wide instance that shows a polyline on one of three LineRenderers picked by
 * LineType, tinting it through a shared MaterialPropertyBlock. Each draw resets a frame counter,
 * and Update hides all three renderers on the second Update after the last draw, so a caller must
 * redraw every frame to keep a line visible.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineDrawer : MonoBehaviour {
	public LineRenderer defaultLine;
	public LineRenderer FloorLine;
	public LineRenderer trajectoryLine;

	private int ttl = 0;

	/// <summary>
	/// Alias members share values, so Dash, DottedLine and SimpleLines draw on defaultLine,
	/// ThinSmoothLine on trajectoryLine, and Other falls to the default case.
	/// </summary>
	public enum LineType {
		Default = 0,
		Floor = 1,
		Trajectory = 2,
		Other = 100,
		Dash = Default, DottedLine = Default, SimpleLines = Default, ThinSmoothLine = Trajectory
	}

	public static LineDrawer I;
	private static MaterialPropertyBlock block;

	/// <summary>
	/// The last enabled instance takes the static slot and a new property block, which drawLine
	/// needs.
	/// </summary>
	void OnEnable() {
		if (I != null && I!= this) {
			Debug.LogWarning("I LineDrawer occupied!");
		}

		I = this;
		block = new MaterialPropertyBlock();
	}

	void Start(){
	}

	float LengthOf(LineRenderer linerenderer){
		if (linerenderer) {
			Vector3[] positions = new Vector3[linerenderer.positionCount];
			if (linerenderer.GetPositions (positions) > 1) {// will return 0 until positions have been written to line renderer
				float totalLength = 0;
				for (int i = 0; i < positions.Length - 1; i++) {
					totalLength += Vector3.Distance (positions [i], positions [i + 1]);
				}
				return totalLength;
			}
		}
		return 0;
	}

	public static void DrawLine(Vector3[] positions, Color color, LineType line){
		if (I != null) {
			I.drawLine (positions, color, line);
		} else {
			Debug.LogWarning ("LineDrawer missing");
		}
	}
		
	protected void drawLine(Vector3[] positions, Color color, LineType line){

		LineRenderer lineRenderer = defaultLine;

		switch (line) {
		case LineType.Floor:
			lineRenderer = FloorLine;
			break;
		case LineType.Trajectory:
			lineRenderer = trajectoryLine;
			break;
		default:// LineType.Default:
			break;
		}

		if (lineRenderer) {
			lineRenderer.positionCount = positions.Length;
			lineRenderer.SetPositions (positions);
			block.SetColor ("_TintColor", color / 2); //intensity*2 of the color shows better in world space (used in standalone, not in URP)
			lineRenderer.SetPropertyBlock (block);
			lineRenderer.enabled = true;
			ttl = 0;
		}
	}

	/// <summary>
	/// Trace: a draw sets ttl to 0, the next Update lowers it to -1, and the one after calls Hide,
	/// which then repeats every frame until another draw.
	/// </summary>
	void Update(){
		if (ttl < 0) {
			Hide ();
		} else {
			ttl -= 1;
		}
	}

	void Hide() {
		FloorLine.enabled=false;
		trajectoryLine.enabled = false;
		defaultLine.enabled = false;
	
	}
}
