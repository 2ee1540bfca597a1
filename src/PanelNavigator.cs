/*
 * Moves keyboard focus through a panel's Selectable list with Tab and Shift+Tab, and closes the
 * panel on Escape. The static top field marks the one navigator that reads input. Each Init makes
 * its navigator the top and remembers the previous top, and disabling the current navigator
 * restores that previous one. The selectables array is filled in the editor by Reset or
 * getSelectables, and the index arithmetic assumes it is not empty.
 */
using System.Security.Cryptography;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelNavigator : MonoBehaviour
{
	/// <summary>
	/// The navigator that was top before this one took over, handed back to top in OnDisable.
	/// </summary>
	PanelNavigator previousPanel;
	public static PanelNavigator top;
    public StudioPanel panel;
	public Selectable[] selectables;
	/// <summary>
	/// Set to -1 by Init and overwritten by catchSelected before each Tab step, so stepping always
	/// starts from the element that actually has focus.
	/// </summary>
	public int _index = 0;
	public bool selectOnEnable;
	/// <summary>
	/// selectit is a pending request to focus element 0, raised by selectOnEnable. firstselect
	/// stays true until select runs, so the first Tab picks an end of the list instead of stepping.
	/// </summary>
	bool selectit,firstselect;
	void Update()
	{
		if (!isCurrent) return;
		
		// select clears firstselect, so a Tab on this same frame falls through to a normal step.
		if (selectit) select(0);
		else if (firstselect && tab)
		{
			// The first Tab after enabling lands on element 0, or on the last element when Shift
			// is held. The return keeps the same key press from also counting as a step.
			if(shift)select(selectables.Length-1);
			else select(0);
			Debug.Log("First");
			return;
		}

		if (shift && tab) prevSelectable();
		else if(tab) nextSelectable();
		else if(esc) ClosePanel();
		
	}

	void OnEnable()
	{
		Init();
	}

	void OnDisable()
	{
		// Only the current top hands control back, so disabling a navigator that is not on top
		// leaves top unchanged.
		if(isCurrent)top = previousPanel;
	}

	public void Init()
	{
		// Re-running Init on the current top keeps its stored previous navigator, so it never
		// points at itself.
		if(top != this)previousPanel = top;
		top = this;
		_index = -1;
		if(selectOnEnable)selectit = true;
		firstselect = true;
	}

	public void ClosePanel()
	{
		// Panels whose type derives from AuthPanel are not hidden by Escape.
		if(panel&& !panel.GetType().IsSubclassOf(typeof(AuthPanel)))panel.HidePanel();
	}

	public void nextSelectable()
	{
		// If focus is on nothing in the list, currentSelected yields 0, so the step starts from
		// element 0.
		catchSelected();
		clampIndex(1);
		select(_index);
	}

	public void prevSelectable()
	{
		catchSelected();
		clampIndex(-1);
		select(_index);
	}

	public void Deselect()
	{
		EventSystem.current.SetSelectedGameObject(null, null);
		_index = 0;
	}

	public void select(int index)
	{
		selectit = false;
		firstselect = false;
		Debug.Log("Select "+index);
		EventSystem.current.SetSelectedGameObject(selectables[index].gameObject, null);
		var input = selectables[index].GetComponentPerformance<InputField>();
		// Puts the caret before the last character, or at 0 for empty text. For example, "abc"
		// gives position 2.
		if (input) input.selectionFocusPosition = Mathf.Max(0, input.text.Length - 1);
	}

	public void getSelectables()
	{
		selectables = this.GetComponentsInChildrenPerformance<Selectable>();
	}
	
	
	/// <summary>
	/// "Shift" is a button name from the Input Manager, not a key code.
	/// </summary>
	bool shift {	get	{			return Input.GetButton("Shift");		}	}
	bool tab {	get	{			return Input.GetKeyDown(KeyCode.Tab);		}	}
	bool esc {	get	{			return Input.GetKeyDown(KeyCode.Escape);		}	}

	void catchSelected()
	{
		_index = currentSelected();
	}

	bool checkSelected()
	{
		return selectables[_index].gameObject == EventSystem.current.currentSelectedGameObject.gameObject;
	}

	int currentSelected()
	{
		for (int i = 0; i < selectables.Length; i++) 
			if (selectables[i].gameObject == EventSystem.current.currentSelectedGameObject) return i;
		return 0;
	}

	void clampIndex(int add = 0)
	{
	
		// Wraps the step around the list. With 4 elements, 3+1 gives 0, and 0-1 gives 3.
		_index = Mathf.FloorToInt(Mathf.Repeat(_index+add, selectables.Length));

		if(selectables[_index].gameObject.activeInHierarchy) return;

		while (_index > 0 && _index < selectables.Length && !selectables[_index].gameObject.activeInHierarchy) _index += add;
		_index = Mathf.FloorToInt(Mathf.Repeat(_index, selectables.Length));
		
	}

	public bool isCurrent
	{
		get { return this == top; }
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		
		for (int i = 0; i < selectables.Length; i++)
		{
			// The colour fades from white to green along the Tab order.
			Gizmos.color = Color.Lerp(Color.white, Color.green, (1f / (selectables.Length - 1)) * i);
			Gizmos.DrawSphere(selectables[i].transform.position,5f);
			if(i>0) CurveGizmo(selectables[i-1].transform.position,selectables[i].transform.position);
			else
			{
				Gizmos.color = Color.yellow;
				// The yellow segment runs from the last element back to the first and shows where
				// Tab wraps around.
				CurveGizmo(selectables[selectables.Length-1].transform.position,selectables[i].transform.position);
			}
		}
	}

	internal void CurveGizmo(Vector3 position1, Vector3 position2)
	{
		// Each link bends at its midpoint, shifted by the fixed offset (5,5,-10), and is drawn as
		// two lines.
		Vector3 mid = (position1 + position2) / 2f + new Vector3(5, 5, -10);
		Gizmos.DrawLine(position1, mid);
		Gizmos.DrawLine(mid, position2);
	}

	private void Reset()
	{
		// Unity calls Reset when the component is added or reset in the editor, which fills in the
		// panel and the selectables.
		panel = this.GetComponentPerformance<StudioPanel>();
		getSelectables();
	}
}
