/*
 * Checks that, while the LicenseVariable holds no licence, every license-gated component on one
 * button locks it. The button and its child toggle stop being interactable, the lock icon shows
 * and the label hides, the tooltip text is replaced, the bool event reports false once, the plan
 * colour is Unknown, and the plan-raising behaviour sends "Free". One CompareLicenseGenericInt,
 * which tests BODY_PROFILES against 1, drives both interactable components. A separate button uses
 * InteractableByLicenseFeature with an expected value of 0.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Zalvolin.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.UI.Panels.StudioEvents;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class GatedUiTests
    {
        /// <summary>
        /// Joins the two event arguments with a space, so one string comparison checks both.
        /// </summary>
        sealed class Raised : IStudioEventListenerBaseArgs2<string, string>
        {
            public string Args;
            public void OnEventRaised(string a, string b) => Args = a + " " + b;
        }

        [Fact]
        public void WithNoLicenceTheGatedControlsLockAndThePlanReadsFree()
        {
            Player.Reset();
            var license = ScriptableObject.CreateInstance<LicenseVariable>();
            var bodyProfiles = ScriptableObject.CreateInstance<CompareLicenseGenericInt>();
            Wire(bodyProfiles, "license", license);
            Wire(bodyProfiles, "featureType", FeatureType.BODY_PROFILES);
            Wire(bodyProfiles, "value", 1);

            var lockIcon = new GameObject("Lock");
            // The lock icon starts inactive and the label active, so seeing both of them flipped
            // proves the locked branch ran.
            lockIcon.SetActive(false);
            var label = new GameObject("Label");
            var go = new GameObject("Gated");
            go.SetActive(false);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            // The toggle is a child of the gated object, so it shows the lock reaching the
            // children.
            var child = new GameObject("Child").AddComponent<Toggle>();
            child.transform.SetParent(go.transform);
            var tooltip = go.AddComponent<Tooltip>();
            tooltip.tip = "Profiles";
            var byLicense = go.AddComponent<InteractableByLicense>();
            byLicense.state = bodyProfiles;
            byLicense.activateOnLocked = new() { lockIcon };
            byLicense.deactivateOnLocked = new() { label };
            byLicense.tooltipTextOnLocked = "Needs a plan with body profiles";
            var boolByLicense = go.AddComponent<InteractableBoolByLicense>();
            boolByLicense.state = bodyProfiles;
            var values = new System.Collections.Generic.List<bool>();
            var onValue = new Studio.Scripts.Definitions.Generics.Behaviours.UnityEventBool();
            onValue.AddListener(values.Add);
            // Every bool the component emits is appended to values, and the assertion below
            // expects exactly one false.
            Wire(boolByLicense, "_onValue", onValue);
            go.AddComponent<ColorFromPlan>().license = license;
            var plan = go.AddComponent<DoubleStringRaisePlanBehaviour>();
            var upgradeClick = ScriptableObject.CreateInstance<StudioEventStringString>();
            var raised = new Raised();
            upgradeClick.RegisterListener(raised);
            Wire(plan, "_event", upgradeClick);
            Wire(plan, "_license", license);

            var faceGo = new GameObject("Face");
            faceGo.SetActive(false);
            var faceButton = faceGo.AddComponent<Button>();
            var face = faceGo.AddComponent<InteractableByLicenseFeature>();
            face.license = license;
            face.featureType = FeatureType.FACE_TRACKING_INPUTS;
            face.valueType = FeatureValueType.Int;
            face.expectedIntValue = 0;
            // Both objects are activated only after all their fields are set, and then two ticks
            // run before any state is checked.
            go.SetActive(true);
            faceGo.SetActive(true);
            Player.Tick(0.02f);
            Player.Tick(0.02f);

            Assert.False(button.interactable);
            Assert.False(child.interactable);
            Assert.True(lockIcon.activeSelf);
            Assert.False(label.activeSelf);
            Assert.Equal("Needs a plan with body profiles", tooltip.tip);
            Assert.Equal(new[] { false }, values);
            Assert.Equal(Colors.Plan.Unknown, go.GetComponent<Image>().color);
            // Even a feature expected at 0 is locked while there is no licence to read it from.
            Assert.False(faceButton.interactable);

            // Raise sends the event name and the current plan; with no licence the plan reads
            // "Free".
            plan.Raise();
            Assert.Equal("upgrade_click Free", raised.Args);
        }
    }
}
