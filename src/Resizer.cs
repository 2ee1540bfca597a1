/*
 * A drag handle moves vertically inside the container and is kept within plus or minus half the
 * container's height. Each LateUpdate splits the container's height between the top and bottom
 * scrollers according to the handle's position.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Studio.Scripts.Definitions.Performance;

public class Resizer : MonoBehaviour, IDragHandler, IBeginDragHandler
{
	private Vector3 initialPosition = Vector3.zero;
	private Vector2 initialMouse = Vector2.zero;

	public RectTransform container;

	public RectTransform topScroller;
	public RectTransform bottomScroller;
	private RectTransform myTrans;

	/// <summary>
	/// Recording the starting position and pointer lets OnDrag apply the total displacement, so
	/// movement does not accumulate step by step.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		initialPosition = myTrans.localPosition;
		initialMouse = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 displacement = eventData.position - initialMouse;

		float newPos = initialPosition.y + displacement.y;

		// Example: for a container 400 high, the handle stays between -200 and 200.
		if (newPos > container.rect.height / 2f)
		{
			newPos = container.rect.height / 2f;
		}

		if (newPos < -container.rect.height / 2f)
		{
			newPos = -container.rect.height / 2f;
		}

		transform.localPosition = new Vector2(transform.localPosition.x, newPos);
	}

	// Start is called before the first frame update
	void Start()
	{
		myTrans = this.GetComponentPerformance<RectTransform>();
	}

	// Update is called once per frame
	void LateUpdate()
	{
		// Converts the handle's local y into a range from 0 to the height. Example: y 50 with
		// height 400 gives 250, so the bottom scroller is 250 and the top is 150.
		float y = myTrans.localPosition.y + container.rect.height / 2f;

		if (y > container.rect.height)
		{
			y = container.rect.height;
		}

		if (y < 0f)
		{
			y = 0f;
		}

		topScroller.sizeDelta = new Vector2(topScroller.sizeDelta.x, Mathf.Abs(container.rect.height - y));
		bottomScroller.sizeDelta = new Vector2(bottomScroller.sizeDelta.x, Mathf.Abs(y));
	}
}
