/*
 * Draws a measuring ruler on UI over a render-texture camera view, linking two scene transforms.
 * Each Ruller groups two end-point rects and a line. Show activates one group, and Update smooths
 * both world points toward their targets each frame. It then projects the points through
 * UILineTools and stretches and rotates the line between them. ExecuteInEditMode makes Update run
 * in the editor too.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class UIRuller : MonoBehaviour
{
	public float tileAspect = 1f;
	public enum Straightness {Free,Horizontal,Vertical}
	
	[Serializable]
	public struct Ruller
	{
		public string name;
		public RectTransform pointA, pointB, line;
		public float OvershootLength;

		public void setActive(bool active)
		{
			if(pointA)pointA.gameObject.SetActive(active);
			if(pointB)pointB.gameObject.SetActive(active);
			if(line)line.gameObject.SetActive(active);
		}

		public bool ready()
		{
			return pointA && pointB && line;
		}
	}

	public Camera renderTextureCamera;
	public Ruller[] rullers;
	int activeset = 0;
	public Straightness Constrain;
	public Transform transformA,transformB;
	public float transitionSpeed;
	public bool tileTexture;
	public bool showEndPoints;
	Vector3 pA = Vector3.zero, pB=Vector3.zero;
	RectTransform[] endPoints;

	void Start()
	{
		// Both smoothed points start at the camera's position, and Show(-1) hides every ruler
		// until setTargets is called.
		pA = renderTextureCamera.transform.position;
		pB = pA;
		Show(-1);
	}

	/// <summary>
	/// Set two transforms in the scene to be linked by the ruler.
	/// </summary>
	/// <param name="contrain">Horizontal or Vertical for constrainging movement, or Free</param>
	public void setTargets(Transform A, Transform B, Straightness contrain)
	{
		transformA = A;
		transformB = B;
		Constrain = contrain;
		Show(0);
	}

	/// <summary>
	/// Deactivates every group, then activates the requested one only if the index is in range. Any
	/// other value leaves activeset at -1, which stops Update.
	/// </summary>
	public void Show(int rullerset)
	{
		bool valid = false;

		for (int i = 0; i < rullers.Length; i++)
		{
			rullers[i].setActive(false);
			if(i==rullerset)valid = true;
		}
		if(valid)
		{
			activeset = rullerset;
			rullers[rullerset].setActive(true);
		}
		else activeset = -1;
	}
	
	void Update()
	{
		if (0 > activeset || rullers.Length <= activeset || !renderTextureCamera || !transformA || !transformB) return;

		// Lerp moves the point a fraction transitionSpeed*deltaTime of the remaining distance. At
		// speed 5 and 60 fps, that is about 8% per frame.
		pA = Vector3.Lerp(pA, transformA.position, transitionSpeed*Time.deltaTime); // smooth it out a little
		Vector3 newPB = transformB.position;

		switch (Constrain)
		{
			case Straightness.Horizontal:
				// Constraints copy from transformA's raw position, not from the smoothed pA.
				// Horizontal keeps B level with A.
				newPB.y = transformA.position.y;
				break;
			
			case Straightness.Vertical:
				// Vertical puts B directly above or below A by matching both x and z.
				newPB.x = transformA.position.x;
				newPB.z = transformA.position.z;
				break;
			
			case Straightness.Free:
			default:
				break;
		}

		pB =  Vector3.Lerp(pB, newPB, transitionSpeed*Time.deltaTime); // smooth it out a little

		// Convert the object's world position to camera's viewport position and
		// apply the result to target's anchored position with custom helper function.
		UILineTools.TwoDeePosition(rullers[activeset].pointA, renderTextureCamera, pA);
		UILineTools.TwoDeePosition(rullers[activeset].pointB, renderTextureCamera, pB);
		UILineTools.LineUI(rullers[activeset].pointA, rullers[activeset].pointB, rullers[activeset].line,rullers[activeset].OvershootLength);
		// The end-point markers are turned to the same angle as the line.
		rullers[activeset].pointA.rotation = rullers[activeset].line.rotation;
		rullers[activeset].pointB.rotation = rullers[activeset].line.rotation;
		if(tileTexture)UILineTools.TileRawTexture(rullers[activeset].line,rullers[activeset].line.GetComponentPerformance<RawImage>(),tileAspect);
	}
}
