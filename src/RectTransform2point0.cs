using UnityEngine;

/// <summary>
/// Holds a RectTransform reference only; Start and Update do nothing.
/// </summary>
public class RectTransform2point0 : MonoBehaviour {
	public RectTransform copyTrans;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
