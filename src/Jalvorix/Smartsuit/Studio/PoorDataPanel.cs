/*
 * Shows a warning panel after enough suit sensors have reported magnetic interference for long
 * enough. It then waits for a stretch of good data before the panel may appear again.
 */
using UnityEngine;
using UnityEngine.UI;
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
	public class PoorDataPanel : StudioPanel
	{
		public int minSensorsWithMagnet = 1;
		public float minSecondsToAppear = 4f;
		private float continiousTime;

		[Tooltip("Time to pass with sensors in good state, until the panel can be shown again.")]
		public float coolDownTime = 15f;
		private float continiousCoolDown;

		private bool canBeSheen = true;

		public Toggle displayToggle;

		private void Start()
		{
			base.Start();
			HidePanel();
		}

		public override void ShowPanel()
		{
			base.ShowPanel();

			// The toggle shows the inverse of the stored setting, so a checked toggle means
			// warnings are suppressed; SetPoorDataDisplayValue writes the inverse back.
			displayToggle.isOn = !this.GetSetting<bool>(NorreNix.SolutionSettingsManager.Setting.studio_bool_poor_data_warning);
		}

		public void SetPoorDataDisplayValue(bool val)
		{
			SetSetting(NorreNix.SolutionSettingsManager.Setting.studio_bool_poor_data_warning, !val);
		}

		protected override void LateUpdateAnyway()
		{
			if (gameObject.activeSelf)
			{
				//Don't bother to count continious time if the panel is already enabled.
				//Reset it instead.
				continiousCoolDown = 0f;
				continiousTime = 0f;
				return;
			}
			// Interference is counted across every sensor of every live suit, not per suit.
			int numSensorsWithMag = 0;
			foreach (var suit in LiveAliveSuits)
			{
				foreach (var mcu in suit.CurrentState.sensors)
				{
					if (mcu.MagneticInterference)
					{
						numSensorsWithMag++;
					}
				}
			}
			if (numSensorsWithMag >= minSensorsWithMagnet)
			{
				continiousTime += Time.deltaTime;
				continiousCoolDown = 0f;
			}
			else
			{
				continiousTime = 0f;
				continiousCoolDown += Time.deltaTime;

			}

			// With the defaults, one interfering sensor for 4 consecutive seconds shows the panel
			// once, and only if the setting allows warnings.
			if (canBeSheen && continiousTime >= minSecondsToAppear && this.GetSetting<bool>(NorreNix.SolutionSettingsManager.Setting.studio_bool_poor_data_warning))
			{
				canBeSheen = false;
				ShowPanel();
			}

			// The panel can be shown again only after 15 consecutive seconds with fewer than
			// minSensorsWithMagnet interfering sensors. That time accumulates only while the panel
			// is hidden.
			if (!canBeSheen && continiousCoolDown >= coolDownTime)
			{
				canBeSheen = true;
			}
		}
	}
}
