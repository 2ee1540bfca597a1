/*
 * Checks how BuildElement treats an element whose types list leaves out the scene's StudioBuild
 * edition. Each scene built here sets the edition to Studio and has two elements: one that lists
 * Studio and one with an empty list. The test runs that scene once as a player and once in a
 * non-playing editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class EditionTests
    {
        static (GameObject listed, GameObject unlisted) EditionScene()
        {
            Player.Reset();
            new GameObject("Build").AddComponent<StudioBuild>().buildType = StudioBuildType.Studio;
            var listed = new GameObject("Studio only");
            listed.AddComponent<BuildElement>().types = new List<StudioBuildType> { StudioBuildType.Studio };
            var unlisted = new GameObject("Other editions");
            unlisted.AddComponent<BuildElement>().types = new List<StudioBuildType>();
            return (listed, unlisted);
        }

        // In the player an element not listed for the scene's edition is destroyed; in the editor
        // (not playing) it is only hidden by a zero scale.
        [Fact]
        public void UnlistedEditionElementIsDestroyedInPlayAndScaledAwayInEditor()
        {
            try
            {
                Application.isEditor = false;
                var (listed, unlisted) = EditionScene();
                Player.Tick(0.02f);
                // Unity's overloaded == reports a destroyed object as null, so one tick in the
                // player removes the unlisted element and keeps the listed one.
                Assert.True(unlisted == null);
                Assert.False(listed == null);

                Application.isEditor = true;
                (listed, unlisted) = EditionScene();
                Application.isPlaying = false;
                Player.Tick(0.02f);
                Assert.False(unlisted == null);
                // In the non-playing editor, the unlisted element survives with zero scale, and
                // the listed one keeps scale one.
                Assert.Equal(Vector3.zero, unlisted.transform.localScale);
                Assert.Equal(Vector3.one, listed.transform.localScale);
            }
            finally
            {
                // Puts isEditor back and resets the player, even after a failed assert, so later
                // tests in the Player collection start from the editor setting.
                Application.isEditor = true;
                Player.Reset();
            }
        }
    }
}
