/*
 * Animates this object's RectTransform height between 0 when collapsed and its first child's
 * height when expanded, and subclasses decide which through IsExpanded. Update polls every frame
 * and starts an iTween value tween when the height is off target. The tween calls UpdateSize on
 * each step and AnimationComplete at the end, which snaps to the exact target. While the tween
 * runs, the parent IAmLayout is rebuilt each frame, and each height change forces a canvas update
 * and raises _heightUpdateEvent.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public abstract class ExpandRectHeightToFitChild : MonoBehaviour
    {
        [FormerlySerializedAs("animationTime")] public float AnimationTime = .3f;
        public iTween.EaseType Ease = iTween.EaseType.easeOutCubic;
        [SerializeField] private StudioEventFloat _heightUpdateEvent;

        private RectTransform _myRect;

        private RectTransform Rect => _myRect
            ? _myRect
            : _myRect = this.GetComponentPerformance<RectTransform>();

        private Vector2 _myRectSizeCache;

        private float RectHeight
        {
            get => Rect.sizeDelta.y;
            set
            {
                // sizeDelta is a struct, so y is changed on a copy and the whole vector is
                // assigned back.
                _myRectSizeCache = Rect.sizeDelta;
                _myRectSizeCache.y = value;
                Rect.sizeDelta = _myRectSizeCache;
            }
        }

        private RectTransform _child;

        private float ChildHeight
        {
            get
            {
                // With no children, the expanded target is 2 and the cached child is cleared.
                if (transform.childCount == 0)
                {
                    _child = null;
                    return 2;
                }

                // The first child stays cached until it is destroyed, and its Transform must be a
                // RectTransform or the cast throws.
                return (_child ? _child : _child = (RectTransform)transform.GetChild(0)).rect.height;
            }
        }

        protected abstract bool IsExpanded { get; }

        private bool _maximizing;
        private bool _minimizing;

        protected void Start()
        {
            // The layout is rebuilt first so the child's height is current before the starting
            // height is set without animation.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            RectHeight = IsExpanded ? ChildHeight : 0;
        }

        private void OnStateChange(bool value)
        {
            _maximizing = value;
            _minimizing = !value;
            // The instance ID in the name keeps each object's tween separate, so only this
            // object's tween is stopped.
            iTween.StopByName("ExpandToFitChildIfBool_" + gameObject.GetInstanceID());
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "ExpandToFitChildIfBool_" + gameObject.GetInstanceID(),
                "from", RectHeight,
                "to", value ? ChildHeight : 0,
                "time", AnimationTime,
                "onupdatetarget", gameObject,
                "onupdate", nameof(UpdateSize),
                "oncompletetarget", gameObject,
                "oncomplete", nameof(AnimationComplete),
                "easetype", Ease
            ));
        }

        private void Update()
        {
            // While a tween runs, changes to IsExpanded wait until AnimationComplete clears the
            // flags. Then a new tween starts from the current height.
            if (_minimizing || _maximizing)
            {
                var iAmLayout = this.GetComponentInParentPerformance<IAmLayout>();
                iAmLayout?.Rebuild();
                return;
            }

            if (IsExpanded && ChildHeight != RectHeight ||
                !IsExpanded && RectHeight > 0)
            {
                OnStateChange(IsExpanded);
            }
        }

        private void UpdateSize(float val)
        {
            RectHeight = val;

            RaiseUpdateEvent(val);
        }

        private void AnimationComplete()
        {
            RectHeight = IsExpanded ? ChildHeight : 0;

            _maximizing = false;
            _minimizing = false;

            RaiseUpdateEvent(IsExpanded ? ChildHeight : 0);
        }

        private void RaiseUpdateEvent(float value)
        {
            Performance.Measure("ForceUpdateCanvases", () =>
            {
                Canvas.ForceUpdateCanvases();
                if (_heightUpdateEvent)
                {
                    _heightUpdateEvent.Raise(value);
                }
            });
        }
    }
}
