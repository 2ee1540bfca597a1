/*
 * Lists the user's teams as buttons, personal teams first, with a status line and an offline
 * license-expiry message. While the panel is visible, it rebuilds the list whenever team or
 * license data changes and updates the message when the expiry value changes. A true
 * showTeamSelectionPanel value is consumed by resetting it, closing the dialog found through
 * CloseOpenDialog and showing this panel. Signing out is passed to the cognito helper.
 */
#nullable enable
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class TeamSelectionPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.TEAM_SELECTION_PANEL;

        public CognitoHelper cognito = null!;
        public DataSourceTeams teamsData = null!;
        public DataSourceLicenses licenses = null!;
        public BoolVariable isFetchingTeams = null!;
        public BoolVariable showTeamSelectionPanel = null!;
        public IntVariable expiredLicenseTtl = null!;
        public TeamButton teamButtonPrefab = null!;
        public Transform teamContainer = null!;
        public Text teamStatusLabel = null!;
        public Text licenseExpiredText = null!;

        private void Start()
        {
            base.Start();

            // Both sources share one handler because each button combines a team with its license.
            teamsData.OnDataChange += OnTeamsChanged;
            licenses.OnDataChange += OnTeamsChanged;

            showTeamSelectionPanel.OnChange.AddListener(OnShowTeamSelectionPanel);
            expiredLicenseTtl.OnChange.AddListener(OnLicenseExpiryChange);

            // Handles a request that was already set before the listener was added.
            if (showTeamSelectionPanel.Value)
            {
                OnShowTeamSelectionPanel(true);
            }
        }

        public void OnEnable()
        {
            if (!PanelVisibility)
            {
                return;
            }

            // Brings the panel to the top and rebuilds the list each time it is enabled while
            // visible.
            BringToTop();

            Debug.Log("TeamSelectionPanel -> OnEnable()");
            RefreshTeamButtons();
        }

        private void OnTeamsChanged()
        {
            if (PanelVisibility)
            {
                RefreshTeamButtons();
            }
        }

        private void OnShowTeamSelectionPanel(bool show)
        {
            if (show)
            {
                // Resetting to false calls this handler again with false, which the check above
                // ignores.
                showTeamSelectionPanel.Value = false;

                if (!PanelVisibility)
                {
                    this.GetComponentPerformance<CloseOpenDialog>().Close();
                    PanelVisibility = true;
                }
            }
        }

        private void OnLicenseExpiryChange(int val)
        {
            if (PanelVisibility)
            {
                RefreshLicenseExpiryLabel();
            }
        }

        private void RefreshTeamButtons()
        {
            // Fetching takes priority: while a fetch runs, this text shows even if teams are
            // already loaded.
            if (isFetchingTeams.Value)
            {
                teamStatusLabel.text = "Fetching teams...";
            }
            else if (teamsData.Count == 0)
            {
                teamStatusLabel.text = "Error fetching your teams. Please check your internet connection";
            }
            else
            {
                teamStatusLabel.text = "";
            }

            foreach (Transform child in teamContainer)
            {
                // Unity's Destroy is deferred to the end of the frame, so the old buttons are
                // removed after the new ones are added.
                Destroy(child.gameObject);
            }

            // Two passes put personal teams first, each labelled "Personal" and flagged true; the
            // second pass adds every other team.
            foreach (var team in teamsData)
            {
                if (team.type != "PERSONAL")
                {
                    continue;
                }

                var indexOfLicense = licenses.GetIndex(team.team_id);
                // GetIndex returning -1 means the team has no license, and the button gets null.
                var license = indexOfLicense > -1 ? licenses.Data[indexOfLicense] : null;

                var teamButton = Instantiate(teamButtonPrefab);

                teamButton.SetTeam("Personal", team.team_id, license, true);
                teamButton.transform.SetParent(teamContainer, false);
            }

            foreach (var team in teamsData)
            {
                if (team.type == "PERSONAL")
                {
                    continue;
                }

                var indexOfLicense = licenses.GetIndex(team.team_id);
                var license = indexOfLicense > -1 ? licenses.Data[indexOfLicense] : null;
                var teamButton = Instantiate(teamButtonPrefab);
                // An empty name falls back to the team type, lowercased and passed through
                // Capitalized.
                var teamName = string.IsNullOrEmpty(team.name) ? team.type.ToLower().Capitalized() : team.name;

                teamButton.SetTeam(teamName, team.team_id, license, false);
                teamButton.transform.SetParent(teamContainer, false);
            }

            RefreshLicenseExpiryLabel();
        }

        private void RefreshLicenseExpiryLabel()
        {
            // Any value of zero or less hides the message.
            if (expiredLicenseTtl.Value > 0)
            {
                licenseExpiredText.gameObject.SetActive(true);

                licenseExpiredText.text = $"Your license has expired as you have been offline for {expiredLicenseTtl.Value} hours.\nGo online to reactivate.";
            }
            else
            {
                licenseExpiredText.gameObject.SetActive(false);
            }
        }

        public void SignOut()
        {
            cognito.SignOut();
        }
    }
}
