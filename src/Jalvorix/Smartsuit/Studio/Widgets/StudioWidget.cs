/*
 * Base for in-scene widgets that hold a Value of type R and raise drag-start, change and
 * change-done events. Instances with isMaster set act as hidden templates. CreateWidget clones the
 * first master of type T, activates the clone and makes it a non-master with the given title and
 * value.
 */
using TMPro;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio.Widgets {
	public abstract class StudioWidget<R> : StudioBehavior {

		public R Value { get; set; }

		public delegate void WidgetDelegate ();

		public event WidgetDelegate OnDragStart;
		public event WidgetDelegate OnChange;
		public event WidgetDelegate OnChangeDone;

		private bool isMaster = true;

		public TextMeshPro title;
		public float scaleFactor = 1;
		protected bool canZoom { get; set; }

		#region Delegates implementations

		protected void TriggerStart () {
			OnDragStart?.Invoke();
		}

		protected void TriggerChange () {
			OnChange?.Invoke();
		}

		protected void TriggerChangeDone () {
			OnChangeDone?.Invoke();
		}
		#endregion

		public static T CreateWidget<T> (string title, R defaultValue) where T : StudioWidget<R> {

			Debug.LogWarning("Trying to create widget of type : " + typeof(T).FullName);

			// Includes inactive objects, so hidden masters are found; returns null when none is a
			// master.
			var widgets = Resources.FindObjectsOfTypeAll<T>();

			Debug.LogWarning("Trying to create widget of type : " + widgets.Length);

			foreach (var widget in widgets) {

				Debug.LogWarning("Widget check: " + widget.isMaster.ToString());
				if (widget.isMaster) {
					Debug.LogWarning("Creating position widget");
					var newWidget = Instantiate(widget);
					newWidget.gameObject.SetActive(true);
					newWidget.transform.position = Vector3.zero;
					newWidget.Init(false, title, defaultValue);
					return newWidget;
				}
			}

			return null;
		}

		protected new void Start () {
			base.Start(); // Let active check run first.

			// Masters hide themselves once Start has run.
			if (isMaster)
				gameObject.SetActive(false);

			canZoom = true;
		}

		protected void LateUpdate() {
			if (canZoom) {
				// Scale grows with camera distance so the widget keeps about the same screen size;
				// a distance of 10 with scaleFactor 2 gives scale 5.
				var scale = Vector3.Distance(FenroVik.CameraNavigation.I.navCamera.transform.position, transform.position) / scaleFactor;
				transform.localScale = new Vector3(scale, scale, scale);
			}

			// Points the title's forward axis straight away from the camera so its text faces the
			// viewer.
			title.transform.LookAt(2 * title.transform.position - FenroVik.CameraNavigation.I.navCamera.transform.position);
		}

		private void Init (bool pIsMaster, string pTitle, R defaultValue) {
			isMaster = pIsMaster;
			title.text = pTitle;
			Value = defaultValue;
		}

		public void DestroyWidget () {
			Destroy(gameObject);
		}
	}

}
