/*
 * Checks that without a license the plan gates stay shut, and that SystemTimeTamperDetector keeps
 * flagging a clock that was set back. The first test builds an empty LicenseVariable and uses
 * Scene.Wire to connect a CompareLicenseGenericInt and an ObjectVisibilityByPlan to it. It then
 * checks which plan objects show after one frame. The second test gives Init stored timestamps an
 * hour ahead, an hour behind, and one that can't be read. It checks Valid, TimeToWrite and what
 * Encode keeps.
 */
using System;
using System.Reflection;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests
{
    [Collection("Player")]
    public class LicenseGateTests
    {
        [Fact]
        public void WithoutALicenseTheParserRefusesAndThePlanGatesStayClosed()
        {
            Player.Reset();
            // This build holds no license key, so no license text from any server is read.
            Assert.Null(new LicenseParser().Parse(Convert.ToBase64String(new byte[64]), "user-1"));

            // A fresh LicenseVariable that nothing fills, shared by both gates below.
            var license = ScriptableObject.CreateInstance<LicenseVariable>();
            var forwardApps = ScriptableObject.CreateInstance<CompareLicenseGenericInt>();
            // Wire sets the private fields by name, as a scene would.
            Wire(forwardApps, "license", license);
            Wire(forwardApps, "featureType", FeatureType.ALLOWED_FORWARD_APPLICATIONS_NUMBER);
            Wire(forwardApps, "value", 1);
            // With an empty license, the check of the forward-applications feature against 1
            // fails.
            Assert.False(forwardApps.Pass());

            var upgrade = new GameObject("Upgrade");
            var startTrial = new GameObject("StartTrial");
            var vp = new GameObject("VpAddon");
            var trialPeriod = new GameObject("TrialPeriod");
            var go = new GameObject("PlanBadges");
            // Inactive while its license, mapping and data sources are wired, so it first runs
            // with all of them set.
            go.SetActive(false);
            var byPlan = go.AddComponent<ObjectVisibilityByPlan>();
            byPlan.license = license;
            byPlan.objectsMapping = new[]
            {
                new ObjectVisibilityByPlan.VisibiltyCtxObject { ctx = ObjectVisibilityByPlan.VisibiltyContext.UPGRADE_BTN, obj = upgrade },
                new ObjectVisibilityByPlan.VisibiltyCtxObject { ctx = ObjectVisibilityByPlan.VisibiltyContext.START_TRIAL, obj = startTrial },
                new ObjectVisibilityByPlan.VisibiltyCtxObject { ctx = ObjectVisibilityByPlan.VisibiltyContext.VP_ADDON, obj = vp },
                new ObjectVisibilityByPlan.VisibiltyCtxObject { ctx = ObjectVisibilityByPlan.VisibiltyContext.IS_TRIAL, obj = trialPeriod },
            };
            // Empty assets for used trials, active subscriptions, user role, teams and team id, so
            // none of these fields is left unset.
            Wire(byPlan, "_usedTrials", ScriptableObject.CreateInstance<StudioStringData>());
            Wire(byPlan, "_activeSubscriptions", ScriptableObject.CreateInstance<DataSourceActiveSubscriptions>());
            Wire(byPlan, "_currentUserRole", ScriptableObject.CreateInstance<CurrentUserRoleVariable>());
            Wire(byPlan, "_teamsSource", ScriptableObject.CreateInstance<DataSourceTeams>());
            Wire(byPlan, "_currentTeamId", ScriptableObject.CreateInstance<StringAlwaysRaiseVariable>());
            go.SetActive(true);
            Player.Tick(0.02f);

            // With no plan, only the upgrade button shows; start-trial, the VP add-on and the
            // trial badge stay hidden.
            Assert.True(upgrade.activeSelf);
            Assert.False(startTrial.activeSelf);
            Assert.False(vp.activeSelf);
            Assert.False(trialPeriod.activeSelf);
        }

        [Fact]
        public void AClockSetBackBeforeTheTimeLogStaysDetected()
        {
            Player.Reset();
            // Current Unix time in seconds; the stored times below are 3600 s either side of it.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var setBack = new SystemTimeTamperDetector();
            // A stored time an hour ahead of the clock means the clock was set back, so Valid is
            // false.
            setBack.Init((now + 3600).ToString());
            Assert.False(setBack.Valid);
            setBack.WriteTimestamp();
            // The later time is kept, so the next start finds the clock set back as well.
            Assert.Equal((now + 3600).ToString(), setBack.Encode());

            var fine = new SystemTimeTamperDetector();
            // A stored time an hour in the past is a normal earlier log.
            fine.Init((now - 3600).ToString());
            Assert.True(fine.Valid);
            // TimeToWrite is true before the first write and false right after it.
            Assert.True(fine.TimeToWrite());
            fine.WriteTimestamp();
            Assert.False(fine.TimeToWrite());
            // The written time is at least the now taken above.
            Assert.True(long.Parse(fine.Encode()) >= now);

            var unreadable = new SystemTimeTamperDetector();
            // A stored value that doesn't parse as a time counts as invalid.
            unreadable.Init("not a time");
            Assert.False(unreadable.Valid);
        }
    }
}
