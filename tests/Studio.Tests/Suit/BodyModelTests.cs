using System.IO;
using Jalvorix.Smartsuit;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class BodyModelTests
    {
        // A profile's dimensions go to the suit as a Body packet (SetBodyDimensions) and come back
        // from GetBodyDimensions as a Body parsed from the reply; the profile must survive the trip.
        [Fact]
        public void BodyDimensionsSurviveTheSuitPacket()
        {
            var profile = BodyModel.Default();
            profile.name = "Anna";
            profile._Color = new Color(1f, 0f, 0f);
            profile.TotalHeight = 1.62f;
            profile.ShoulderHeight = 1.33f;
            profile.HipHeight = 0.86f;
            profile.KneeHeight = 0.46f;
            profile.AnkleHeight = 0.07f;
            profile.ShoulderWidth = 0.36f;
            profile.ArmSpan = 1.60f;
            profile.HandLength = 0.17f;

            byte[] reply = profile.body.ToBytes(new byte[] { 1, 0, 89, 89 });
            var back = new BodyModel { body = new Body(reply) };

            Assert.Equal("Anna", back.name);
            Assert.Equal(new byte[] { 255, 0, 0 }, back.color);
            foreach (var d in new[] { BodyModel.Dimension.BODY_HEIGHT, BodyModel.Dimension.SHOULDER_HEIGHT, BodyModel.Dimension.HIP_HEIGHT,
                         BodyModel.Dimension.KNEE_HEIGHT, BodyModel.Dimension.ANKLE_HEIGHT, BodyModel.Dimension.SHOULDER_WIDTH,
                         BodyModel.Dimension.ARM_SPAN, BodyModel.Dimension.HandLength, BodyModel.Dimension.FOOT_LENGTH,
                         BodyModel.Dimension.HEEL_OFFSET, BodyModel.Dimension.HIP_WIDTH })
            {
                Assert.Equal(profile.getDimension(d), back.getDimension(d), 4);
            }
        }

        // The panel marks a cleared field as -1; AutoSize estimates it from the height (kept
        // negative so it still shows as an estimate) and leaves measured values alone.
        [Fact]
        public void AutoSizeEstimatesOnlyUnsetDimensions()
        {
            var profile = BodyModel.Default();
            profile.setDimension(BodyModel.Dimension.BODY_HEIGHT, 0.90f);
            profile.setDimension(BodyModel.Dimension.ARM_SPAN, -1);
            profile.AutoSize();

            Assert.Equal(-0.90f, profile.ArmSpan, 4);
            Assert.Equal(BodyModel.Default().FootLength, profile.FootLength);
            Assert.True(profile.body._upper_arm > 0);
            Assert.True(profile.IsDifferentFrom(BodyModel.Default()));
            Assert.False(profile.Clone().IsDifferentFrom(profile));
        }

        // With nothing selected there is nothing unsaved: the body dimensions panel hides at the
        // scene's start. A new profile from the profile view's add button, once named, can be
        // saved and asks before the panel closes.
        [Fact]
        public void PanelHidesAtStartAndAsksBeforeClosingAnEditedProfile()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            var panel = ProfileScene.Panel(ProfileScene.Start());
            Assert.False(panel.gameObject.activeSelf);
            Assert.False(panel.confirmClosePop.gameObject.activeSelf);

            panel.profileView.AddProfileMaintainScope();
            Assert.True(panel.gameObject.activeSelf);
            panel.suitProfileTxt.text = "Anna";
            panel.setBufferedName(panel.suitProfileTxt);
            Assert.True(panel.SaveSuccesButton.button.interactable);
            panel.HidePanel();
            Assert.True(panel.confirmClosePop.gameObject.activeSelf);
            Assert.True(panel.gameObject.activeSelf);
        }
    }
}
