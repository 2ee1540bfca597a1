/*
 * Marks a scene object as one tutorial step. TutorialPanel calls Trigger on entering the step,
 * which runs preActions then preUnityActions, and TriggerFinish on leaving it, which runs the post
 * set. While the UI is loaded and the panel's Step equals tutorialStep, LateUpdate asks the mask
 * to highlight this object every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit3.dev.scripts.Shared;

namespace Jalvorix.Smartsuit.Studio.Tutorial {

	public class TutorialTarget : Threadable, ITestable {

		[Tooltip("The tutorial step that this should be trigered")]
		public int tutorialStep;
		public Vector2 targetOffset = Vector2.zero;
		public float radius = 100;
		public Vector2 panelOffset = new Vector2 (200, 0);

		public GenericAction[] preActions;
		public GenericAction[] postActions;
		public UnityEvent preUnityActions;
		public UnityEvent postUnityActions;

		/// <summary>
		/// The implicit Vector2 to Vector3 conversion sets z to 0.
		/// </summary>
		private Vector3 V3Offset { get { return targetOffset; } }

		void Start () {

		}

		[ContextMenu("Execute pre actions")]
		public void ExecutePreActions () {
			foreach(var action in preActions) {
				action.Execute();
			}
			preUnityActions.Invoke();
		}

		[ContextMenu("Execute post actions")]
		public void ExecutePostActions () {
			foreach (var action in postActions) {
				action.Execute();
			}
			postUnityActions.Invoke();
		}

		public void Trigger () {
			ExecutePreActions();
		}

		public void TriggerFinish () {
			ExecutePostActions();
		}
		
		void LateUpdate () {
			if (UI_Loader.FullyLoaded && TutorialPanel.I.Step == tutorialStep) {
				TutorialMask.I.Highlight(transform.position + V3Offset, radius);
			}
		}

		public bool UnityTest () {
			// Pre actions are checked first, and the first failure returns false.
			foreach (var action in preActions) {
				if (!action.UnityTest()) {
					return false;
				}
			}

			foreach (var action in postActions) {
				if (!action.UnityTest()) {
					return false;
				}
			}
			return true;
		}

		public string DebugUnityTest () {
			string debug = "";
			foreach (var action in preActions) {
				debug+=action.DebugUnityTest();
			}

			foreach (var action in postActions) {
				debug+=action.DebugUnityTest();
			}
			return debug;
		}
	}
}
