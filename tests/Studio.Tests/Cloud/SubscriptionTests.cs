/*
 * Builds an account object whose subscription-list, used-trial, role and team-name components
 * share one team list and one current-team id, while the session holds an empty user. Enabling the
 * object must clear what an earlier team left and show the default team name. Selecting a team
 * then updates the shown name but gives no role, because no one is signed in. Asking for a trial
 * afterwards leaves the subscription list as it was.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Events;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class SubscriptionTests
    {
        [Fact]
        public void WithoutASessionSubscriptionsAndUsedTrialsAreClearedAndNoTrialStarts()
        {
            Player.Reset();
            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            // An empty UserSession, so the later checks run with no signed-in user.
            session.Value = new UserSession();
            var appSync = ScriptableObject.CreateInstance<AppSyncApi>();
            appSync.session = session;
            appSync.Init("localhost");
            var teams = ScriptableObject.CreateInstance<DataSourceTeams>();
            // The team names user-1 as an owner, so the empty role checked later comes from there
            // being no session user, not from an empty owner list.
            teams.Add(new RmpTeam { team_id = "team-1", name = "Motion", type = "TEAM", rmp_owners = new List<string> { "user-1" } });
            var teamId = ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>();
            var license = ScriptableObject.CreateInstance<LicenseVariable>();
            // What an earlier team left behind.
            var subscriptions = ScriptableObject.CreateInstance<DataSourceActiveSubscriptions>();
            subscriptions.Add(new RmpSubscription { id = "sub-1", status = "active", plan = new RmpPlan { product = "telridex_studio" } });
            var usedTrials = ScriptableObject.CreateInstance<StudioStringData>();
            usedTrials.Add(new StringValuable { value = "telridex_studio" });
            var role = ScriptableObject.CreateInstance<CurrentUserRoleVariable>();
            role.Value = "rmp_owners";

            var go = new GameObject("Account");
            // The object starts inactive so every field is filled before any component's enable
            // logic runs; activating it further down triggers the clearing the first asserts
            // check.
            go.SetActive(false);
            var list = go.AddComponent<ListActiveSubscriptionsBehaviour>();
            var trials = go.AddComponent<GetUsedTrialsBehaviour>();
            var setRole = go.AddComponent<SetCurrentUserRoleBehaviour>();
            var teamName = go.AddComponent<CurrentTeamNameBehaviour>();
            // All four components read the same team list and current-team id, so one change of
            // teamId reaches each of them.
            foreach (var target in new Component[] { list, trials, setRole, teamName })
            {
                Wire(target, "_teamsSource", teams);
                Wire(target, "_currentTeamId", teamId);
            }
            // Only the subscription and trial components get the account service, the used-trial
            // list and the license.
            foreach (var target in new Component[] { list, trials })
            {
                Wire(target, "appSync", appSync);
                Wire(target, "_usedTrialsIds", usedTrials);
                Wire(target, "_license", license);
            }
            Wire(list, "_activeSubscriptions", subscriptions);
            Wire(setRole, "_currentUserRoleVariable", role);
            Wire(setRole, "_userSession", session);
            string shownName = null;
            // The event is created with the runtime type of the component's existing event when
            // there is one, else UnityEventString, so it can be assigned back to that field; the
            // listener records each name the component reports.
            var onName = (UnityEvent<string>)System.Activator.CreateInstance(Get(teamName, "_onChangeEvent")?.GetType() ?? typeof(UnityEventString));
            onName.AddListener(name => shownName = name);
            Wire(teamName, "_onChangeEvent", onName);
            // This is the name reported while no team is selected.
            Wire(teamName, "_defaultValue", "No team");
            go.SetActive(true);

            Assert.Equal(0, subscriptions.Count);
            Assert.False(subscriptions.IsTrial(out _));
            Assert.Equal(0, usedTrials.Count);
            Assert.Equal("", role.Value);
            Assert.Equal("No team", shownName);

            // Assigning the id raises a change that the team-name component resolves through the
            // shared team list, giving "Motion".
            teamId.Value = "team-1";
            Assert.Equal("Motion", shownName);
            // The owner list names the user, but no one is signed in.
            Assert.Equal("", role.Value);

            // The trial can't be started: nothing is refreshed.
            subscriptions.Add(new RmpSubscription { id = "sub-2", status = "active", plan = new RmpPlan { product = "telridex_studio" } });
            // sub-2 was added by hand so the count starts at 1; any clearing or reload would
            // change that count.
            list.StartTrial();
            // One tick gives any queued work the chance to run before the count is checked.
            Player.Tick(0.02f);
            Assert.Equal(1, subscriptions.Count);
        }
    }
}
