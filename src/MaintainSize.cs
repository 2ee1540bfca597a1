/*
 * Each LateUpdate reapplies the configured size, local position and pivot to the RectTransform.
 * Each value is applied only when its flag is set, overriding any change made earlier in the
 * frame.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class MaintainSize : MonoBehaviour
{
	public bool maintainSize;
	public float width;
	public float height;

	private RectTransform rect;

	public bool maintainPosition;
	public Vector2 localPosition;

    public bool maintainPivot;
	public Vector2 pivot;

    void Start()
	{
		rect = this.GetComponentPerformance<RectTransform>();
	}

	void LateUpdate()
	{
		if (maintainSize)
		{
			// sizeDelta equals the rect size only when the anchors coincide.
			rect.sizeDelta = new Vector2(width, height);
		}

		if (maintainPosition)
		{
			rect.localPosition = localPosition;
		}

		// The pivot is applied every frame when maintainPivot is set.
		if (maintainPivot)
		{
			rect.pivot = pivot;
		}
	}

}
