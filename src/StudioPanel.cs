/*
 * Manages modal-style UI panels that share a static registry: opening a panel is refused while
 * another registered blocking panel is active, and that blocking panel buzzes instead. Showing a
 * panel activates it and aligns it to its hook. It can also add a full-screen click catcher behind
 * the panel while raising the canvas sorting order, and hiding reverses the blocker and sorting
 * change. Only panels that called RegisterSelf, including through the parameterless HidePanel,
 * take part in the blocking check.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete("Use the FloatingPanel class instead...")]

public class StudioPanel : StudioBehavior
{
	static List<StudioPanel> Panels = new List<StudioPanel>();

	[System.Serializable]
	public struct PanelSettings
	{
		public bool blockClicksBehind;
		public bool outsideClicksHidePanel;
		public bool DoNotChangeCanvasSorting;
		public Color background;
        public Image baseFrame;
		public GameObject overlayFill;
		public bool NoBlocking;
		public bool IgnoreBlocking;
		public bool ignoreCatcher;
	}

	public PanelSettings settings;
	Button clickBlocker;
	int canvasDepth;
	public PanelRegionManager.PanelHook currentHook;

	public RectTransform rectTransform => this.GetComponentPerformance<RectTransform>();

	public virtual void RegisterSelf()
	{
		if (!Panels.Contains(this))
		{
			Panels.Add(this);
		}
	}

	public static bool AllowedToOpenPanel()
	{
		// Destroyed panels compare equal to null in Unity, so they are dropped before the check.
		Panels.RemoveAll(p => p == null);
		foreach (var panel in Panels)
		{
			// The first active panel that does not opt out with NoBlocking vetoes the open.
			if (!panel.settings.NoBlocking)
				if (panel.gameObject.activeInHierarchy)
				{
					panel.Buzz();
					Debug.Log("Panel  blocks : " + panel.name);
					return false;
				}
		}
		return true;
	}

	public virtual void HidePanel()
	{
		if (settings.overlayFill)
		{
			settings.overlayFill.SetActive(false);
		}
		// Hiding through this overload also registers the panel, so it later blocks others while
		// shown; the bool overload does not register it.
		RegisterSelf();
		gameObject.SetActive(false);
		ClickBlocker(false);
	}

	public virtual void HidePanel(bool force = false)
	{

		if (settings.overlayFill)
		{
			settings.overlayFill.SetActive(false);
		}

		Debug.Log("Hides Panel: " + name);
		gameObject.SetActive(false);
		ClickBlocker(false);
	}

	public void setHook(PanelRegionManager.PanelHook newhook)
	{
		UnityEngine.Debug.Log("Setting hook!!");
		currentHook = newhook;
	}

	public void refreshHook()
	{
		currentHook.Align(rectTransform);
	}

	public virtual void MovePanel(PanelRegionManager.PanelHook hook)
	{
		hook.Align(rectTransform);
	}

	public virtual void ShowPanel(PanelRegionManager.PanelHook newhook)
	{
		if (!settings.IgnoreBlocking)
		{
			if (!AllowedToOpenPanel())
			{
				return;
			}
		}
		setHook(newhook);

		ShowPanel();
	}


	public virtual void ShowPanel()
	{
		if (!settings.IgnoreBlocking)
		{
			if (!AllowedToOpenPanel())
			{
				return;
			}
		}

		if (settings.overlayFill)
		{
			settings.overlayFill.SetActive(true);
		}
		// Showing an already visible panel buzzes it instead of re-enabling it, and fills
		// baseFrame first so a flash has an image to use.
		if (gameObject.activeSelf)
		{
			if (settings.baseFrame == null)
			{
				settings.baseFrame = this.GetComponentPerformance<Image>();
			}
			Buzz();
		}
		else
		{
			gameObject.SetActive(true);
			ClickBlocker(true);
		}

		// Aligns to the hook last stored by setHook.
		currentHook.Align(rectTransform);
	}

	public virtual void Buzz()
	{

	}

	protected IEnumerator buzz()
	{
		iTween.ShakeRotation(gameObject, iTween.Hash("z", 5, "time", .5f));
		yield return new WaitForSeconds(.5f);
		transform.rotation = Quaternion.identity;
	}


	public void OutOfPanelClick()
	{
		Debug.Log("Clicks outside of panel " + name);
		if (settings.outsideClicksHidePanel)
		{
			HidePanel();
		}
	}

	void ClickBlocker(bool setactive)
	{
		ClickCatcher();

		// The blocker and the sorting change apply only when showing and when one of the two click
		// options is on; otherwise both are turned off.
		var resultActive = (settings.blockClicksBehind || settings.outsideClicksHidePanel) ? setactive : false;
		if (clickBlocker)
		{
			clickBlocker.gameObject.SetActive(resultActive);
		}

		var cvs = this.GetComponentInParentPerformance<Canvas>();


		if (!settings.DoNotChangeCanvasSorting)
		{
			if (resultActive)
			{
				// Saves the current order and raises it by 10,000, so 5 becomes 10,005, and hiding
				// restores 5.
				canvasDepth = cvs.sortingOrder;
				cvs.sortingOrder = canvasDepth + 10000;
				Debug.Log(name + " set canvas to " + cvs.sortingOrder);
			}
			else
			{
				cvs.sortingOrder = canvasDepth;
			}
		}
	}

	void ClickCatcher()
	{
		if (clickBlocker != null && clickBlocker.image)
		{
			clickBlocker.image.color = settings.background;
		}
		else
		{
			if (settings.ignoreCatcher)
			{
				// With ignoreCatcher no catcher is created and clickBlocker stays null, so every
				// call re-centres the panel on screen instead.
				transform.position = new Vector2(Screen.width / 2, Screen.height / 2);
				return;
			}

			var clicker = new GameObject("Catch clicks outside of panel");
			clicker.transform.parent = transform.parent;
			// The catcher goes last and then the panel is moved after it, so the panel draws above
			// the catcher while the catcher covers everything behind.
			clicker.transform.SetAsLastSibling();
			transform.SetAsLastSibling();

			var image = clicker.AddComponent<Image>();
			var rt = clicker.GetComponentPerformance<RectTransform>();

			// Anchors from -100 to 100 of the parent stretch the catcher far beyond the screen, so
			// any click outside the panel lands on it.
			rt.anchorMin = Vector2.one * -100;
			rt.anchorMax = Vector2.one * 100;
			rt.anchoredPosition = Vector2.zero;
			rt.localPosition = Vector2.zero;

			image.color = settings.background;
			clickBlocker = clicker.AddComponent<Button>();

			clickBlocker.transition = Selectable.Transition.None;
			clickBlocker.navigation = new Navigation() { mode = Navigation.Mode.None };
			clickBlocker.onClick.AddListener(delegate () { OutOfPanelClick(); });
			canvasDepth = this.GetComponentInParentPerformance<Canvas>().sortingOrder;
		}
	}
}
