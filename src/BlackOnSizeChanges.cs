/*
 * Hides the UI whose component is held by hider while the game window is being resized, and shows
 * it again once resizing settles. Each frame compares the screen size with the size saved on the
 * previous frame. A change sets a short cooldown, and the component stays disabled until that
 * cooldown runs out.
 */
using UnityEngine;

public class BlackOnSizeChanges : MonoBehaviour
{
	int lastScreenWidth = 0;
	int lastScreenHeight = 0;

	public float cooldown;
	public UIHider hider;

	bool hide;

	Vector3 cur;
	// Start is called before the first frame update
	void Start()
	{
		setSize();
	}

	void LateUpdate()
	{
		bool mouse = Input.GetMouseButton(0) || Input.GetButtonDown("Fire1") || Input.touchCount > 0;

		if (cooldown > 0)
		{
			Debug.Log(mouse);
		}
		


		if (!mouse) {
			// The cooldown only counts down while no mouse button or touch is held. Example: 0.08
			// drops by 0.016 per frame at 60 fps and reaches 0 after about five frames. Clamp01
			// keeps it in the range 0 to 1.
			cooldown = Mathf.Clamp01(cooldown - Time.deltaTime);
		}//do stuff that determines cooldown
		if (!testSize())
		{
			cooldown = 0.08f;
		}//set the cooldown when the window size changes


		hide = cooldown != 0;

		// The component is written only when its state is wrong. Its enabled flag matching hide
		// means it should be flipped.
		if (hider.component.enabled == hide)
		{
			hider.component.enabled = !hide;
		}//do stuff that enables/disables components/gameobjects

		// This has to run after testSize, so that the next frame compares against this frame's
		// size.
		setSize();
	}

	bool testSize()
	{
		if (lastScreenHeight == Screen.height && lastScreenWidth == Screen.width)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	void setSize()
	{
		lastScreenHeight = Screen.height;
		lastScreenWidth = Screen.width;
		cur = Input.mousePosition;
	}

	bool curChanged()
	{
		if (Vector3.Distance(cur, Input.mousePosition) > 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}


	bool outofwindow()
	{
		if (Input.mousePosition.x <= 0 || Input.mousePosition.y <= 0 || Input.mousePosition.x >= Screen.width - 1 || Input.mousePosition.y >= Screen.height - 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}




}
