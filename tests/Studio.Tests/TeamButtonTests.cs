/*
 * Drives a TeamButton built by hand in the test player: SetTeam for a team given null and false,
 * then SelectTeam twice. The first selection moves the previous current team id into
 * teamIdToRevoke, takes the button's id and sets the chosen-team setting. The second selection,
 * made with the ids already equal, leaves the cleared revoke id empty.
 */
using System.IO;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class TeamButtonTests
    {
        static T Child<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        [Fact]
        public void ATeamWithoutALicenseShowsInactiveAndSelectingATeamRecordsTheOneToRevoke()
        {
            // Each run points the player at a new random folder under the temp path before the
            // reset.
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-teams-" + Path.GetRandomFileName());
            Player.Reset();
            var go = new GameObject("TeamButton");
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            var team = go.AddComponent<TeamButton>();
            team.currentTeamId = ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>();
            team.teamIdToRevoke = ScriptableObject.CreateInstance<StringVariable>();
            team.planImage = Child<Image>("Plan");
            team.planText = Child<Text>("PlanText");
            team.inactiveText = Child<Text>("Inactive");
            team.titleText = Child<Text>("Title");
            team.roleText = Child<Text>("Role");
            team.titleTooltip = Child<Tooltip>("Tip");
            team.vpImage = Child<Image>("Vp");
            // Hidden first, so the assertion below shows that SetTeam turned it on.
            team.inactiveText.gameObject.SetActive(false);

            team.SetTeam("Motion Team", "team-2", null, false);

            // The shown title is shortened, while the tooltip keeps the full name.
            Assert.Equal("Motion...", team.titleText.text);
            Assert.Equal("Motion Team", team.titleTooltip.tip);
            Assert.True(team.inactiveText.gameObject.activeSelf);
            Assert.False(button.interactable);
            Assert.False(team.planImage.gameObject.activeSelf);

            // Set before selecting, so the selection has a previous team id to record.
            team.currentTeamId.Value = "team-1";
            Assert.False(SolutionSettingsManager.GetBool(SolutionSettingsManager.Setting.studio_has_chosen_team));
            team.SelectTeam();
            Assert.Equal("team-2", team.currentTeamId.Value);
            Assert.Equal("team-1", team.teamIdToRevoke.Value);
            Assert.True(SolutionSettingsManager.GetBool(SolutionSettingsManager.Setting.studio_has_chosen_team));

            // Choosing the same team again revokes nothing.
            team.teamIdToRevoke.Value = "";
            team.SelectTeam();
            Assert.Equal("", team.teamIdToRevoke.Value);
        }
    }
}
