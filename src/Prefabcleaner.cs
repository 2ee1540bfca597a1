/*
 * On Awake, immediately destroys every component on its own GameObject except the Transform and
 * those listed in KeepTheese.
 */
using System.Collections.Generic;
using UnityEngine;

public class Prefabcleaner : MonoBehaviour {


	public List<Component> KeepTheese = new List<Component>();
	
	
	// On Play... Destroy all components that are not kept
	void Awake()
	{
		CleanPrefab(gameObject, KeepTheese);
		enabled = false;
	}

	public static void CleanPrefab(GameObject go, List<Component> keepcomponents)
	{
		foreach (Component comp in go.GetComponents<Component>())
		{
			if (comp.GetType() != typeof(Transform) && !keepcomponents.Contains(comp))
			{
				DestroyImmediate(comp);
			}
		}
	}

	/// <summary>
	/// Editor menu item that refills KeepTheese with the current components, leaving out the
	/// Transform and this cleaner itself.
	/// </summary>
	[ContextMenu("Add Current Components")]
	private void AddCurrent()
	{
		KeepTheese.Clear();
		foreach (Component comp in gameObject.GetComponents<Component>())
		{
			if (comp.GetType() != typeof(Transform) && comp != this)
			{
				KeepTheese.Add(comp);
			}
		}
	}
}
