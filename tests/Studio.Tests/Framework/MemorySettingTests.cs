/*
 * Checks that a StudioObjectVisibility bound to a memory setting hides its object at start, shows
 * and hides it as MemoryBehavior.SetMemorySetting writes 1 and 0, and refuses a read of that
 * setting with a float default.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Memory = MemoryBehavior.StudioMemorySetting;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class MemorySettingTests
    {
        // StudioObjectVisibility reads a memory setting at Start and follows OnMemorySettingEvent
        // after it; the stored value is read back only as its own type.
        [Fact]
        public void MemorySettingDrivesStudioObjectVisibility()
        {
            Player.Reset();
            new GameObject("Engine").AddComponent<StudioEngine>();
            var tutorial = new GameObject("Tutorial bubble");
            // The object is made inactive before the component is added, so Awake and OnEnable
            // don't run before memorySettings is filled in.
            tutorial.SetActive(false);
            tutorial.AddComponent<StudioObjectVisibility>().memorySettings = new[]
            {
                new StudioObjectVisibility.MemoryVisibilitySetting { setting = Memory.TUTORIAL_ON, defaultValue = false, isVisible = true }
            };
            tutorial.SetActive(true);
            // One tick runs Start, which applies the default false and hides the bubble.
            Player.Tick(0.02f);
            Assert.False(tutorial.activeSelf);

            MemoryBehavior.SetMemorySetting(Memory.TUTORIAL_ON, 1);
            Assert.True(tutorial.activeSelf);
            MemoryBehavior.SetMemorySetting(Memory.TUTORIAL_ON, 0);
            Assert.False(tutorial.activeSelf);

            // The setting now holds 0, so the default of 5 is not used.
            Assert.Equal(0, MemoryBehavior.GetMemorySetting(Memory.TUTORIAL_ON, 5));
            Assert.Throws<UnityException>(() => MemoryBehavior.GetMemorySetting(Memory.TUTORIAL_ON, 0f));
        }
    }
}
