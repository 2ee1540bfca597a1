/*
 * Keeps a floating panel's hook at a position stored as fractions of the screen size, lets the
 * user drag the panel, keeps it on screen, snaps it to the screen edges or to neighbouring panels,
 * and saves the fractions in PlayerPrefs as encrypted JSON. The generic base's Start loads the
 * saved value and hands it to StartHook. Between OnPanelDragBegin and OnPanelDragEnd, _dragging
 * stops UpdateHookPosition from deriving the fractions from the panel, so OnPanelDrag sets them
 * from the mouse delta instead. UpdatePanelPosition places the panel from the hook and the
 * fractions and sets the flag that UpdateHookPosition waits for.
 */
using Jalvorix.Smartsuit.Studio.Security;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public class FloatingPanelHookDraggable : FloatingPanelHookGeneric<Vector2>
    {
        /// <summary>
        /// When set, StartHook takes the value loaded from PlayerPrefs; with no saved key that
        /// value is default, (0,0), so the hook starts at the bottom-left corner.
        /// </summary>
        [FormerlySerializedAs("crossSessionMemory")] [SerializeField] private bool _crossSessionMemory;
        /// <summary>
        /// Screen-pixel distance used by OnPanelDrag: a panel edge closer than this to an edge of
        /// the snapping container is moved onto it.
        /// </summary>
        [FormerlySerializedAs("snapDistance")] public float SnapDistance = 20;

        /// <summary>
        /// Tolerance for the Snaps* tests: a panel may overlap a neighbour by up to this many units
        /// and still count as lying on that side of it.
        /// </summary>
        private const int SnapLeak = 3;

        private Vector3 _hookPositionBeforeDrag;
        private Vector3 _mousePositionOnStartDrag;
        /// <summary>
        /// Hook position as fractions of screen width and height, shared by every method here; for
        /// example (0.25, 0.5) on 1920x1080 puts the hook at (480, 540).
        /// </summary>
        private Vector2 _hookRelativePosition;
        private bool _dragging;
        private Rect _previousPanelRect;
        private bool _previousPanelRectInitialized;

        protected override void StartHook(Vector2 data)
        {
            if (_crossSessionMemory)
            {
                _hookRelativePosition = data;
            }
            else
            {
                CalculateRelativePositions();
            }

            hookTransform.position = new Vector2(Screen.width * _hookRelativePosition.x, Screen.height * _hookRelativePosition.y);
        }

        protected override void OnPanelDragBegin(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _dragging = true;

            _mousePositionOnStartDrag = Input.mousePosition;
            // Holds the panel's position, not the hook's; OnPanelDrag adds the mouse movement
            // since this point to it.
            _hookPositionBeforeDrag = panel.PanelTransform.position;
        }

        protected override void UpdateHookPosition()
        {
            // While dragging, OnPanelDrag owns the fractions; recomputing them here from the panel
            // would overwrite them.
            if (_dragging)
            {
                return;
            }

            // Waits until UpdatePanelPosition has placed the panel once. This inverts
            // UpdatePanelPosition in unscaled units: at scale 1, 1920x1080, panel 320x280 at (800,
            // 680) gives x = 800/1600 = 0.5 and y = (680-280)/800 = 0.5.
            if (_previousPanelRectInitialized)
            {
                var prevPanelRect = panel.PanelTransform.rect;

                _hookRelativePosition.y = (panel.PanelTransform.position.y / uIScaler.scaleFactor.Value - prevPanelRect.height) /
                                          (Screen.height / uIScaler.scaleFactor.Value - prevPanelRect.height);
                _hookRelativePosition.x = panel.PanelTransform.position.x / uIScaler.scaleFactor.Value /
                                          (Screen.width / uIScaler.scaleFactor.Value - prevPanelRect.width);
            }

            hookTransform.position = new Vector2(Screen.width * _hookRelativePosition.x, Screen.height * _hookRelativePosition.y);
        }

        /// <summary>
        /// Places the panel so the fractions also locate the hook within the panel: hook (960,
        /// 540), panel 320x280, scale 1, fractions 0.5 give x = 960-160 = 800 and y = 540+280-140 =
        /// 680, the values UpdateHookPosition turns back into 0.5.
        /// </summary>
        protected override void UpdatePanelPosition()
        {
            var panelRect = panel.PanelTransform.rect;

            var position = new Vector2(hookTransform.position.x - panelRect.width * uIScaler.scaleFactor.Value * _hookRelativePosition.x,
                hookTransform.position.y + panelRect.height * uIScaler.scaleFactor.Value - panelRect.height * uIScaler.scaleFactor.Value *
                _hookRelativePosition.y);

            var pivot = panel.PanelTransform.pivot;

            position.x = FitOnScreenAxis(position.x, pivot.x, panelRect.width * uIScaler.scaleFactor.Value, Screen.width);
            position.y = FitOnScreenAxis(position.y, pivot.y, panelRect.height * uIScaler.scaleFactor.Value, Screen.height);

            panel.PanelTransform.position = position;
            // Recorded together with the flag, which enables the recomputation in
            // UpdateHookPosition.
            _previousPanelRect =
                new Rect(panel.PanelTransform.position.x, panel.PanelTransform.position.y, panelRect.width, panelRect.height);
            _previousPanelRectInitialized = true;
        }

        protected override void OnPanelDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            var panelRect = panel.PanelTransform.rect;
            // Scaled to screen pixels so it can be compared with mouse and screen coordinates
            // below.
            panelRect.width *= uIScaler.scaleFactor.Value;
            panelRect.height *= uIScaler.scaleFactor.Value;
            var pivot = panel.PanelTransform.pivot;
            var snappingContainer = FindSnappingContainer();

            var panelPosition = _hookPositionBeforeDrag + Input.mousePosition - _mousePositionOnStartDrag;

            panelPosition.x = FitOnScreenAxis(panelPosition.x, pivot.x, panelRect.width, Screen.width);
            panelPosition.y = FitOnScreenAxis(panelPosition.y, pivot.y, panelRect.height, Screen.height);

            panelRect.x = panelPosition.x;
            panelRect.y = panelPosition.y;

            // Position y is treated as the top edge and y minus height as the bottom. Example:
            // container EndX 1920, width 320, x 1590 gives a right edge 10 from 1920, under 20, so
            // x becomes 1600. When both checks on one axis match, the later assignment wins.
            if (panel.Snap)
            {
                if (Mathf.Abs(panelPosition.x + panelRect.width - snappingContainer.EndX()) < SnapDistance)
                {
                    panelPosition.x = snappingContainer.EndX() - panelRect.width;
                }

                if (Mathf.Abs(panelPosition.x - snappingContainer.x) < SnapDistance)
                {
                    panelPosition.x = snappingContainer.x;
                }

                if (Mathf.Abs(panelPosition.y - snappingContainer.EndY()) < SnapDistance)
                {
                    panelPosition.y = snappingContainer.EndY();
                }

                if (Mathf.Abs(panelPosition.y - panelRect.height - snappingContainer.y) < SnapDistance)
                {
                    panelPosition.y = snappingContainer.y + panelRect.height;
                }
            }

            // The same fraction formula as UpdateHookPosition, in screen pixels with the scaled panel size. Example:
            // x=600, width 320, screen 1920 gives 600/1600 = 0.375.
            _hookRelativePosition.x = panelPosition.x / (Screen.width - panelRect.width);
            _hookRelativePosition.y = (panelPosition.y - panelRect.height) / (Screen.height - panelRect.height);

            hookTransform.position = new Vector2(Screen.width * _hookRelativePosition.x, Screen.height * _hookRelativePosition.y);
        }

        /// <summary>
        /// Starts from the whole screen and shrinks it to the closest edges of other visible panels
        /// that accept snapping: a panel overlapping in Y can move the left or right bound, one
        /// overlapping in X the bottom or top bound. Uses the panel's rect before this drag step
        /// moves it.
        /// </summary>
        private Rect FindSnappingContainer()
        {
            var snappedContainer = new Rect(0f, 0f, Screen.width, Screen.height);
            var panelRect = panel.PanelTransform.GetWorldRect();

            foreach (var candidate in FloatingPanel.Panels)
            {
                if (!candidate.PanelVisibility || !candidate.AcceptsSnapping || candidate == panel) continue;

                var candidateRect = candidate.PanelTransform.GetWorldRect();

                if (panelRect.IntersectsY(candidateRect))
                {
                    if (SnapsOnXEnd(panelRect, candidateRect, snappedContainer))
                    {
                        snappedContainer.width = candidateRect.x - snappedContainer.x;
                    }

                    if (SnapsOnX(panelRect, candidateRect, snappedContainer))
                    {
                        snappedContainer.width += snappedContainer.x - candidateRect.EndX();
                        snappedContainer.x = candidateRect.EndX();
                    }
                }

                if (panelRect.IntersectsX(candidateRect))
                {
                    if (SnapsOnYEnd(panelRect, candidateRect, snappedContainer))
                    {
                        snappedContainer.height = candidateRect.y - snappedContainer.y;
                    }

                    if (SnapsOnY(panelRect, candidateRect, snappedContainer))
                    {
                        snappedContainer.height += snappedContainer.y - candidateRect.EndY();
                        snappedContainer.y = candidateRect.EndY();
                    }
                }
            }

            return snappedContainer;
        }

        /// <summary>
        /// True when the candidate lies to the right and its left edge is closer than the current
        /// right bound; panel EndX 900, candidate x 950, bound 1920 gives 900 &lt;= 953 and 50 &lt;
        /// 1020.
        /// </summary>
        private static bool SnapsOnXEnd(Rect one, Rect candidate, Rect current) => one.EndX() <= candidate.x + SnapLeak &&
            Mathf.Abs(one.EndX() - candidate.x) < Mathf.Abs(one.EndX() - current.EndX());

        private static bool SnapsOnX(Rect one, Rect candidate, Rect current) => one.x >= candidate.EndX() - SnapLeak &&
            Mathf.Abs(one.x - candidate.EndX()) < Mathf.Abs(one.x - current.x);

        /// <summary>
        /// Uses &lt;= where the other tests use &lt;, so a candidate exactly as close as the
        /// current bound still replaces it.
        /// </summary>
        private static bool SnapsOnYEnd(Rect one, Rect candidate, Rect current) => one.EndY() <= candidate.y + SnapLeak &&
            Mathf.Abs(one.EndY() - candidate.y) <= Mathf.Abs(one.EndY() - current.EndY());

        private static bool SnapsOnY(Rect one, Rect candidate, Rect current) => one.y >= candidate.EndY() - SnapLeak &&
            Mathf.Abs(one.y - candidate.EndY()) < Mathf.Abs(one.y - current.y);

        /// <summary>
        /// Divides by the screen size, the inverse of the hook placement used elsewhere here.
        /// </summary>
        private void CalculateRelativePositions()
        {
            _hookRelativePosition.x = hookTransform.position.x / Screen.width;
            _hookRelativePosition.y = hookTransform.position.y / Screen.height;
        }

        /// <summary>
        /// The hook was placed at screen size times the fractions, so this recomputation gives back
        /// the same fractions, which are then saved.
        /// </summary>
        protected override void OnPanelDragEnd(UnityEngine.EventSystems.PointerEventData eventData)
        {
            CalculateRelativePositions();

            _dragging = false;

            StoreInMemory(_hookRelativePosition);
        }
    }

    /// <summary>
    /// Stores one value of type T per panel under PanelPositionKey; Start runs the base start-up
    /// first, then passes the loaded value to StartHook.
    /// </summary>
    public class FloatingPanelHookGeneric<T> : FloatingPanelHook
    {
        protected void Start()
        {
            base.Start();

            StartHook(InitializeFromMemory());
        }

        protected virtual void StartHook(T data)
        {
        }

        /// <summary>
        /// With no saved key it returns default(T), for Vector2 that is (0,0).
        /// </summary>
        protected T InitializeFromMemory()
        {
            if (PlayerPrefs.HasKey(PanelPositionKey))
            {
                return StudioSerializerUtility.FromJSon<T>(StudioSecurity.Decrypt(PlayerPrefs.GetString(PanelPositionKey)));
            }

            return default;
        }

        protected void StoreInMemory(T data)
        {
            // Serialised to JSON and then encrypted; InitializeFromMemory undoes these steps in
            // reverse order.
            PlayerPrefs.SetString(PanelPositionKey, StudioSecurity.Encrypt(StudioSerializerUtility.ToJson(data)));
        }
    }
}
