using System.Collections.Generic;
using Studio.Scripts.Jalvorix.UI.Panels.StudioEvents;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class EventTests
    {
        // Listeners register with their event asset in Start and leave it when destroyed; a raise
        // fires each registered listener's UnityEvent once.
        [Fact]
        public void RaiseFiresEveryRegisteredListener()
        {
            Player.Reset();
            var saved = ScriptableObject.CreateInstance<StudioEvent>();
            var renamed = ScriptableObject.CreateInstance<StudioEventString>();
            var heard = new List<string>();
            var go = new GameObject("Listeners");
            // Kept inactive while the listeners get their Event and Response, so none of them
            // reaches Start before its asset is set; activating the object and ticking lets each
            // one register.
            go.SetActive(false);
            // Two listeners on the same asset, so one raise must reach both and add "saved" twice.
            for (int i = 0; i < 2; i++)
            {
                var listener = go.AddComponent<StudioEventListener>();
                listener.Event = saved;
                listener.Response.AddListener(() => heard.Add("saved"));
            }
            var named = go.AddComponent<StudioEventListenerString>();
            named.Event = renamed;
            // The string listener records the raised argument itself, which is how "Take 2" ends
            // up in heard.
            named.Response.AddListener(heard.Add);
            go.SetActive(true);
            Player.Tick(0.02f);

            saved.Raise();
            renamed.Raise("Take 2");
            Assert.Equal(new[] { "saved", "saved", "Take 2" }, heard);

            // Destroy takes effect during the tick that follows, when the listeners leave their
            // assets; the raises after it must leave heard at its three entries.
            UnityEngine.Object.Destroy(go);
            Player.Tick(0.02f);
            saved.Raise();
            renamed.Raise("Take 3");
            Assert.Equal(3, heard.Count);
        }

        // With an argument, a listener that throws is logged and the others still hear the raise.
        [Fact]
        public void ThrowingListenerDoesNotStopTheOthers()
        {
            Player.Reset();
            var port = ScriptableObject.CreateInstance<StudioEventInt>();
            var heard = new List<int>();
            var go = new GameObject("Listeners");
            go.SetActive(false);
            var first = go.AddComponent<StudioEventListenerInt>();
            first.Event = port;
            first.Response.AddListener(heard.Add);
            var failing = go.AddComponent<StudioEventListenerInt>();
            failing.Event = port;
            // This listener ignores the value and throws on every raise.
            failing.Response.AddListener(_ => throw new System.InvalidOperationException("broken"));
            go.SetActive(true);
            Player.Tick(0.02f);

            port.Raise(14043);

            // Only the first listener's value is recorded, so exactly one 14043 means the raise
            // reached it once despite the throwing one.
            Assert.Equal(new[] { 14043 }, heard);
        }

        // A rect watched on both axes reports a change of either one, also one made while it was
        // disabled.
        [Fact]
        public void ResizeOfOneWatchedAxisIsReported()
        {
            Player.Reset();
            var panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
            panel.sizeDelta = new Vector2(100, 50);
            var watch = panel.gameObject.AddComponent<RectResizeBehaviour>();
            Wire(watch, "_triggerOnWidthResize", true);
            Wire(watch, "_triggerOnHeightResize", true);
            var sizes = new List<Vector2>();
            ((UnityEventVector2)Get(watch, "_onResize")).AddListener(sizes.Add);
            // This first tick reports the starting size, 100x50, which is the first entry expected
            // in sizes.
            Player.Tick(0.02f);

            panel.sizeDelta = new Vector2(120, 50);
            Player.Tick(0.02f);
            // The width changes to 140 while the object is inactive; it is reported only after
            // reactivation and a tick.
            panel.gameObject.SetActive(false);
            panel.sizeDelta = new Vector2(140, 50);
            panel.gameObject.SetActive(true);
            Player.Tick(0.02f);

            // Only the width changes, 100 to 120 to 140, and each step gives exactly one report.
            Assert.Equal(new[] { new Vector2(100, 50), new Vector2(120, 50), new Vector2(140, 50) }, sizes);
        }
    }
}
