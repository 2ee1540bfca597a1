/*
 * Resize handle for a target RectTransform. OnBeginDrag records the mouse position and the panel's
 * sizeDelta. Each OnDrag measures the total mouse movement since then in unscaled UI units and
 * applies it to the right and/or bottom edge. It can keep the starting aspect ratio and clamps the
 * size between the minimum and maximum. Start and end events fire around the drag. While the
 * handle is hovered or dragged, LateUpdate sets the cursor shape for the enabled edges.
 */
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ResizeAblePanel : Selectable, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private UnityEvent _onStartResize;
        [SerializeField] private UnityEvent _onEndResize;
        [SerializeField] private bool _resizeRight;
        [SerializeField] private bool _resizeBottom;
        [SerializeField] private RectTransform _panel;
        [SerializeField] private Vector2 _minSize = Vector2.zero;
        [SerializeField] private Vector2 _maxSize = new Vector2(10000, 10000);
        [SerializeField] private bool _maintainAspect;

        private bool _hovering;
        private bool _dragging;
        private Vector2 _startDragPosition;
        private Vector2 _startDragSize;
        private float _widthHeightAspect = 1f;
        private Vector2 _originalSize;

        private void Start()
        {
            // Aspect ratio and size are captured once here, so later changes to the panel do not
            // update them.
            _widthHeightAspect = _panel.rect.width / _panel.rect.height;
            _originalSize = _panel.sizeDelta;
        }

        public void ResetToOriginalSize()
        {
            _panel.sizeDelta = _originalSize;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _startDragPosition = Input.mousePosition;
            _startDragSize = _panel.sizeDelta;
            _dragging = true;

            _onStartResize.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;

            _onEndResize.Invoke();
        }

        private void LateUpdate()
        {
            if (_hovering || _dragging)
            {
                UpdateCursor();
            }
        }

        protected void Reset()
        {
            // Clear out the button transition animations that realistically nobody ever wants to use, but are turned on automatically with the Selectable component
            colors = new ColorBlock
            {
                normalColor = new Color(1f, 1f, 1f, 0),
                disabledColor = new Color(1f, 1f, 1f, 0),
                highlightedColor = Color.white,
                pressedColor = new Color(1f, 1f, 1f, 0.66f),
                colorMultiplier = 1,
                fadeDuration = 0.1f
            };
        }

        public void OnDrag(PointerEventData eventData)
        {
            var resizeBy = Vector2.zero;
            // Measured from the drag start, not the previous frame, so the size is always start
            // size plus total movement; dividing by the UI scale means 100 pixels at scale 2
            // change the size by 50.
            var dragDifference = (Vector2)Input.mousePosition - _startDragPosition;

            dragDifference /= UIScaler.I.scaleFactor.Value;

            if (_resizeRight)
            {
                resizeBy += new Vector2(dragDifference.x, 0);
            }

            if (_resizeBottom)
            {
                // Screen y grows upward, so moving the mouse down makes the height larger.
                resizeBy += new Vector2(0, -dragDifference.y);
            }

            if (_maintainAspect)
            {
                // The larger change drives the other; with aspect 2 and a change of (40, 10), y
                // becomes 20.
                if (Mathf.Abs(resizeBy.x) > Mathf.Abs(resizeBy.y))
                {
                    resizeBy.y = resizeBy.x / _widthHeightAspect;
                }
                else
                {
                    resizeBy.x = resizeBy.y * _widthHeightAspect;
                }
            }

            // Skips the write when no edge is enabled or the movement is zero.
            if (resizeBy == Vector2.zero)
            {
                return;
            }

            var newSize = _startDragSize + resizeBy;

            // Each axis is clamped on its own, so a clamped size can differ from the aspect ratio
            // kept above.
            newSize.x = Mathf.Clamp(newSize.x, _minSize.x, _maxSize.x);
            newSize.y = Mathf.Clamp(newSize.y, _minSize.y, _maxSize.y);

            _panel.sizeDelta = newSize;
        }

        private void UpdateCursor()
        {
            // Both edges give the diagonal cursor; with neither flag set the cursor is left
            // unchanged.
            if (_resizeBottom && _resizeRight)
            {
                MouseManager.I.SetDiagonalTopBottomGrab();
            }
            else if (_resizeBottom)
            {
                MouseManager.I.SetVerticalGrab();
            }
            else if (_resizeRight)
            {
                MouseManager.I.SetHorizontalGrab();
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            _hovering = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            _hovering = false;
        }
    }
}
