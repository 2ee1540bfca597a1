/*
 * Shows one license field in a Text each LateUpdate, selected by textType. The options are the
 * plan name (with an "Inactive" case and a trial suffix), an add-on label, the license type or the
 * role. The text falls back to "-" when there is no license or the add-on is absent. It then
 * copies real values into the tooltip and truncates the text to maxLength.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[RequireComponent(typeof(Text))]
public class TextFromLicense : MonoBehaviour
{
	public LicenseVariable license;

	public DataSourceActiveSubscriptions activeSubscriptions;

	public enum LicenseText
	{
		PLAN,
		TYPE,
		ROLE,
		VP_ADDON,
		FACE_ADDON,
	}

	public LicenseText textType;

	public int maxLength = 16;

	public Tooltip tooltip;

	private Text txt;

	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void LateUpdate()
	{
		var val = "-";

		if (license.Value != null)
		{
			if (textType == LicenseText.PLAN)
			{
				var plan = license.Value.PrimaryPlan;

				if (plan == PrimaryPlan.SMARTSUIT_PRO_INACTIVE)
				{
					val = "Inactive";
				}
				else
				{
					val = plan.ToString().ToLower().Capitalized();
					int daysLeft;
					// Only whether IsTrial reports true matters here; daysLeft is not used.
					if (activeSubscriptions.IsTrial(out daysLeft))
					{
						val += " trial";
					}
				}
				
			}
			else if (textType == LicenseText.VP_ADDON)
			{
				if (license.HasVp)
				{
					val = "Virtual Production";
				}
			}
			else if (textType == LicenseText.FACE_ADDON)
			{
				if (license.HasFaceTracking)
				{
					val = "Face Tracking";
				}
			}
			else if (textType == LicenseText.TYPE)
			{
				val = license.Value.type.Capitalized();
			}
			else if (textType == LicenseText.ROLE)
			{
				val = license.Value.role.Replace("_", " ").Capitalized();
			}

		}

		

		// A length above 1 excludes the "-" placeholder, so the tooltip keeps the last real value.
		if (tooltip != null && val.Length > 1)
		{
			tooltip.tip = val;
		}

		if (val.Length > maxLength)
		{
			// With maxLength 16, a 20-character value becomes its first 13 characters plus "...",
			// 16 in total. A maxLength below 3 makes Substring throw.
			val = val.Substring(0, maxLength-3) + "...";
		}
		
		txt.text = val;
		
	}

}
