/*
 * Fills a team button from a title, an id and a license, and on click makes that team the current
 * one. SetTeam hides the optional parts first. With no license it greys out and disables the
 * button; otherwise it shows the role, the VP icon and a plan badge sized per plan. SelectTeam
 * writes the shared current-team variable and hands the previous id to teamIdToRevoke.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class TeamButton : MonoBehaviour
{

    public StringAlwaysRaiseVariable currentTeamId;
    public StringVariable teamIdToRevoke;
    public int maxTeamNameLength = 9;
    public Image planImage;
    public Text planText;
    public Text inactiveText;
    public Text titleText;
    public Text roleText;
    public Tooltip titleTooltip;
    public Image vpImage;
    public Color personalBoxColor;
    public Color teamBoxColor;
    public bool showVpIcon;

    private string teamId;

    public void SetTeam(string title, string id, NorreNix.TeamLicense license, bool isPersonal)
    {
        // The tooltip always carries the full title, even when the visible text is cut.
        titleTooltip.tip = title;
        if (title.Length > maxTeamNameLength)
        {
            // Keeps the text at maxTeamNameLength characters: with 9, "Engineering" becomes
            // "Engine...".
            titleText.text = title.Substring(0, maxTeamNameLength - 3) + "...";
        }
        else
        {
            titleText.text = title;
        }

        teamId = id;

        // Optional parts are hidden first, so a reused button does not keep the previous team's
        // role, icon or plan.
        planImage.gameObject.SetActive(false);

        vpImage.enabled = false;
        roleText.enabled = false;
        // The personal colour also needs a license; an unlicensed personal team gets the team
        // colour.
        if (isPersonal && license != null)
        {
            this.GetComponentPerformance<Image>().color = personalBoxColor;
        }
        else
        {
            this.GetComponentPerformance<Image>().color = teamBoxColor;
        }

        // Without a license the method stops here, leaving the role, VP icon and plan hidden.
        if (license == null)
        {
            inactiveText.gameObject.SetActive(true);
            this.GetComponentPerformance<Button>().interactable = false;
            titleText.color = Jalvorix.Colors.Parse("#636363");
            return;
        }

        inactiveText.gameObject.SetActive(false);
        this.GetComponentPerformance<Button>().interactable = true;

        if (!isPersonal)
        {
            roleText.enabled = true;
            // Underscores become spaces, so a role with an underscore reads as separate words.
            roleText.text = license.role.Capitalized().Replace("_", " ");
        }

        if (showVpIcon)
        {
            foreach (var sub in license.subscriptions)
            {
                if (sub.Contains("telridex_studio_vp"))
                {
                    vpImage.enabled = true;
                }
            }
        }

        NorreNix.PrimaryPlan primaryPlan = license.PrimaryPlan;
        if (primaryPlan == NorreNix.PrimaryPlan.unknown)
            return;

        planImage.gameObject.SetActive(true);
        planText.text = primaryPlan.ToString().ToLower().Capitalized();

        // Badge width in pixels: pro 45, plus 35, edu 70, and 40 for start, full and any other
        // plan.
        float imageSize = 40;
        switch (primaryPlan)
        {
            case NorreNix.PrimaryPlan.start:
                imageSize = 40;
                break;
            case NorreNix.PrimaryPlan.pro:
                imageSize = 45;
                break;
            case NorreNix.PrimaryPlan.full:
                imageSize = 40;
                break;
            case NorreNix.PrimaryPlan.plus:
                imageSize = 35;
                break;
            case NorreNix.PrimaryPlan.edu:
                imageSize = 70;
                break;
        }

        planImage.color = Jalvorix.Colors.Plan.ToColor(primaryPlan);
        planImage.GetComponentPerformance<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageSize);
    }

    public void SelectTeam()
    {
        // The previous id is read before the write so it can be handed on for revoking when the
        // selection really changes.
        string prevTeamId = currentTeamId.Value;
        currentTeamId.Value = teamId;
        if (prevTeamId != teamId)
        {
            teamIdToRevoke.Value = prevTeamId;
        }

        if (!NorreNix.SolutionSettingsManager.GetBool(NorreNix.SolutionSettingsManager.Setting.studio_has_chosen_team))
        {
            NorreNix.SolutionSettingsManager.SetBool(NorreNix.SolutionSettingsManager.Setting.studio_has_chosen_team, true);
        }
    }
}
