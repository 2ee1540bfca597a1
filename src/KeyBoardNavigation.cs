/*
 * Gives Tab and Shift+Tab focus cycling. Start makes firstObject the EventSystem's first
 * selection. Each Tab press moves the selection down, or up with Shift, to the next Selectable,
 * falling back to the first one when there is none.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyBoardNavigation : MonoBehaviour {

	EventSystem system;
	public Selectable firstObject;

	void Start ()
	{
	    system = EventSystem.current;
	    system.firstSelectedGameObject = firstObject.gameObject;

		Debug.Log(system.firstSelectedGameObject.name);
	}
	
	public void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			if (system.currentSelectedGameObject == null)
			{
				system.SetSelectedGameObject(system.firstSelectedGameObject, new BaseEventData(system));
				return;
			}

			Selectable selectableGameObject = null;

			// Shift is read as a named virtual button, so an input axis called Shift must exist in
			// the Input Manager or GetButton throws.
			if (Input.GetButton("Shift"))
			{
				// Needs a current selection; when nothing is selected, firstSelectedGameObject
				// is selected above instead.
				selectableGameObject = system.currentSelectedGameObject.GetComponentPerformance<Selectable>().FindSelectableOnUp();
				if (selectableGameObject == null)
				{
					selectableGameObject = system.firstSelectedGameObject.GetComponentPerformance<Selectable>();
				}
			}
			else
			{
				selectableGameObject = system.currentSelectedGameObject.GetComponentPerformance<Selectable>().FindSelectableOnDown();
				if (selectableGameObject == null)
				{
					selectableGameObject = system.firstSelectedGameObject.GetComponentPerformance<Selectable>();
				}
			}

			if (selectableGameObject != null)
			{
				// Pointer exit and enter are sent by hand so hover highlighting follows the
				// keyboard selection.
				var input = system.currentSelectedGameObject.GetComponentPerformance<Selectable>();
				if (input != null) input.OnPointerExit(new PointerEventData(system));

                input = selectableGameObject.GetComponentPerformance<Selectable>();
				if (input != null) input.OnPointerEnter(new PointerEventData(system));
				system.SetSelectedGameObject(selectableGameObject.gameObject, new BaseEventData(system));
			}

		}

	}
}
