/*
 * Slides a bottom panel in and out with iTween, based on mouse height, a persistent lock flag and
 * a short forced-open counter. The panel shows when the mouse is below showDistance scaled by the
 * UI factor, or when it is locked or forced. It hides when the mouse is above HideDistance unless
 * locked or forced, and an active ProjectView panel always hides it. Loading a playback file locks
 * it open.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecorderShowHide : StudioBehavior, IForceOpen
    {
        private RectTransform myTrans;

        public float animSpeed = 0.3f;

        /// <summary>
        /// Number of Update calls the panel is held open; ForceOpen sets it to 2 and each Update
        /// counts it down once.
        /// </summary>
        private int forcedOpen;

        public int showDistance = 0;

        /// <summary>
        /// Panel height plus a 40 unit margin; e.g. a 100 high panel hides once the mouse rises
        /// above 140 times the scale factor.
        /// </summary>
        public float HideDistance
        {
            get
            {
                return _RectTransform.rect.height + 40;
            }
        }

        public BoolReference lockedOpen;

        private bool showingPanel = false;

        private void Start()
        {
            base.Start();
            myTrans = this.GetComponentPerformance<RectTransform>();
        }

        protected override void OnPlaybackFileLoaded()
        {
            // Locks open only when not already locked, so repeated loads do not re-trigger
            // ShowPanel.
            if (!lockedOpen.Value) LockOpen(1);
        }

        void Update()
        {
            if (forcedOpen > 0)
            {
                forcedOpen--;
            }
            if (!ProjectView.I.ActivePanel)
            {
                if (Input.mousePosition.y < showDistance * UIScaler.I.scaleFactor.Value || lockedOpen.Value || forcedOpen > 0)
                {
                    // Showing is held back while a notification is hovered; the return skips the
                    // hide check for this frame.
                    if (!showingPanel && !NotificationManager.I.Hovering)
                    {
                        ShowPanel();
                        return;
                    }
                }
            }

            if (ProjectView.I.ActivePanel || Input.mousePosition.y > HideDistance * UIScaler.I.scaleFactor.Value && !lockedOpen.Value && forcedOpen == 0)
            {
                if (showingPanel) HidePanel();
            }
        }

        public void ShowPanel()
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", animSpeed));
            showingPanel = true;
        }

        public void HidePanel()
        {
            // Moves down by the panel's own scaled height so it sits just off the bottom edge.
            iTween.MoveTo(gameObject, iTween.Hash("y", -myTrans.rect.height* UIScaler.I.scaleFactor.Value, "time", animSpeed));
            showingPanel = false;
        }

        public void LockOpen(int state)
        {
            // Only state 1 locks; any other value unlocks, and unlocking leaves hiding to Update.
            lockedOpen.Value = state == 1;
            if (lockedOpen.Value && !showingPanel) ShowPanel();
        }

        public void ForceOpen()
        {
            forcedOpen = 2;
        }
    }
}
