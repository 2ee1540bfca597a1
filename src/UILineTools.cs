/*
 * Static helpers that place UI elements over a camera's RenderTexture view and draw straight UI
 * lines between two rect points.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.Collections;
using UnityEngine.UI;

public class UILineTools
{

	public static void TwoDeePosition(RectTransform point, Camera camera, Vector3 world)
	{
		if (point == null) return;
		// Positions are scaled by the target texture's size, so a camera without one cannot be
		// mapped.
		if (null == camera.targetTexture)
		{
			Debug.Log("Target texture not assigned for " + camera.name);
			return;
		}

		Vector2 textureSize = new Vector2(camera.targetTexture.width, camera.targetTexture.height);

		// The screen point is converted into fractions of the target texture. For example, a
		// 1024x512 texture and a point (512,128) give (0.5,0.25), and a 400x200 parent then gives
		// (200,50).
		Vector3 screenPosition = camera.WorldToScreenPoint(world);

		// Coordinates of the target object in viewport as a percentage.
		Vector2 viewport = new Vector2(1.0f / textureSize.x * screenPosition.x,
			1.0f / textureSize.y * screenPosition.y);

		// Target size in the parent frame.
		Vector2 frameSize = point.parent.GetComponentPerformance<RectTransform>().rect.size;

		// Anchoring both corners at the bottom-left makes anchoredPosition an offset from the
		// parent's lower-left corner.
		point.anchorMax = Vector2.zero;
		point.anchorMin = Vector2.zero;
		point.anchoredPosition = new Vector2(frameSize.x * viewport.x, frameSize.y * viewport.y);
	}

	/// <summary>
	/// Tile a RawImage better and re-use the result for the line thickness
	/// </summary>
	public static void TileRawTexture(RectTransform rectt, RawImage rawImage, float aspect = 1f)
	{
		Vector2 size = rectt.sizeDelta;
		Rect rect = rawImage.uvRect;
		// The horizontal UV span grows with the rect's width-to-height ratio. A 300x20 rect with
		// aspect 1 gives a UV width of 15.
		var w = 1f * size.x / size.y;
		rect.width = w*aspect;
		rawImage.uvRect = rect;
	}

	public static void LineUI(RectTransform anchorA, RectTransform anchorB, RectTransform line, float overshoot = 0)
	{
		line.position = (anchorA.position + anchorB.position) / 2;
		// The angle is measured from world left to the A-to-B direction, with its sign taken from
		// the height difference, and is used as the line's z rotation.
		float angle = Vector3.Angle(Vector3.left, anchorB.position - anchorA.position) *
		              Mathf.Sign(anchorA.position.y - anchorB.position.y);
		line.rotation = Quaternion.Euler(0, 0, angle);

		// The world distance is divided by the UI scale factor to convert it to canvas units. The
		// overshoot is added at both ends, so a distance of 200 at scale 2 with overshoot 5 gives
		// a width of 110.
		var length = Vector3.Distance(anchorB.position, anchorA.position)/UIScaler.I.scaleFactor.Value;
		line.sizeDelta = new Vector2(length + overshoot * 2, line.sizeDelta.y);
	}
}
