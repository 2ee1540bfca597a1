/*
 * Checks floating panels: how they register by identity, how a FloatingPanelFunctions asset shows,
 * hides and toggles them, and how popups block clicks. Each test points Application.DataFolder at
 * a new temp folder and resets the player, so stored panel visibility from other runs cannot
 * change the outcome. The two popup tests put the panel under a canvas that has StudioCanvasScaler
 * and FloatingPanelCanvas, with a UIScaler filled and activated first. Showing a popup adds a
 * "Blocker" child to that canvas, and the tests check that both a click on the blocker and
 * destroying the popup remove it.
 */
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.UI;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.Functions;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class FloatingPanelTests
    {
        // A started panel is found by its identity: the functions asset shows, hides and toggles
        // it, and each change is stored under FloatingPanel_Visibility_<Identity>.
        [Fact]
        public void FunctionsShowHideAndToggleAPanelByIdentity()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-panels-" + Path.GetRandomFileName());
            Player.Reset();
            var go = new GameObject("Panel", typeof(RectTransform));
            var panel = go.AddComponent<JustaFloatingPanel>();
            var functions = ScriptableObject.CreateInstance<FloatingPanelFunctions>();
            Player.Tick(0.02f);
            // With no visibility stored, the panel is inactive after its first tick, and since no
            // identity is wired it registers under NONE.
            Assert.False(go.activeSelf);
            Assert.Same(panel, FloatingPanel.Get(FloatingPanelIdentity.NONE));

            functions.ShowPanel(FloatingPanelIdentity.NONE);
            Assert.True(go.activeSelf);
            // The -1 default separates a value that was never stored from a stored 0 (hidden).
            Assert.Equal(1, PlayerPrefs.GetInt("FloatingPanel_Visibility_NONE", -1));

            // Toggling a shown panel hides it and stores 0.
            functions.TogglePanel(FloatingPanelIdentity.NONE);
            Assert.False(go.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("FloatingPanel_Visibility_NONE", -1));

            // Toggling back on and then hiding leaves both the panel's own flag and its GameObject
            // off.
            functions.TogglePanel(FloatingPanelIdentity.NONE);
            functions.HidePanel(FloatingPanelIdentity.NONE);
            Assert.False(panel.PanelVisibility);
            Assert.False(go.activeSelf);

            // A destroyed panel leaves the registry.
            UnityEngine.Object.Destroy(go);
            // The destroy takes effect during the tick, and only after that does the registry
            // lookup return null.
            Player.Tick(0.02f);
            Assert.Null(FloatingPanel.Get(FloatingPanelIdentity.NONE));
        }

        // A popup panel, when shown, sorts above its canvas and puts a click-catching blocker
        // behind it; a click on the blocker hides the panel and removes the blocker.
        [Fact]
        public void ShownPopupIsClosedByAClickOutsideIt()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-panels-" + Path.GetRandomFileName());
            Player.Reset();
            var scaler = new GameObject("Scaler");
            scaler.SetActive(false);
            // The scaler stays inactive until its assets are filled, so it starts with them set.
            FillAssets(scaler.AddComponent<UIScaler>());
            scaler.SetActive(true);
            var root = new GameObject("Canvas", typeof(RectTransform));
            root.AddComponent<Canvas>().sortingOrder = 5;
            root.AddComponent<StudioCanvasScaler>();
            root.AddComponent<FloatingPanelCanvas>();
            var go = new GameObject("Popup", typeof(RectTransform));
            go.transform.SetParent(root.transform);
            Wire(go.AddComponent<JustaFloatingPanel>(), "_isPopup", true);
            var functions = ScriptableObject.CreateInstance<FloatingPanelFunctions>();
            Player.Tick(0.02f);

            functions.ShowPanel(FloatingPanelIdentity.NONE);
            Player.Tick(0.02f);
            Assert.True(go.activeSelf);
            // The popup gets a Canvas of its own sorted two above its parent's: here 5 + 2 = 7.
            Assert.Equal(root.GetComponent<Canvas>().sortingOrder + 2, go.GetComponent<Canvas>().sortingOrder);
            var blocker = root.transform.Find("Blocker");
            Assert.NotNull(blocker);

            // Invoking the blocker's onClick stands in for a click outside the popup.
            blocker.GetComponent<Button>().onClick.Invoke();
            Player.Tick(0.02f);
            Assert.False(go.activeSelf);
            // Unity's == reports the destroyed blocker as null.
            Assert.True(blocker == null);
        }

        // A popup destroyed while shown takes its blocker with it, so the canvas takes clicks again.
        [Fact]
        public void DestroyedPopupLeavesNoBlocker()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-panels-" + Path.GetRandomFileName());
            Player.Reset();
            var scaler = new GameObject("Scaler");
            scaler.SetActive(false);
            FillAssets(scaler.AddComponent<UIScaler>());
            scaler.SetActive(true);
            var root = new GameObject("Canvas", typeof(RectTransform));
            root.AddComponent<Canvas>();
            root.AddComponent<StudioCanvasScaler>();
            root.AddComponent<FloatingPanelCanvas>();
            var go = new GameObject("Popup", typeof(RectTransform));
            go.transform.SetParent(root.transform);
            Wire(go.AddComponent<JustaFloatingPanel>(), "_isPopup", true);
            Player.Tick(0.02f);

            ScriptableObject.CreateInstance<FloatingPanelFunctions>().ShowPanel(FloatingPanelIdentity.NONE);
            Player.Tick(0.02f);
            var blocker = root.transform.Find("Blocker");
            Assert.NotNull(blocker);

            UnityEngine.Object.Destroy(go);
            // Two ticks give the blocker time to go, first the popup's destroy and then the
            // blocker's.
            Player.Tick(0.02f);
            Player.Tick(0.02f);
            Assert.True(blocker == null);
        }
    }
}
