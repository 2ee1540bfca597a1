using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class BodyProfileFileTests
    {
        // The profile persistor saves a profile as a .ssprof file in the profiles folder and the
        // profile list reads it back; every dimension, the shoes flag and the colour survive.
        [Fact]
        public void ProfileDimensionsSurviveSaveAndLoad()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            Player.Reset();
            new GameObject("io").AddComponent<IOWarehouseSetup>();
            var persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();

            var profile = BodyModel.Default();
            profile.name = "Anna";
            profile.GenerateNewUUID();
            profile.HasShoes = true;
            profile._Color = new Color(0f, 1f, 0f);
            profile.setHeight(1.62f);
            profile.setDimension(BodyModel.Dimension.FOOT_LENGTH, 0.24f);
            profile.setDimension(BodyModel.Dimension.ThumbLength, 0.061f);
            Assert.True(persistor.Save(profile));
            Assert.True(File.Exists(profile.absolutePath));

            var loaded = Assert.Single(persistor.LoadProfiles());
            Assert.Equal("Anna", loaded.name);
            Assert.Equal(profile.uuid, loaded.uuid);
            Assert.False(loaded.IsDifferentFrom(profile));
        }
    }
}
