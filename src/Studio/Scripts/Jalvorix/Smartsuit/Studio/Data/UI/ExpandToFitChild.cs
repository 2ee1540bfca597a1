/*
 * Animates this object's LayoutElement minHeight between 0 and the first child's height, so a
 * parent layout group grows or shrinks it. IsExpanded from subclasses picks the target. Update
 * polls every frame and, when minHeight is off target, starts an iTween value tween that calls
 * UpdateSize on each step and AnimationComplete at the end. During the tween, the parent IAmLayout
 * is rebuilt each frame, and each change forces a canvas update and raises _heightUpdateEvent.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public abstract class ExpandToFitChild : MonoBehaviour
    {
        [FormerlySerializedAs("animationTime")] public float AnimationTime = .3f;
        [FormerlySerializedAs("ease")] public iTween.EaseType Ease = iTween.EaseType.easeOutCubic;
        [SerializeField] private StudioEventFloat _heightUpdateEvent;

        private LayoutElement _myLayout;

        private LayoutElement Layout => _myLayout
            ? _myLayout
            : _myLayout = this.GetComponentPerformance<LayoutElement>();

        private RectTransform _child;

        private float ChildHeight
        {
            get
            {
                if (transform.childCount == 0)
                {
                    _child = null;
                    // With no children, the expanded target is 2 and the cached child is cleared.
                    // Otherwise the first child must be a RectTransform or the cast throws.
                    return 2;
                }

                return (_child ? _child : _child = (RectTransform)transform.GetChild(0)).rect.height;
            }
        }

        protected abstract bool IsExpanded { get; }

        private bool _maximizing;
        private bool _minimizing;
        private bool _started;

        protected void Start()
        {
            _started = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            Layout.minHeight = IsExpanded ? ChildHeight : 0;
        }

        /// <summary>
        /// Re-enabling snaps minHeight to its target without animation. Before Start has run, this
        /// step is skipped, because Start rebuilds the layout before it first reads the child.
        /// </summary>
        private void OnEnable()
        {
            if (_started)
            {
                Layout.minHeight = IsExpanded ? ChildHeight : 0;
            }
        }

        private void OnStateChange(bool value)
        {
            _maximizing = value;
            _minimizing = !value;
            // The instance ID in the name keeps tweens separate, so stopping by name cancels only
            // this object's tween.
            iTween.StopByName("ExpandToFitChildIfBool_" + gameObject.GetInstanceID());
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "ExpandToFitChildIfBool_" + gameObject.GetInstanceID(),
                "from", Layout.minHeight,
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
            // flags.
            if (_minimizing || _maximizing)
            {
                var iAmLayout = this.GetComponentInParentPerformance<IAmLayout>();
                iAmLayout?.Rebuild();
                return;
            }

            // This is an exact float comparison. An expanded element with no children settles at
            // 2.
            if (IsExpanded && ChildHeight != Layout.minHeight ||
                !IsExpanded && Layout.minHeight > 0)
            {
                OnStateChange(IsExpanded);
            }
        }

        private void UpdateSize(float val)
        {
            Layout.minHeight = val;

            RaiseUpdateEvent(val);
        }

        private void AnimationComplete()
        {
            Layout.minHeight = IsExpanded ? ChildHeight : 0;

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
