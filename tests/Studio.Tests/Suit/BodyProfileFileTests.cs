using System.IO;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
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

        // A profile named with letters outside ASCII is saved and read back under its own name.
        [Fact]
        public void ProfileWithAccentedNameIsSavedAndReadBack()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            Player.Reset();
            new GameObject("io").AddComponent<IOWarehouseSetup>();
            var persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();
            var profile = BodyModel.Default();
            profile.name = "Zoë";
            profile.GenerateNewUUID();

            Assert.True(persistor.Save(profile));
            Assert.Equal("Zoë", Assert.Single(persistor.LoadProfiles()).name);
        }

        // A version 4 profile file with an accented name is written and the profile list reads it
        // back under that name.
        [Fact]
        public void Version4ProfileWithAccentedNameReadsBack()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            Player.Reset();
            new GameObject("io").AddComponent<IOWarehouseSetup>();
            var persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();
            var folder = Path.Combine(Application.persistentDataPath, "profiles");
            Directory.CreateDirectory(folder);
            var profile = BodyModel.Default();
            profile.name = "Zoë";
            profile.GenerateNewUUID();

            BodyModelSerializer4.WriteBodyModel(Path.Combine(folder, "Zoë.ssprof"), profile);
            Assert.Equal("Zoë", Assert.Single(persistor.LoadProfiles()).name);
        }

        // A file in the profiles folder that is no profile (a text note) is skipped when the
        // studio loads the profiles: the two profiles load and the folder keeps its files.
        [Fact]
        public void FileThatIsNoProfileIsSkippedAndKept()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            var store = ProfileScene.Start();
            store.Add(new BodyModel { name = "Anna" });
            store.Add(new BodyModel { name = "Bo" });
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "profiles", "notes.ssprof"), "call Anna about Tuesday");

            store = ProfileScene.Start();
            Assert.Equal(new[] { "Anna", "Bo" }, store.profiles.Data.Select(p => p.name).OrderBy(n => n));
            Assert.Equal(new[] { "Anna.ssprof", "Bo.ssprof", "notes.ssprof" }, ProfileScene.Files());
        }

        // Anna, opened from her head in the profile view, is saved as "Anna Tall": a new profile
        // with its own file beside Anna's. Saving the new one under another name renames its file.
        [Fact]
        public void SaveAsKeepsTheOriginalAndSaveRenamesItsOwnFile()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            ProfileScene.Start().Add(new BodyModel { name = "Anna" });
            var store = ProfileScene.Start();
            var panel = ProfileScene.Panel(store);

            panel.profileView.GetComponentsInChildren<ProfileHead>(true).Single(h => h.profile.name == "Anna").EditProfile();
            panel.suitProfileTxt.text = "Anna Tall";
            panel.setBufferedName(panel.suitProfileTxt);
            panel.SaveBufferedProfileAsNew();
            Assert.Equal(new[] { "Anna Tall.ssprof", "Anna.ssprof" }, ProfileScene.Files());

            panel.suitProfileTxt.text = "Anna Long";
            panel.setBufferedName(panel.suitProfileTxt);
            panel.SaveBufferedProfile();
            Assert.Equal(new[] { "Anna Long.ssprof", "Anna.ssprof" }, ProfileScene.Files());
            Assert.Equal(2, store.profiles.Count);
        }

        // Bo, opened and renamed to Anna, is not saved over Anna: both profiles and their files stay
        // as they were after a restart.
        [Fact]
        public void SaveUnderAnotherProfilesNameIsRefused()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            var start = ProfileScene.Start();
            start.Add(new BodyModel { name = "Anna" });
            start.Add(new BodyModel { name = "Bo" });
            var panel = ProfileScene.Panel(ProfileScene.Start());

            panel.profileView.GetComponentsInChildren<ProfileHead>(true).Single(h => h.profile.name == "Bo").EditProfile();
            panel.suitProfileTxt.text = "Anna";
            panel.setBufferedName(panel.suitProfileTxt);
            panel.SaveBufferedProfile();

            Assert.Equal(new[] { "Anna.ssprof", "Bo.ssprof" }, ProfileScene.Files());
            Assert.Equal(new[] { "Anna", "Bo" }, ProfileScene.Start().profiles.Data.Select(p => p.name).OrderBy(n => n));
        }

        // A profile created in the profile list opens its rename field; the new name is kept
        // after a restart, and the folder holds one file under that name.
        [Fact]
        public void RenamedProfileReadsBackUnderItsNewName()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            ProfileScene.Start();
            var list = ProfileScene.List();
            list.CreateProfile();
            list.ToggleProfileOptions();
            Player.RunFrames(1);
            var row = list.container.GetComponentInChildren<ProfileOption>();
            Assert.True(row.renameField.gameObject.activeSelf);
            row.renameField.text = "Anna";
            row.FinishRename();

            var store = ProfileScene.Start();
            Assert.Equal("Anna", Assert.Single(store.profiles.Data).name);
            Assert.Equal(new[] { "Anna.ssprof" }, ProfileScene.Files());
        }

        // Deleting a profile from the profile list moves its .ssprof into the desktop's trash; the
        // other profile and its file stay, and a restart no longer reads the deleted one.
        [Fact]
        public void DeletedProfileFileGoesIntoTheTrash()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-profiles-" + Path.GetRandomFileName());
            using var trash = new Trash();
            var store = ProfileScene.Start();
            store.Add(new BodyModel { name = "Anna" });
            store.Add(new BodyModel { name = "Bo" });
            var list = ProfileScene.List();
            list.ToggleProfileOptions();
            Player.RunFrames(1);

            list.container.GetComponentsInChildren<ProfileOption>().Single(r => r.nameTxt.text == "Anna").Delete();

            Assert.Equal(new[] { "Bo.ssprof" }, ProfileScene.Files());
            Assert.Equal(new[] { Path.Combine(Application.persistentDataPath, "profiles", "Anna.ssprof") }, trash.Paths());
            Assert.Equal("Bo", Assert.Single(ProfileScene.Start().profiles.Data).name);
        }
    }
}
