/*
 * Timeline slider for the loaded recording, viewed through the zoom window ZOOM_START to ZOOM_END,
 * which memory settings hold as fractions of the recording. Each frame it maps playhead time into
 * that window and refreshes the hover tooltip and elapsed time. Pressing or dragging maps the
 * slider value back through the same window to a time and seeks there, kept inside
 * RawPlayback.region when one is set. Down sets IsDown, which stops Update from overwriting the
 * slider during a drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecordingSlider : StudioBehavior
    {
        public BoolReference draggingKey;
        public Slider slider;
        public bool IsDown { get; private set; } = false;
        private bool upContinue;

        public float LimitBuffer { get { return 0; } }
        public RectTransform tipTarget;
        public Tooltip tooltip;
        public TextMeshProUGUI elapsedTime;

        public static RecordingSlider I { get; private set; }

        private void Awake()
        {
            I = this;
        }
        void Start()
        {
            base.Start();
            IsDown = false;
            myTrans = this.GetComponentPerformance<RectTransform>();

            RawPlayback.OnFileUnload += RawPlayback_OnFileUnload;
        }

        private void RawPlayback_OnFileUnload()
        {
            elapsedTime.text = "";
        }

        public GameObject filler;
        /// <summary>
        /// Seconds of recording covered by 10 pixels of slider width: 20 s over 400 px gives 0.5 s.
        /// It needs a loaded recording and myTrans, which Start sets.
        /// </summary>
        public float RegionLengthLimit => RawPlayback.currentRecording.Duration / myTrans.rect.width * 10;
        private RectTransform myTrans;
        void Update()
        {
            // Move runs every frame as well as on pointer events, so the tooltip and elapsed time
            // stay current.
            Move(null);
            // The filler is shown only when there is no meta file or it has no regions.
            filler.SetActive(RawPlayback.currentMetaFile == null || RawPlayback.currentMetaFile.regions == null || RawPlayback.currentMetaFile.regions.Count == 0);


            // While the slider or a key is being dragged, the user's position wins and is not
            // overwritten from playback.
            if (IsDown || draggingKey.Value) return;

            if (RawPlayback.currentRecording == null)
            {
                slider.interactable = false;
                slider.value = 0;
                return;
            }

            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            slider.interactable = true;
            float percent = RawPlayback.S_CurrentTime * 1f / RawPlayback.currentRecording.Duration;
            // Playhead as a fraction of the zoom window: 3 s of 10 s is 0.3, and a window of 0.2
            // to 0.6 gives (0.3 - 0.2) / 0.4 = 0.25.
            slider.value = (percent - zoomStart) / (zoomEnd - zoomStart);
        }

        public void Move(BaseEventData data)
        {
            if (!RawPlayback.HasRecording)
            {
                tooltip.tip = "no recording loaded";
                return;
            }

            Vector2 localPos;
            var rt = this.GetComponentPerformance<RectTransform>();

            Vector2 point = Vector2.zero;
            point = Input.mousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, point, null, out localPos);

            int x = (int)localPos.x;
            int y = (int)localPos.y;

            // Local coordinates are centred on the rect; adding half the width or height moves the
            // origin to the bottom-left corner, and both branches do the same.
            if (x < 0)
                x = x + (int)rt.rect.width / 2;
            else
                x = x + (int)rt.rect.width / 2;

            if (y > 0)
                y = y + (int)rt.rect.height / 2;
            else
                y = y + (int)rt.rect.height / 2;

            float current = x / rt.rect.width;

            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            // Maps the pointer fraction into the zoom window and clamps it there: width 200 and
            // local x -50 give x 50 and a fraction of 0.25, which becomes 0.3 of the duration in a
            // window of 0.2 to 0.6.
            float currentPrecise = zoomStart + current * (zoomEnd - zoomStart);
            current = Mathf.Min(zoomEnd, currentPrecise);
            current = Mathf.Max(zoomStart, current);
            if (IsDown)
            {
                tooltip.tip = RawPlayback.S_CurrentTime.ToString("0.00") + " s";
            }
            else
            {
                tooltip.tip = (current * RawPlayback.currentRecording.Duration).ToString("0.00") + " s";
            }

            elapsedTime.text = RawPlayback.S_CurrentTime.ToString("0.00");
        }

        public void Down()
        {
            if (!RawPlayback.HasRecording) return;
            IsDown = true;

            upContinue = false;
            RawPlayback.PauseS();
            // The press itself seeks with isDown true, so a click outside the current region
            // clears that region instead of being clamped to it.
            DoGoToFrame(slider.value, true);

            tooltip.lockOn = true;
            tooltip.followTarget = tipTarget;
        }

        public void Up()
        {
            if (!RawPlayback.HasRecording) return;
            IsDown = false;

            if (upContinue)
            {
                foreach (var a in RawPlayback.playbacks)
                {
                    a.Play();
                }
            }

            tooltip.lockOn = false;
            tooltip.followTarget = null;
        }

        /// <summary>
        /// Acts only while pressed. When the target was clamped to a region edge, the slider is
        /// pulled back to the playhead's progress in zoom coordinates, so the handle stays inside
        /// the region.
        /// </summary>
        public void GoToFrame(float percent)
        {
            if (IsDown)
            {
                if (!DoGoToFrame(percent, false))
                {
                    float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
                    float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                    slider.value = (RawPlayback.S_CurrentTimeProgress - zoomStart) / (zoomEnd - zoomStart);
                }
            }
        }

        /// <summary>
        /// Converts a slider value to seconds through the zoom window: 0.5 in a window of 0.2 to
        /// 0.6 of a 10 s recording is 4 s. Returns false when the time was clamped to a region
        /// edge, and caps the time at the duration before seeking.
        /// </summary>
        bool DoGoToFrame(float percent, bool isDown)
        {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            float currentTime = (zoomStart + percent * (zoomEnd - zoomStart)) * RawPlayback.currentRecording.Duration;
            bool success = true;
            if (isDown && RawPlayback.region != null)
            {
                if (RawPlayback.region.StartTime > currentTime || RawPlayback.region.EndTime < currentTime)
                {
                    RawPlayback.region = null;
                }
            }

            if (RawPlayback.region != null)
            {
                if (RawPlayback.region.StartTime > currentTime)
                {
                    currentTime = RawPlayback.region.StartTime;
                    success = false;
                }
                else if (RawPlayback.region.EndTime < currentTime)
                {
                    currentTime = RawPlayback.region.EndTime;
                    success = false;
                }
            }

            if (currentTime >= RawPlayback.currentRecording.Duration)
            {
                currentTime = RawPlayback.currentRecording.Duration ;
            }
            RawPlayback.GoToS(currentTime);
            return success;
        }
    }
}
