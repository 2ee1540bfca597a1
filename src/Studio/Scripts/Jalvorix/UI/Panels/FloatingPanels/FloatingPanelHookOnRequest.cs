/*
 * Lets several hooks share one panel. The last hook to call GrabControl for an identity becomes
 * the only one that positions that panel, placing it at its own transform and optionally setting a
 * pivot. Hooks flagged IsMLImportPopup also reset the horizontal offsets of the panel's "Scroller"
 * child and shift it left when it would pass the right screen edge.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels
{
    public class FloatingPanelHookOnRequest : FloatingPanelHook
    {
        #region Static crap

        /// <summary>
        /// Static and shared by all hooks: maps each identity to the hook that most recently
        /// grabbed it.
        /// </summary>
        private static Dictionary<FloatingPanelIdentity, FloatingPanelHookOnRequest> identityToLastRequestor =
            new Dictionary<FloatingPanelIdentity, FloatingPanelHookOnRequest>();

        #endregion

        [SerializeField] private bool _updatePivot = false;
        [SerializeField] private bool IsMLImportPopup = false;
        [SerializeField] private Vector2 _newPivot;
        private RectTransform ScollerRect;

        /// <summary>
        /// Ownership is taken even if the panel has not been found yet; the panel is shown only
        /// when it is already held.
        /// </summary>
        public void GrabControl()
        {
            if (identityToLastRequestor.ContainsKey(identity))
            {
                identityToLastRequestor[identity] = this;
            }
            else
            {
                identityToLastRequestor.Add(identity, this);
            }

            if (!panel)
            {
                return;
            }

            panel.PanelVisibility = true;
        }

        protected override void UpdatePanelPosition()
        {
            // Hooks that are not the latest requester leave the panel alone.
            if (identityToLastRequestor.ContainsKey(identity) && identityToLastRequestor[identity] == this)
            {
                if (_updatePivot)
                    panel.PanelTransform.pivot = _newPivot;

                panel.transform.position = transform.position;
                if (IsMLImportPopup)
                {
                    // The Scroller's horizontal offsets are reset to 0 each frame before the
                    // border test, so an earlier shift does not accumulate.
                    ScollerRect = panel.transform.Find("Scroller").GetComponent<RectTransform>();
                    ScollerRect.offsetMin = new Vector2(0, ScollerRect.offsetMin.y);
                    ScollerRect.offsetMax = new Vector2(0, ScollerRect.offsetMax.y);
                    TestBorders(ScollerRect);
                }
            }
        }

        /// <summary>
        /// Treats the scroller as centred on the hook's x and keeps a 20-pixel margin at the right
        /// edge. Example: a hook at x 1800 with width 400 on a 1920-wide screen gives a right edge
        /// of 2000 against a limit of 1900. Both offsets become -100, so the scroller moves left by
        /// 100 without changing width.
        /// </summary>
        private void TestBorders(RectTransform panelTrans)
        {
            if (transform.position.x + panelTrans.rect.width / 2 > Screen.width - 20)
            {
                var newLeftOffset = -(transform.position.x + panelTrans.rect.width / 2 - (Screen.width - 20));
                ScollerRect.offsetMin = new Vector2(newLeftOffset, ScollerRect.offsetMin.y);
                ScollerRect.offsetMax = new Vector2(newLeftOffset, ScollerRect.offsetMax.y);
            }
        }
    }
}
