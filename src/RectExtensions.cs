/*
 * Rect helpers that read or move the right and top edges, test overlap on one axis, and build a
 * world-position Rect from a RectTransform.
 */
using UnityEngine;

public static class RectExtensions
{
	public static float EndX(this Rect rect)
	{
		return rect.x + rect.width;
	}

	/// <summary>
	/// The rect is passed by reference, so the caller's rect takes the new width.
	/// </summary>
	public static void EndX(ref this Rect rect, float end)
	{
		rect.width = end - rect.x;
	}

	public static float EndY(this Rect rect)
	{
		return rect.y + rect.height;
	}

	public static void EndY(ref this Rect rect, float end)
	{
		rect.height = end - rect.y;
	}

	public static bool IntersectsX(this Rect rect, Rect other)
	{
		// Edges that touch count as overlap: spans 0 to 10 and 10 to 20 return true, because
		// neither comparison is true at the shared edge.
		return !(rect.x > other.EndX()) && !(rect.EndX() < other.x);
	}

	public static bool IntersectsY(this Rect rect, Rect other)
	{
		return !(rect.y > other.EndY()) && !(rect.EndY() < other.y);
	}

	public static Rect GetWorldRect(this RectTransform rt)
	{
		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		Vector3 bottomLeft = corners[0];

		Vector2 localSize = new Vector2(rt.rect.size.x, rt.rect.size.y);

		// The position comes from the world bottom-left corner, but width and height are the local
		// rect size, so scale and rotation do not change the size.
		return new Rect(bottomLeft, localSize);
	}
}
