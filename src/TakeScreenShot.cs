/*
 * Runs a countdown started by ScreenShotTimer while fading the renderer's color from red toward
 * yellow. After a frame is rendered with the countdown at zero, it reads the screen into a JPG in
 * persistentDataPath and shows that image on the renderer. Unity calls OnPostRender only on
 * scripts attached to a camera.
 */
using UnityEngine;
using System.IO;

public class TakeScreenShot : MonoBehaviour {
	public float time=8;
	private float timer=8;
	bool scr;
	public int pictureNumber;
	Texture2D image;

	public Renderer _renderer;

	void Start () {
		
	}

	
	void Update () {
		if(timer>0){
			timer -= Time.deltaTime;
		}

		if (scr) {
			// The Lerp weight timer/time falls from 1 to 0, so with time 8 and 2 seconds left it
			// is 0.25.
			_renderer.material.color = Color.Lerp (Color.yellow, Color.red,1/time*timer);
		}
	}
	public void ScreenShotTimer(){
		timer = time;
		scr = true;
		_renderer.material.color = Color.Lerp (Color.white, Color.red, Random.value);
	}
	void OnPostRender(){
		if (scr && timer <= 0) {
			scr = false;
			string picName = "Jalvorix" + pictureNumber + ".png";
			picName = "jalvorix" + pictureNumber+".JPG";
			pictureNumber += 1;
			image = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
			image.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			image.Apply ();
			byte[] fileData = image.EncodeToJPG ();
			System.IO.File.WriteAllBytes (Application.persistentDataPath + "/" + picName, fileData);
			_renderer.material.mainTextureScale =new Vector2(1,1);
			_renderer.material.mainTexture =image;
			_renderer.material.color = Color.Lerp (Color.white, Color.green, Random.value);
			Debug.Log ("Click " + Application.persistentDataPath);
		}
	}
}
