using System;
using System.Reflection;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Analytics;
using Studio.Scripts.Analytics.Mixpanel;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using MixpanelClient = mixpanel.Mixpanel;
using StudioAnalyticsAsset = Studio.Scripts.Analytics.StudioAnalytics;

namespace Studio.Tests
{
    [Collection("Player")]
    public class AnalyticsTests
    {
        static void Wire(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        [Fact]
        public void ASessionEventReachesMixpanelWithTheUserAndTeamOfAConsentingUser()
        {
            Player.Reset();
            MixpanelClient.Reset();
            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            session.Value = new UserSession { userId = "user-1", email = "someone@example.com", analyticsConsent = CognitoHelper.ConsentState.Accepted };
            var teamId = ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>();
            teamId.Value = "team-7";
            var serializer = ScriptableObject.CreateInstance<MixpanelSerializer>();
            Wire(serializer, "_connection", ScriptableObject.CreateInstance<MixpanelConnection>());
            Wire(serializer, "_session", session);
            Wire(serializer, "_currentTeamId", teamId);
            Wire(serializer, "_teams", ScriptableObject.CreateInstance<DataSourceTeams>());
            var analytics = ScriptableObject.CreateInstance<StudioAnalyticsAsset>();
            Wire(analytics, "_serializer", serializer);

            analytics.TrackSessionStarted();
            analytics.TrackGenericEvent("export_clicked", "fbx");

            Assert.Equal(2, MixpanelClient.Queue.Count);
            var started = MixpanelClient.Queue[0];
            Assert.Equal("session_start", started.Name);
            Assert.Equal("user-1", started.DistinctId);
            Assert.Equal("someone@example.com", MixpanelClient.People.Email);
            Assert.Equal("{\"team_id\":\"team-7\",\"team_type\":\"personal\"}", started.Properties.ToString());
            Assert.Equal("export_clicked", MixpanelClient.Queue[1].Name);
            Assert.Contains("\"data\":\"fbx\"", MixpanelClient.Queue[1].Properties.ToString());

            // Without consent the user is not identified.
            session.Value.analyticsConsent = CognitoHelper.ConsentState.Declined;
            analytics.TrackSessionStarted();
            Assert.Null(MixpanelClient.DistinctId);
        }
    }
}
