/*
 * Opens webcam device 0 at 320x240 and 30 fps by default and shows the live feed as this
 * renderer's main texture.
 */
using UnityEngine;

public class webcamthismaterial : MonoBehaviour {

	WebCamTexture webbie;

	public int camWidth = 320;
	public int camHeight = 240;
	public int camFPS = 30;


	void Start () {
	
		for (int i=0; i<WebCamTexture.devices.Length; i++) {
			print (i + ":" + WebCamTexture.devices [i].name);
		}
		webbie = new WebCamTexture (WebCamTexture.devices [0].name, camWidth, camHeight, camFPS);

		GetComponent<Renderer>().material.SetTexture ("_MainTex",webbie);
	
		webbie.Play ();


	
	}
}
