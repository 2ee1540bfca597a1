/*
 * Logs this object's name to the console when it is clicked.
 */
using UnityEngine;

public class BodyHelperArea : MonoBehaviour
{

	void Start()
	{

	}

	void Update()
	{

	}

	void OnMouseDown()
	{
		Debug.Log("Clicked!!!" + this.name);
	}
} // class BodyHelperArea
