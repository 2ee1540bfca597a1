/*
 * Drives the position of the FloatingPanel whose identity is set in the inspector. Update polls
 * FloatingPanel.Get until that panel has registered, then subscribes to its drag events.
 * LateUpdate first lets a subclass move the hook with UpdateHookPosition, then moves the panel
 * with UpdatePanelPosition, which by default puts the panel at the hook's position. Because this
 * runs in LateUpdate, the panel is placed after every Update of the frame.
 */
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;
using UnityEngine;
using UnityEngine.EventSystems;

#nullable enable

// ReSharper disable CheckNamespace
namespace Jalvorix.Smartsuit.Studio
{
    public class FloatingPanelHook : SerializedMonoBehaviour, IPanelHook
    {
        protected string PanelPositionKey => $"FloatingPanel_Position_relative_{identity}";
        public FloatingPanelIdentity identity;

        protected RectTransform hookTransform;
        /// <summary>
        /// Null until Update or OverridePanel sets it; the panel is positioned only once it is set.
        /// </summary>
        protected FloatingPanel panel = null!;
        protected UIScaler uIScaler;

        GameObject IPanelHook.gameObject => this.gameObject;

        #region Monobehavior

        protected void Start()
        {
            uIScaler = FindObjectOfType<UIScaler>();
            hookTransform = this.GetComponentPerformance<RectTransform>();
            HookStarted();
        }

        protected virtual void HookStarted()
        {
        }

        #endregion

        #region ILocked member

        /// <summary>
        /// Swaps to another panel and detaches the drag handlers from the old one first, so the old
        /// panel stops calling this hook.
        /// </summary>
        public void OverridePanel(IPanel panel)
        {
            if (this.panel) UnregisterEvents();
            this.panel = (FloatingPanel) panel;
            RegisterEvents();
        }

        #endregion

        #region Updates

        protected void Update()
        {
            Performance.Measure("FloatingPanelHook.Update", () =>
            {
                // Once a panel is held, the search stops. A destroyed panel tests false, so the
                // search resumes and can find a replacement.
                if (panel)
                {
                    return;
                }

                panel = FloatingPanel
                    .Get(identity)!;

                if (panel)
                {
                    RegisterEvents();
                }
            });
        }

        private void RegisterEvents()
        {
            // Removing first keeps a second call from subscribing the handlers twice; removing a
            // handler that was never added does nothing.
            UnregisterEvents();
            panel.OnPanelDrag += OnPanelDrag;
            panel.OnPanelDragBegin += OnPanelDragBegin;
            panel.OnPanelDragEnd += OnPanelDragEnd;
        }

        private void UnregisterEvents()
        {
            panel.OnPanelDrag -= OnPanelDrag;
            panel.OnPanelDragBegin -= OnPanelDragBegin;
            panel.OnPanelDragEnd -= OnPanelDragEnd;
        }


        protected void LateUpdate()
        {
            Performance.Measure("FloatingPanelHook.LateUpdate", () =>
            {
                // The hook moves even before a panel is found; the panel follows only once it
                // exists.
                UpdateHookPosition();
                if (panel)
                {
                    UpdatePanelPosition();
                }
            });
        }

        protected virtual void UpdateHookPosition()
        {
        }

        protected virtual void UpdatePanelPosition()
        {
            panel.PanelTransform.position = this.hookTransform.position;
        }

        protected virtual void OnPanelDrag(PointerEventData eventData)
        {
        }

        protected virtual void OnPanelDragEnd(PointerEventData eventData)
        {
        }

        protected virtual void OnPanelDragBegin(PointerEventData eventData)
        {
        }

        #endregion

        /// <summary>
        /// Clamps one axis coordinate of a pivot point so the panel stays between 0 and
        /// screenLength. With pivot 0.5, panelLength 300 and screenLength 1000: expected 950
        /// reaches 1100 on the right and returns 850; expected 100 reaches -50 on the left and
        /// returns 150. The right side is checked first, so a panel longer than the screen is
        /// aligned to the right edge.
        /// </summary>
        protected float FitOnScreenAxis(float expected, float pivot, float panelLength, float screenLength)
        {
            // Check if the expected position goes off of the right hand side
            if (expected + (1 - pivot) * panelLength >= screenLength)
            {
                return screenLength - (1 - pivot) * panelLength;
            }
            else
            {
                // Now check that it doesn't go off the left
                if (expected - (pivot * panelLength) < 0)
                {
                    return (pivot * panelLength);
                }
                else
                {
                    // If it doesn't go off screen, return the centre point
                    return expected;
                }
            }
        }
    }
}
