/*
 * Its one public method only writes a debug log message.
 */
using UnityEngine;

public class PlayTutorial : MonoBehaviour {

	public void PlayTutorialVideo(){
		Debug.Log ("No thing happens");
	}
}
