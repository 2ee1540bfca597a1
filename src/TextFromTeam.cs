/*
 * Shows the current team's name in a Text, found by matching currentTeamId against the teams data
 * source. An empty name falls back to the capitalized team type. The text shows "-" when no id is
 * set or no team matches. Longer values go to the tooltip and are truncated.
 */
using System;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextFromTeam : MonoBehaviour
{
	public Jalvorix.Smartsuit.Studio.DataSourceTeams teams;
	
	public enum TeamText
	{
		NAME,
	}

	public TeamText textType;

	public int maxLength = 16;

	public Tooltip tooltip;

	private Text txt;

	public StringAlwaysRaiseVariable currentTeamId;
	
	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void LateUpdate()
	{
		var val = "-";

		if (textType == TeamText.NAME)
		{
			if (!string.IsNullOrEmpty(currentTeamId.Value))
			{
				foreach (var team in teams)
				{
					if (team.team_id == currentTeamId.Value)
					{
						if (!string.IsNullOrEmpty(team.name))
						{
							val = team.name;
						}
						else
						{
							val = team.type.ToLower().Capitalized();
						}
						
						// The first team with a matching id wins.
						break;
					}
				}
			}
		}

		if (tooltip != null && val.Length > 1)
		{
			tooltip.tip = val;
		}

		if (val.Length > maxLength)
		{
			// Keeps maxLength minus 3 characters and adds "...", so the result is exactly
			// maxLength long.
			val = val.Substring(0, maxLength-3) + "...";
		}
		
		txt.text = val;
		
	}

}
