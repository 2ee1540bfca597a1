using UnityEngine;

public class stopglobalsound : MonoBehaviour {

	// Use this for initialization
	void Start () {
        globalAudio.StopSound ();
	}
	
}
