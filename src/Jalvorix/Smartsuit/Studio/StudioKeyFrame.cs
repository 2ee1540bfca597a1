/*
 * A draggable key marker inside a FilterRegion timeline. Its state is RelativeFrame: a time as a
 * fraction of the recording duration and a value as a fraction of the container height. That state
 * becomes a local position through the zoom window (the ZOOM_START and ZOOM_END memory settings)
 * and the container's size. Dragging maps the mouse to a new time, optionally snaps it through the
 * searchable, scrubs playback to it and adopts the time of any duplicate key. Ending a drag
 * restores the playhead and resumes playback. The static selected drives highlighting and keyboard
 * edits in LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    [RequireComponent(typeof(Image))]
    public class StudioKeyFrame : StudioBehavior, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
        public delegate void StudioKeyFrameAction(PointerEventData eventData);

        public BoolReference draggingKey;
        public Color normalColor;
        public Color selectedColor;
        public Color normalColorWholeKeys;
        public Color selectedColorWholeKeys;
        public ZoomHandler horizontalHandle;
        /// <summary>
        /// A single selection shared by all keys. Setting it replaces the previous selection, and
        /// it decides each key's colour, deletion and the 0/1 shortcuts.
        /// </summary>
        public static StudioKeyFrame selected;
        public GameObject nonWholeKeyHandle;
        public CanvasGroup group;
        private bool lockPosition;
        /// <summary>
        /// Starts far in the past so that the first press can never count as a double click.
        /// </summary>
        private float lastClicked = -10f;
        private bool hovering;
        private bool restartPlaying;
        private float previousPlayheadTime;
        private bool inited = false;
        private Image bg;

        /// <summary>
        /// Optional; when set, dragged times snap to one of its values.
        /// </summary>
        private ISearchable<float> searchable;
        
        public event StudioKeyFrameAction OnKeyDrag;
        public event StudioKeyFrameAction OnKeyDragDone;

        public void LockPosition()
        {
            lockPosition = true;
        }

        public void UnlockPosition()
        {
            lockPosition = false;

            ApplyPosition();
        }

        /// <summary>
        /// Pixel coordinates: each fraction times the container size minus one, clamped at zero.
        /// With width 200, time 0.5 gives 99 and time 0 gives 0.
        /// </summary>
        public Keyframe Frame => new(
            Mathf.Max(0, RelativeFrame.time * container.currentSize.width - 1),
            Mathf.Max(0, RelativeFrame.value * container.currentSize.height - 1));

        private void SetRelativeFrame(float time, float value) {
            RelativeFrame = new Keyframe(time, value);
        }

        public Keyframe RelativeFrame { get; private set; }

        public FilterRegion container { get; private set; }

        public void SetTime(float time)
        {
            RelativeFrame = new Keyframe(time, RelativeFrame.value);
            ApplyPosition();
        }

        /// <summary>
        /// Must run before Start; the resize subscription made here is removed again in OnDestroy.
        /// </summary>
        public void Init(FilterRegion pContainer, float time, float value, ISearchable<float> searchable) {
            inited = true;
            SetRelativeFrame(time, value);
            container = pContainer;
            bg = this.GetComponentPerformance<Image>();
            this.searchable = searchable;

            container.OnResize += Container_OnResize;
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value) {
            if (!inited)
                return;
            
            switch (setting) {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    ApplyPosition();
                    break;
            }
        }

        public void OnDrag(PointerEventData eventData) {
            draggingKey.Value = true;
            var zoomStart = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEnd = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            var mousePixel = container.GetMousePixel();
            // horizontal
            var zoomedT = mousePixel.x / container.currentSize.width;
            // Maps mouse x within the visible window to a time over the whole recording. With zoom
            // 0.2 to 0.6, width 400 and x 100, zoomedT is 0.25 and t is 0.3.
            var t = zoomStart + zoomedT * (zoomEnd - zoomStart);
            // vertical
            var v = mousePixel.y / (container.currentSize.height - 1);
            // For whole-key containers the vertical fraction snaps to 0 below the midpoint and to
            // 1 otherwise, so 0.49 becomes 0.
            if (container.useWholeKeys) {
                if (v < 0.5f) {
                    v = 0.0f;
                } else {
                    v = 1.0f;
                }
            }

            // Converts the time to seconds, takes the searchable's entry at the index for that
            // time, and converts it back to a fraction.
            if (searchable != null) {
                var index = searchable.GetIndex(t * RawPlayback.currentRecording.Duration);
                t = searchable.GetValue(index) / RawPlayback.currentRecording.Duration;
            }
            
            SetRelativeFrame(t, v);
            // jump the playstate
            RawPlayback.GoToS(RelativeFrame.time * RawPlayback.currentRecording.Duration);
            // execute dragging & dropping
            var pos              = transform.position;
            // With no delay the coroutine runs to completion inside StartCoroutine. The transform
            // therefore sits at the new spot while FindDuplicate checks for overlap, and the world
            // position is then put back so that only the delayed ApplyPosition below moves the
            // key.
            ApplyPosition(false); // check for overlapping
            var existingDuplicate = container.FindDuplicate(this);
            transform.position = pos; // reset position
            // Landing on another key adopts that key's exact time while keeping this key's value.
            if (existingDuplicate) {
                SetRelativeFrame(existingDuplicate.RelativeFrame.time, v);
            }
            ApplyPosition();
            OnKeyDrag?.Invoke(eventData);
        }

        void ApplyPosition(bool delayed = true) {
            if (lockPosition)
                return;

            var zoomStart = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEnd   = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            // Position within the visible window: time 0.3 with zoom 0.2 to 0.6 gives 0.25.
            var zoomedT   = (RelativeFrame.time - zoomStart) / (zoomEnd - zoomStart);
            StartCoroutine(ApplyPositionDelay(delayed, zoomStart, zoomEnd, zoomedT));
        }

        private IEnumerator ApplyPositionDelay(bool withDelay, float zoomedStart, float zoomedEnd, float zoomedS) {
            if (withDelay)
                yield return null; // delay one frame to load the right container size
            // Keys outside the visible window are hidden by zero scale rather than deactivated, so
            // they keep running LateUpdate.
            if (zoomedS is >= 0 and <= 1)
                transform.localScale = Vector3.one;
            else
                transform.localScale = Vector3.zero;
            transform.localPosition = new Vector2(zoomedS * container.currentSize.width, Frame.value);
            horizontalHandle.transform.localPosition = new Vector2(0, -Frame.value);
            if (transform.localPosition.x < 0) {
                transform.localScale = Vector3.zero;
            }
        }

        void Container_OnResize(Rect prevSize, Rect currSize) {
            ApplyPosition();
        }

        new void Start() {
            base.Start();
            // A key that Init never gave a container switches itself off instead of positioning
            // itself.
            if (!inited) {
                gameObject.SetActive(false);
                return;
            }
            ApplyPosition();
            nonWholeKeyHandle.gameObject.SetActive(!container.useWholeKeys);
            horizontalHandle.gameObject.SetActive(container.useWholeKeys);
        }

        public void HorizontalHandle_OnPointerDownHandler(PointerEventData eventData) {
            SelectFilter(true);
        }

        private void SelectFilter(bool wasClick) {
            // A second press within 0.3 s counts as a double click, and on whole-key containers it
            // flips the value: a value of exactly 1 becomes 0, and anything else becomes 1.
            // lastClicked is not refreshed here, so further presses within 0.3 s of the first keep
            // flipping.
            if (Time.time - lastClicked < 0.3f) {
                if (container.useWholeKeys) {
                    float newValue = RelativeFrame.value == 1 ? 0 : 1;
                    SetRelativeFrame(RelativeFrame.time, newValue);
                    ApplyPosition();
                    // Both events are raised with null event data, so listeners must accept null.
                    OnKeyDrag?.Invoke(null);
                    OnKeyDragDone?.Invoke(null);
                }
            }
            else {
                lastClicked = Time.time;
                selected    = this;
            }
        }

        public void HorizontalHandle_OnBeginDragHandler(PointerEventData eventData) {
            Debug.Log("BeginDrag!!!");
            // Playback is paused during the drag because the drag scrubs the playhead itself; the
            // end handler restores both.
            restartPlaying = RawPlayback.PlayingS;
            previousPlayheadTime = RawPlayback.S_CurrentTime;
            RawPlayback.PauseS();
        }


        public void HorizontalHandle_OnEndDragHandler(PointerEventData eventData) {
            draggingKey.Value = false;
            // Listeners hear the drag is done before the playhead is restored, the reverse of the
            // order in OnEndDrag.
            OnKeyDragDone?.Invoke(eventData);
            RawPlayback.GoToS(previousPlayheadTime);
            if (restartPlaying) {
                RawPlayback.PlayS();
            }
            // Runs after the drop, once this key may share its time with the key it was snapped
            // onto.
            container.RemoveDuplicates(this);
        }

        /// <summary>
        /// Works like OnDrag but moves only the time, keeping the value.
        /// </summary>
        public void HorizontalHandle_OnDragHandler(PointerEventData eventData) {
            draggingKey.Value = true;
            var zoomStart = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            var zoomEnd   = MemoryBehavior.GetMemorySetting<float>(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            // horizontal
            var zoomedT = container.GetMousePixel().x / container.currentSize.width;
            var t = zoomStart + zoomedT * (zoomEnd - zoomStart);

            if (searchable != null) {
                var index = searchable.GetIndex(t * RawPlayback.currentRecording.Duration);
                t = searchable.GetValue(index) / RawPlayback.currentRecording.Duration;
            }
            
            SetRelativeFrame(t, RelativeFrame.value);
            // jump the playstate
            RawPlayback.GoToS(RelativeFrame.time * RawPlayback.currentRecording.Duration);
            // execute dragging & dropping
            var pos              = transform.position;
            ApplyPosition(false); // check for overlapping
            var existingDuplicate = container.FindDuplicate(this);
            transform.position = pos; // reset position
            if (existingDuplicate) {
                SetRelativeFrame(existingDuplicate.RelativeFrame.time, RelativeFrame.value);
            }
            ApplyPosition();
            OnKeyDrag?.Invoke(eventData);
        }

        /// <summary>
        /// container is only set by Init, so a key destroyed before Init has nothing to
        /// unsubscribe.
        /// </summary>
        void OnDestroy() {
            base.OnDestroy();
            if (container) {
                container.OnResize -= Container_OnResize;
            }
        }

        public void OnBeginDrag(PointerEventData eventData) {
            restartPlaying = RawPlayback.PlayingS;
            previousPlayheadTime = RawPlayback.S_CurrentTime;
            RawPlayback.PauseS();
            SelectFilter(false);
        }
        public void OnPointerClick(PointerEventData eventData) {
            selected = this;
        }

        void LateUpdate() {
            group.alpha = 1.0f;
            // While container.DraggingAKey holds and FindDuplicate returns this key for the
            // selected key of the same container, this key is made fully transparent.
            if (selected && selected.container == container && container.DraggingAKey &&
                container.FindDuplicate(selected) == this)
            {
                group.alpha = 0.0f;
            }
            if (container.useWholeKeys) {
                bg.color = selected==this ? selectedColorWholeKeys : normalColorWholeKeys;
            } else {
                bg.color = selected == this ? selectedColor : normalColor;
            }

            // Input.GetKey is true on every frame the key is held, so deletion is tried each frame
            // until DeleteFrame agrees and the object is destroyed.
            if (Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.Delete)) {
                if(selected == this && container.DeleteFrame(this))
                    Destroy(gameObject);
            }
            if (Input.GetKey(KeyCode.X) && Input.GetKey(KeyCode.LeftShift) && hovering) {
                if(container.DeleteFrame(this))
                    Destroy(gameObject);
            }

            if (selected == this) {
                // -1 means no digit key is held; 0 or 1 on either keyboard row sets the selected
                // key's value directly.
                float newValue = -1;
                if (Input.GetKey(KeyCode.Keypad0) || Input.GetKey(KeyCode.Alpha0)) {
                    newValue = 0;
                } else if(Input.GetKey(KeyCode.Keypad1) || Input.GetKey(KeyCode.Alpha1)) {
                    newValue = 1; 
                }

                if (newValue != -1) {
                    SetRelativeFrame(RelativeFrame.time, newValue);
                    ApplyPosition();
                    OnKeyDrag?.Invoke(null);
                    OnKeyDragDone?.Invoke(null);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            SelectFilter(true);
        }

        public void OnEndDrag(PointerEventData eventData) {
            draggingKey.Value = false;
            RawPlayback.GoToS(previousPlayheadTime);
            if (restartPlaying)
            {
                RawPlayback.PlayS();
            }
            OnKeyDragDone?.Invoke(eventData);
            container.RemoveDuplicates(this);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            hovering = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            hovering = false;
        }
    }
}
