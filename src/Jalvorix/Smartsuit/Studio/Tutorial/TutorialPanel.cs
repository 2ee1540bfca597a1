/*
 * Singleton panel that walks through tutorial steps. Each step shows one child of panelContainer,
 * lights one dot, runs the matching TutorialTarget's pre actions and places the panel beside it;
 * leaving a step runs its post actions. Start hides the panel and, unless the walkthrough is
 * already marked done, starts it once the first-time local settings are set, either immediately or
 * later via OnSettingChange. With useOnboardingTutorial true, its initial value, onShowTutorial is
 * invoked instead and targets are not gathered.
 */
using UnityEngine.Assertions;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio.Tutorial {

	/// <summary>
	/// A simple game object that acts like a walkthough step
	/// </summary>
	[StudioGenericComponent]
	public class TutorialPanel : StudioBehavior {

		public static TutorialPanel I;

		/// <summary>
		/// The order that the tutorial steps trigger
		/// </summary>
		private TutorialTarget[] targets;

		/// <summary>
		/// The set of panels that represent text for th tutorial
		/// </summary>
		public Transform panelContainer;

		/// <summary>
		/// The set of icons below the tutorial panels toi mark, which step in the walkthough, the tutorte is at.
		/// </summary>
		public Transform dotsContainer;

		/// <summary>
		/// The title of the tutorial
		/// </summary>
		public TextMeshProUGUI title;

		/// <summary>
		/// The current step place holder
		/// </summary>
		public int Step { get; private set; }

		private bool waitForLocalSettings;
		bool useOnboardingTutorial = true;

		[SerializeField]
		private UnityEngine.Events.UnityEvent onShowTutorial;

		void Awake () {
			I = this;
		}

		void Start () {
			base.Start();
			// -1 means no step is shown, and NotifyOldStep skips it.
			Step = -1;

			if (!useOnboardingTutorial) {
				targets = Resources.FindObjectsOfTypeAll<TutorialTarget>();
				targets = targets.OrderBySlow(x => x.tutorialStep).ToArraySlow();

				Debug.Log("Found targets: " + targets.Length);
			}

			// While the object is inactive LateUpdate does not run, so it never indexes targets
			// with Step -1.
			gameObject.SetActive(false);


			if (!this.GetSetting < bool > (SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough)) {
				if (this.GetSetting<bool>(SolutionSettingsManager.Setting.studio_first_time_local_settings)) {
					if (!useOnboardingTutorial) {
						StartWizard();
					} else {
						ShowOnboardingPanel();
					}
				} else {
					waitForLocalSettings = true;
				}
			}

		}

		void LateUpdate () {
			if (useOnboardingTutorial) {
				return;
			}
			// Keeps the panel following the target every frame while a step is shown.
			var V3Offset = (Vector3)targets[Step].panelOffset;

			transform.position = targets[Step].gameObject.transform.position + V3Offset;
		}

		protected override void OnSettingChange (SolutionSettingsManager.Setting setting, object value) {
			if (waitForLocalSettings && setting == SolutionSettingsManager.Setting.studio_first_time_local_settings && this.GetSetting < bool > (SolutionSettingsManager.Setting.studio_first_time_local_settings)) {
				if(!useOnboardingTutorial) {
					StartWizard();
				} else {
					ShowOnboardingPanel();
				}
			}
		}



		[StudioGenericMethod]
		public void StartWizard () {
			gameObject.SetActive(true);
			Step = 0;
			ShowStep(Step);
			// Marks the walkthrough as seen so Start will not open it again.
			SetSetting(SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough, true);
		}

		[StudioGenericMethod]
		public void NextStep () {
			NotifyOldStep(Step);
			gameObject.SetActive(true);
			Step++;
			// Steps wrap around: with 5 panels, step 4 goes to 0, and PreviousStep from 0 goes to
			// 4. targets needs an entry for each panel index.
			if (Step >= panelContainer.childCount) {
				Step = 0;
			}
			ShowStep(Step);
		}

		[StudioGenericMethod]
		public void PreviousStep () {
			NotifyOldStep(Step);
			gameObject.SetActive(true);
			Step--;
			if (Step < 0) {
				Step = panelContainer.childCount - 1;
			}
			ShowStep(Step);
		}

		[StudioGenericMethod]
		public void HideWizard () {
			NotifyOldStep(Step);
			Step = -1;
			TutorialMask.I.Hide();
			gameObject.SetActive(false);
		}

		[StudioGenericMethod]
		public void ShowOnboardingPanel () {
				onShowTutorial?.Invoke();
		}

		void NotifyOldStep (int step) {
			if (step != -1) {
				targets[step].TriggerFinish();
			}
		}
		void ShowStep (int step) {
			Step = step;
			targets[step].Trigger();

			title.text = "Step - " + step;
			
			for (int i = 0; i < panelContainer.childCount; i++) {
				panelContainer.GetChild(i).gameObject.SetActive(i == step);

				if(i == step) {
					var title1 = panelContainer.GetChild(i).name;
					if (title1.Contains("-")) 
					{
						// A child named "3-Calibrate" gives the title "Calibrate"; a name without
						// a dash becomes "3 - name".
						title1 = title1.Substring(title1.IndexOf('-') + 1);
						title.text = title1;
					} else {
						title.text = step + " - " + title1;
					}
				}
			}

			for (int i = 0; i < dotsContainer.childCount; i++) {
					// Color.white * 0.5 also halves alpha, giving (0.5,0.5,0.5,0.5).
					dotsContainer.GetChild(i).GetComponentPerformance<Image>().color = i == step ? Color.white : Color.white * 0.5f;
				}

			var V3Offset = (Vector3)targets[step].panelOffset;
			transform.position = targets[step].gameObject.transform.position + V3Offset;
		}
	}
}
