/*
 * Drives the timeline zoom window. The ZOOM_START and ZOOM_END memory settings are fractions from
 * 0 to 1 of the recording, and the region rect is drawn over regionContainer across that span. The
 * mouse wheel zooms around the pointer, or pans while the special key is held, and drag handlers
 * move the region or either edge. Every input writes the settings, and OnMemorySettingChange
 * copies them into the local fields that LateUpdate and the edge handlers read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mathf = UnityEngine.Mathf;
using NorreNix;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class ZoomRegion : StudioBehavior
    {
        public Slider slider;
        public float scrollZoomStep = 0.1f, scrollOffset = 0.05f;

        private float zoomStart, zoomEnd;
        public RectTransform region, regionContainer;
        private float parentWidth;

        void Start()
        {
            base.Start();
            zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            // The region starts drawn across the full container regardless of the stored window;
            // LateUpdate redraws it from zoomStart and zoomEnd.
            region.localPosition = new Vector2(0 * regionContainer.rect.width, region.localPosition.y);
            region.sizeDelta = new Vector2((1 * regionContainer.rect.width), region.sizeDelta.y);
            parentWidth = regionContainer.rect.width;
        }

        /// <summary>
        /// Left edge of the parent rect, read on the first zoom scroll; float.MinValue marks it as
        /// not yet read.
        /// </summary>
        private float parentX = float.MinValue;
        public void Scroll(BaseEventData data)
        {
            if (StudioInput.GetKey(StudioKey.SPECIAL_KEY))
            {
                ScrollOffset((data as PointerEventData).scrollDelta.y);
                return;
            }

            if (parentX == float.MinValue)
            {
                parentX = transform.parent.GetComponentPerformance<RectTransform>().offsetMin.x;
            }

            // Pointer position as a fraction of the container width, used as the zoom anchor.
            float pointerXPercent = ((data as PointerEventData).position.x - parentX) / parentWidth;
            ScrollZoom((data as PointerEventData).scrollDelta.y, pointerXPercent);
        }

        /// <summary>
        /// Pans the window by scrollOffset in the wheel's direction without changing its width, and
        /// shortens the step at the edges: a window of 0.7 to 0.98 scrolled forward with an offset
        /// of 0.05 moves by 0.02, to 0.72 to 1.
        /// </summary>
        public void ScrollOffset(float delta)
        {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            float sign = Mathf.Sign(delta) * scrollOffset;
            if (delta > 0)
            {
                if (zoomEnd + scrollOffset > 1)
                {
                    sign = 1 - zoomEnd;
                }
            }
            else
            {
                if (zoomStart - scrollOffset < 0)
                {
                    sign = -zoomStart;
                }
            }

            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, zoomStart + sign);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, zoomEnd + sign);
        }

        /// <summary>
        /// Wheel forward widens the window by scrollZoomStep and backward narrows it, split by the
        /// pointer fraction so the point under the pointer stays put. A window of 0.4 to 0.6 with
        /// step 0.1 and pointer 0.25 widens to 0.375 to 0.675, and 0.45 is still under the pointer.
        /// </summary>
        public void ScrollZoom(float delta, float pointerX)
        {
            float zoomStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0.0f);
            float zoomEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);

            if (delta > 0)
            {
                zoomStart -= scrollZoomStep * pointerX;
                zoomEnd += scrollZoomStep * (1 - pointerX);
                // Overflow below 0 moves onto the end and overflow above 1 onto the start, so the
                // width is kept as far as the 0 to 1 range allows.
                if (zoomStart < 0)
                {
                    zoomEnd -= zoomStart;
                    if (zoomEnd > 1)
                    {
                        zoomEnd = 1;
                    }
                    zoomStart = 0;
                }
                else if (zoomEnd > 1)
                {
                    zoomStart -= zoomEnd - 1;
                    if (zoomStart < 0)
                    {
                        zoomStart = 0;
                    }
                    zoomEnd = 1;
                }
            }
            else
            {
                // Narrowing stops once the width is 2 * scrollZoomStep or less, which is 0.2 with
                // the default step.
                if (zoomEnd - zoomStart > 2 * scrollZoomStep)
                {
                    zoomStart += scrollZoomStep * pointerX;
                    zoomEnd -= scrollZoomStep * (1 - pointerX);
                }
            }

            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, zoomStart);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, zoomEnd);
        }

        private void LateUpdate()
        {
            if (RawPlayback.currentRecording != null)
            {
                // This slider shows progress over the whole recording, not the zoom window.
                slider.value = RawPlayback.S_CurrentTime / RawPlayback.currentRecording.Duration;
            }

            // parentWidth follows container resizes, so Scroll's pointer fraction stays correct.
            if (parentWidth != regionContainer.rect.width)
            {
                parentWidth = regionContainer.rect.width;
            }

            region.localPosition = new Vector2(zoomStart * regionContainer.rect.width, region.localPosition.y);
            region.sizeDelta = new Vector2((zoomEnd - zoomStart) * regionContainer.rect.width, region.sizeDelta.y);
        }

        /// <summary>
        /// Pans the whole region by the drag's pixel delta, clipped at the right edge first and
        /// then the left. With a container of 500, a region at 400 with width 80 and a delta of 50,
        /// the delta is clipped to 20, giving 0.84 to 1.
        /// </summary>
        public void RegionHandler_OnDragHandler(PointerEventData eventData)
        {
            float diff = eventData.delta.x;
            if ((region.localPosition.x + region.rect.width + diff) / regionContainer.rect.width > 1)
            {
                diff = regionContainer.rect.width - region.localPosition.x - region.rect.width;
            }

            float start = (region.localPosition.x + diff) / regionContainer.rect.width;
            if (start < 0)
            {
                diff = -region.localPosition.x;
            }

            float zoomEnd = (region.localPosition.x + region.rect.width + diff) / regionContainer.rect.width;
            float zoomStart = (region.localPosition.x + diff) / regionContainer.rect.width;
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, zoomEnd);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, zoomStart);
        }

        /// <summary>
        /// Moves only the end edge, keeping it at most 1 and at least 0.01 past zoomStart; if the
        /// two bounds conflict, the lower bound wins.
        /// </summary>
        public void RightHandler_OnDragHandler(PointerEventData eventData)
        {
            float diff = eventData.delta.x;
            float end = (region.localPosition.x + region.rect.width + diff) / regionContainer.rect.width;
            end = Mathf.Min(1, end);
            end = Mathf.Max(zoomStart + 0.01f, end);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, end);
        }

        /// <summary>
        /// Moves only the start edge, keeping it at least 0 and at most zoomEnd - 0.01.
        /// </summary>
        public void LeftHandler_OnDragHandler(PointerEventData eventData)
        {
            float diff = eventData.delta.x;
            float start = (region.localPosition.x + diff) / regionContainer.rect.width;
            start = Mathf.Max(0, start);
            start = Mathf.Min(zoomEnd - 0.01f, start);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, start);
        }

        /// <summary>
        /// Turning advanced playback off (value 0) resets the zoom to the full recording.
        /// </summary>
        protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == SolutionSettingsManager.Setting.studio_advanced_playback)
            {
                if ((int)value == 0)
                {
                    MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
                    MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
                }
            }
        }

        /// <summary>
        /// Copies the two zoom settings into the fields and redraws at once; value must be a boxed
        /// float for these settings.
        /// </summary>
        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            bool change = false;
            switch (setting)
            {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                    zoomStart = (float)value;
                    change = true;
                    break;
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    zoomEnd = (float)value;
                    change = true;
                    break;
            }

            if (change)
            {
                region.localPosition = new Vector2(zoomStart * regionContainer.rect.width, region.localPosition.y);
                region.sizeDelta = new Vector2((zoomEnd - zoomStart) * regionContainer.rect.width, region.sizeDelta.y);
            }
        }
    }
}
