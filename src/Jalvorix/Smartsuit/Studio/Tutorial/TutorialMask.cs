/*
 * Darkening overlay for the tutorial. Start clones the RawImage material so this instance owns its
 * copy, then Hide moves the image off screen. Highlight stretches the image over the screen and
 * sets its uvRect so the texture falls on a square around the target.
 */
using System.Threading;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Tutorial {
	[RequireComponent(typeof(RawImage))]
	public class TutorialMask : Threadable {

		private Material mat;

		public static TutorialMask I;

		private bool threadRunning;
		private Texture2D texture;
		private Thread t;

		private RectTransform myTrans;

		private Rect previousSize;

		RawImage img;

		MaterialPropertyBlock mpblock;

		void Awake () {
			I = this;
		}

		void Start () {
			myTrans = (RectTransform) transform;
			img = this.GetComponentPerformance<RawImage>();

			// The copy keeps changes from reaching the shared material asset.
			mat = Instantiate(img.material);
			img.material = mat;
			ResizeCanvas();
			previousSize = myTrans.rect;
			Hide();
		}

		void ResizeCanvas() {
		}

		public void Highlight(Vector3 position, float radius) {
			transform.position = Vector3.zero;
			myTrans.sizeDelta = new Vector2(Screen.width, Screen.height);
			CreateMask(position, radius);
		}

		void OnDestroy () {
			base.OnDestroy();
			if (t != null) {
				t.Abort();
			}
		}

		void CreateMask(Vector3 position, float radius) {
			var canvasRect = new Rect();
			var canvasSize = myTrans.sizeDelta;

			var offset = new Vector2((position.x - radius)/canvasSize.x, (position.y - radius) / canvasSize.y);


			float screenRatio = canvasSize.x / canvasSize.y;
			

			// Scale is canvas size over twice the radius on each axis, so the texture spans
			// 2·radius pixels. For example, at 1920×1080 with radius 100 and position (960,540),
			// scale is (9.6,5.4), offset is (0.448,0.407), uvRect starts at (-4.3,-2.2), and
			// texture u from 0 to 1 covers pixels 860 to 1060.
			var scale = new Vector2(canvasSize.y / radius * screenRatio, canvasSize.y / radius)/2;

			canvasRect.Set(scale.x * -offset.x, scale.y * -offset.y, scale.x, scale.y);

			img.uvRect = canvasRect;
		}

		void LateUpdate () {
			if(previousSize.width != myTrans.rect.width || previousSize.height != myTrans.rect.height) {
				previousSize = myTrans.rect;
				ResizeCanvas();
			}
		}

		public void Hide () {
			transform.position = new Vector3(-100000, 0, 0);
		}
	}
}
