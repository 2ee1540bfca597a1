/*
 * Each frame, until a GameObject named FloorName exists, it tries to find that object. On the
 * first frame it is found, it caches the object's transform and moves every Walker to its position
 * and rotation once. The first instance to run Start becomes Instance.
 */
using UnityEngine;

public class JalvorixFloor : MonoBehaviour {

	public string FloorName;
	public Transform floor;
	public Transform[] Walkers;
	public static JalvorixFloor Instance;

	void Start () {
		if (Instance == null) {
			Instance = this;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if (floor == null) {
			GameObject newfloor = GameObject.Find (FloorName);
			if (newfloor != null) {
				floor = newfloor.transform;
				for (int i = 0; i < Walkers.Length; i++) {
					Walkers [i].position = floor.position;
					Walkers [i].rotation = floor.rotation;
				}

			}
		}

	}


}
