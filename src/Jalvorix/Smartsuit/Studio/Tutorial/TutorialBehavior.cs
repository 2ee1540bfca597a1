/*
 * Base for components that react to tutorial steps. Step is one static value shared by all
 * instances, and setting it raises a static event that calls OnStepChange on each subscribed
 * instance.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Tutorial {
	/// <summary>
	/// Base class for classes that act apon tutorial steps.
	/// </summary>
	public class TutorialBehavior : StudioBehavior {

		protected delegate void OnStepChangeDel ();
		protected static event OnStepChangeDel OnStepChangeEvent;

		private static TutorialTarget[] _Targets;
		protected static TutorialTarget[] Targets {
			get {
				if(_Targets == null) {
					// Looked up once and cached in a static field, including inactive objects,
					// sorted by tutorialStep; targets created later are not included.
					_Targets = Resources.FindObjectsOfTypeAll<TutorialTarget>();
					_Targets = _Targets.OrderBySlow(x => x.tutorialStep).ToArraySlow();
				}
				return _Targets;
			}
		}

		private static int _Step;
		protected int Step {
			get {
				return _Step;
			}
			set {
				_Step = value;
				if(OnStepChangeEvent!=null)
					OnStepChangeEvent();
			}
		}

		protected new void Start () {
			base.Start();
			if(this.StudioBehaviorAcceptMethod("OnStepChange"))
				OnStepChangeEvent += OnStepChange;
		}

		void OnDestroy() {
			base.OnDestroy();
			if (this.StudioBehaviorAcceptMethod("OnStepChange"))
				OnStepChangeEvent -= OnStepChange;
		}
		protected virtual void OnStepChange() {
		}
	}
}
