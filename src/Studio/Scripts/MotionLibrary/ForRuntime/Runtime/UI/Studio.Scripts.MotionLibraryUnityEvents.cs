/*
 * Small components that expose pointer, drag, lifecycle and size callbacks, slider snapping and
 * value formatting as UnityEvents set up in the inspector. SimpleUnityEventTrigger tracks whether
 * the pointer is inside and whether a drag is running, so it can raise a combined event once both
 * have ended. SliderStepper moves any slider value to the nearest multiple of a step above the
 * minimum. ValueFormatBehaviour turns a value into text through two format strings and passes it
 * on.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    #region Unity Events

    /// <summary>
    /// Concrete subclass so a Vector2 event can be serialized and shown in the inspector.
    /// </summary>
    [Serializable]
    public class UnityEventVector2 : UnityEngine.Events.UnityEvent<Vector2>
    {
    }

    public class SimpleUnityEventTrigger : MonoBehaviour, IPointerExitHandler, IEventSystemHandler,
                                           IPointerEnterHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
                                           IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnEnter;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnExit;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnClick;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDown;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnUp;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDragBegin;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDrag;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDragEnd;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDragEndAndPointerExit;
        [SerializeField]
        private UnityEventVector2                _OnRectTransformChanged;
        /// <summary>
        /// These flags let the combined drag-end-and-exit event fire on whichever of the two ends
        /// last.
        /// </summary>
        private bool                             isPointerEnter;
        private bool                             isDragging;
        private float                            lastTimeMouseDown;

        public void OnEnable()
        {
            // Reports the current rect size on enable, so listeners get a starting value before
            // any resize.
            _OnRectTransformChanged?.Invoke((transform as RectTransform).rect.size);
        }

        public void OnRectTransformDimensionsChange()
        {
            _OnRectTransformChanged?.Invoke((transform as RectTransform).rect.size);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
            _OnDragBegin?.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            _OnDrag?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            _OnDragEnd?.Invoke();
            // If the pointer left during the drag, OnPointerExit skipped the combined event, so it
            // is raised here.
            if (!isPointerEnter)
            {
                _OnDragEndAndPointerExit?.Invoke();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only if it comes within 0.2 s of the last pointer down; a press held
            // for 0.3 s raises no click.
            if ((Time.time - lastTimeMouseDown) < 0.2f) // delay can be adjusted to perfect sense
                _OnClick?.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            lastTimeMouseDown = Time.time;
            _OnDown?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _OnEnter?.Invoke();
            isPointerEnter = true;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            _OnExit?.Invoke();
            isPointerEnter = false;
            // While a drag is running, the combined event waits for OnEndDrag.
            if (!isDragging)
            {
                _OnDragEndAndPointerExit?.Invoke();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _OnUp?.Invoke();
        }
    }

    public class SimpleUnityGameObjectEventTrigger : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnEnable;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDisable;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnStart;
        [SerializeField]
        private UnityEngine.Events.UnityEvent    _OnDestroy;

        public void OnEnable()
        {
            _OnEnable?.Invoke();
        }

        public void OnDisable()
        {
            _OnDisable?.Invoke();
        }

        public void Start()
        {
            _OnStart?.Invoke();
        }

        public void OnDestroy()
        {
            _OnDestroy?.Invoke();
        }
    }

    [RequireComponent(typeof(Slider))]
    public class SliderStepper : MonoBehaviour
    {
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private float  step = 1f;
        /// <summary>
        /// Starts at -1 so the first call from Start is not skipped unless the slider already reads
        /// -1.
        /// </summary>
        private float  lastSliderValue = -1;

        private void Start()
        {
            if (slider == null)
                slider = GetComponent<Slider>();

            // Cleared so steps such as 0.5 are not rounded away by the slider itself.
            slider.wholeNumbers = false;

            slider.onValueChanged.AddListener(Slider_OnValueChanged);
            Slider_OnValueChanged(slider.value);
        }

        private void Slider_OnValueChanged(float value)
        {
            if (value == lastSliderValue)
                return;

            // Candidates are minValue + step * i for i up to the rounded-up step count: min 0, max
            // 10, step 3 gives i 0..4 and candidates 0, 3, 6, 9, 12, so 7.9 snaps to 9.
            var noSteps            = Mathf.CeilToInt((slider.maxValue - slider.minValue) / step);
            var closestStepCounter = 0;
            var shortestDistance   = float.MaxValue;
            for (var i = 0; i <= noSteps; i++)
            {
                var distance = Mathf.Abs(value - (slider.minValue + step * i));
                // Strict comparison keeps the lower step on a tie, so with min 0 and step 2 a
                // value of 3 snaps to 2.
                if (distance < shortestDistance)
                {
                    shortestDistance   = distance;
                    closestStepCounter = i;
                }
            }
            slider.value    = slider.minValue + step * closestStepCounter;
            lastSliderValue = value;
        }
    }

    public class ValueFormatBehaviour : MonoBehaviour
    {
        [Tooltip("string.Format(my value {0})")]
        [SerializeField]
        private string          stringFormatter = "";
        [Tooltip("value.Format(0.00) this is used for formating decimals")]
        [SerializeField]
        private string          toStringFormat = "";

        [SerializeField]
        private UnityEventString onFormat;

        public void Format(object val)
        {
            // The object overload ignores toStringFormat and uses the value's plain ToString.
            var f = string.Format(stringFormatter, val.ToString());
            onFormat?.Invoke(f);
        }

        public void Format(float val)
        {
            // With stringFormatter "Speed {0}" and toStringFormat "0.00", 1.5 becomes "Speed
            // 1.50".
            string f = string.Format(stringFormatter, val.ToString(toStringFormat));
            onFormat?.Invoke(f);
        }

        public void Format(double val)
        {
            string f = string.Format(stringFormatter, val.ToString(toStringFormat));
            onFormat?.Invoke(f);
        }
    }
    #endregion
}
