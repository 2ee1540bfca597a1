/*
 * Draws a key-framed curve into a texture and lets the user add, drag and remove keys on it. Each
 * change rebuilds a StudioCurve from the key objects and samples it on a worker thread, once per
 * texture column, across the stored zoom window. A compute helper then paints the columns in the
 * task callback. Pointer events either create and drag a key or are forwarded as panel events.
 * OnChange fires during edits, and OnChangeDone fires once when an edit finishes. The texture is
 * recreated whenever the rect size changes.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Threads;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterRegion : StudioBehavior, IPointerClickHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IThreadOwner
    {
        public DrawingColumnsCompute computePaint;
        public StudioKeyFrame keyFramePrefab;
        public RawImage img;
        private RenderTexture texture;
        public Rect currentSize;
        private RectTransform myTrans;
        public Color backgroundColor;
        public Color lineColor;
        private bool started;
        /// <summary>
        /// Start of the visible part of the curve's 0..1 time range; it is loaded from memory
        /// settings and kept in sync with them, together with zoomedEnd.
        /// </summary>
        private float zoomedStart = 0f;
        
        //Set keys event
        public delegate void OnFilterRegionEvent(Rect prevSize, Rect currSize);

        public delegate void OnFilterRegionPointerEvent(PointerEventData eventData);

        public delegate void OnFilterRegionSimpleEvent();

        public FloatReference keysMinDistance;
        public List<StudioKeyFrame> points { get; private set; }
        /// <summary>
        /// True when no edit is pending. Edits clear it so that OnChangeDone fires only once when
        /// the edit ends.
        /// </summary>
        private bool changeDone = true;
        Vector2 textureResolution = Vector2.one;
        float totalTime = 1f;
        private Color32[] backgroundColors;
        private float zoomedEnd = 1f;
        public StudioCurve Curve { get; private set; }
        public StudioKeyFrame draggedFrame { get; private set; }
        private ThreadQueue pool;

        public bool useWholeKeys { get; private set; }

        private ISearchable<float> searchable;
        public bool DraggingAKey { get; private set; }

        public event OnFilterRegionPointerEvent OnClick;
        public event OnFilterRegionPointerEvent OnPanelDragBegin;
        public event OnFilterRegionPointerEvent OnPanelDrag;
        public event OnFilterRegionPointerEvent OnPanelDragEnd;
        public event OnFilterRegionEvent OnResize;
        public event OnFilterRegionSimpleEvent OnChange;
        public event OnFilterRegionSimpleEvent OnChangeDone;

        bool isAlive = true;

        /// <summary>
        /// When false, RefreshBezier still rebuilds the curve but skips painting.
        /// </summary>
        bool refreshKeys = true;

        /// <summary>
        /// Pauses repainting, for example while the zoom is changing.
        /// </summary>
        public void DontRefreshKeys()
        {
            refreshKeys = false;
        }

        public void ReRefreshKeys()
        {
            // Re-enables painting and repaints immediately.
            refreshKeys = true;
            RefreshBezier();
        }

        private new void Start()
        {
            base.Start();
            // The queue is created with this object as its owner and is disposed in OnDestroy.
            pool = ThreadQueue.Create(this);
            zoomedStart = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_START, 0f);
            zoomedEnd = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.ZOOM_END, 1f);
            if (points == null)
            {
                points = new List<StudioKeyFrame>();
            }

            // A 10x10 placeholder texture exists until the first resize builds one at the real
            // size.
            texture = new RenderTexture(10, 10, 1);
            texture.filterMode = FilterMode.Point;
            texture.enableRandomWrite = true;
            texture.Create();
            myTrans = (RectTransform) transform;
            currentSize = myTrans.rect;
            // With no keys yet, the curve starts as a flat line at value 1 from time 0 to time 1.
            if (points.Count == 0)
            {
                CreateKeyFrame(0, 1f);
                CreateKeyFrame(1f, 1f);
            }

            Curve = new StudioCurve(useWholeKeys, lineColor);


            // An empty previous rect makes the texture get built at the current size.
            FilterRegion_OnResize(new Rect(), currentSize);
            RefreshBezier();


            started = true;
        }

        void OnZoomChangeState(bool changing)
        {
            // Painting is suppressed while the zoom changes and resumes with one repaint at the
            // end.
            if (changing)
                DontRefreshKeys();
            else
                ReRefreshKeys();
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            bool refreshBezier = false;
            switch (setting)
            {
                case MemoryBehavior.StudioMemorySetting.ZOOM_START:
                    // Memory setting values arrive as objects and must be boxed floats for these
                    // casts to succeed.
                    zoomedStart = (float) value;
                    refreshBezier = true;
                    break;
                case MemoryBehavior.StudioMemorySetting.ZOOM_END:
                    zoomedEnd = (float) value;
                    refreshBezier = true;
                    break;
            }

            if (refreshBezier) RefreshBezier();
        }

        public void SetKeys(StudioCurve curve, Color color, ISearchable<float> searchable, bool forceRefresh = false, float minDistance = 0.01f)
        {
            // The searchable is stored before keys are created, so each new key is initialized
            // with it.
            this.searchable = searchable;
            this.Curve = new StudioCurve(curve.wholeKeys, color);
            if (points == null)
            {
                points = new List<StudioKeyFrame>();
            }

            // The existing key objects are destroyed and replaced with one key per key of the
            // given curve.
            foreach (StudioKeyFrame frame in points)
            {
                Destroy(frame.gameObject);
            }

            points.Clear();
            foreach (BezierFrame frame in curve.keys)
            {
                CreateKeyFrame(frame.time, frame.value);
            }

            this.useWholeKeys = curve.wholeKeys;
            this.lineColor = color;
            // Repaints once Start has run, or earlier when forced and a texture already exists.
            if (started | (forceRefresh && texture != null))
                RefreshBezier();
        }

        private void FilterRegion_OnResize(Rect prevSize, Rect currSize)
        {
            this.currentSize = currSize;
            if (texture != null) Destroy(texture);
            // The texture size follows the rect's absolute size in whole pixels; a 200.7 by 50
            // rect gives 200 by 50.
            texture = new RenderTexture((int) Mathf.Abs(currentSize.width), (int) Mathf.Abs(currentSize.height), 1);
            texture.format = RenderTextureFormat.ARGB32;
            texture.filterMode = FilterMode.Point;
            texture.enableRandomWrite = true;
            texture.Create();

            // One background color per pixel, for example 10,000 entries for a 200 by 50 texture.
            backgroundColors = new Color32[texture.width * texture.height];
            for (int i = 0; i < backgroundColors.Length; i++)
            {
                backgroundColors[i] = backgroundColor;
            }

            img.texture = texture;
        }

        public StudioKeyFrame CreateKeyFrame(float time, float value, bool snap = false)
        {
            // Keys are parented to this region, and their drag events feed the change
            // notifications; every created key is tracked in points.
            StudioKeyFrame frame = Instantiate(keyFramePrefab);
            frame.Init(this, time, value, searchable);
            frame.gameObject.SetActive(true);
            frame.transform.SetParent(transform);
            frame.OnKeyDrag += NewFrame_OnKeyDrag;
            frame.OnKeyDragDone += NewFrame_OnKeyDragDone;

            points.Add(frame);
            return frame;
        }

        private void NewFrame_OnKeyDragDone(PointerEventData eventData)
        {
            // Ending a key drag repaints, and fires OnChangeDone only if a change is still
            // pending.
            DraggingAKey = false;
            RefreshBezier();
            if (!changeDone)
            {
                changeDone = true;
                if (OnChangeDone != null) OnChangeDone();
            }
        }

        private void NewFrame_OnKeyDrag(PointerEventData eventData)
        {
            DraggingAKey = true;
            RefreshBezier();
            // Each drag step repaints and raises OnChange; changeDone stays false until the drag
            // ends.
            changeDone = false;
            if (OnChange != null) OnChange();
        }

        public StudioKeyFrame FindDuplicate(StudioKeyFrame frame)
        {
            // Finds the other key nearest in world x and returns it only if it is closer than
            // keysMinDistance. For example, keys 0.4 apart with a minimum of 1 count as
            // duplicates; otherwise the result is null.
            if (!frame) return null;
            StudioKeyFrame above = null;
            float minDist = 10000;
            foreach (StudioKeyFrame o in points)
            {
                if (o != frame && Mathf.Abs(frame.transform.position.x - o.transform.position.x) < minDist)
                {
                    above = o;
                    minDist = Mathf.Abs(frame.transform.position.x - o.transform.position.x);
                }
            }

            if (minDist < keysMinDistance.Value) return above;
            return null;
        }

        public void RemoveDuplicates(StudioKeyFrame notToDelete)
        {
            StudioKeyFrame above = FindDuplicate(notToDelete);
            if (above)
            {
                // The kept key takes the duplicate's time, then the duplicate is removed.
                // DeleteFrame refuses when only one key is left, and in that case nothing is
                // destroyed.
                notToDelete.SetTime(above.RelativeFrame.time);
                if (DeleteFrame(above))
                {
                    Destroy(above.gameObject);
                    if (OnChange != null) OnChange();
                    if (OnChangeDone != null) OnChangeDone();
                }
            }
        }

        public void RefreshBezier()
        {
            // The curve is rebuilt from scratch on each refresh, keeping its key mode and color.
            Curve = new StudioCurve(Curve.wholeKeys, Curve.color);
            var sampledCurve = Curve;

            int texWidth = texture.width;
            StudioKeyFrame dragDuplicate = null;
            // While this region's selected key is being dragged, its nearest overlapping neighbour
            // is found and then left out of the curve.
            if (DraggingAKey && StudioKeyFrame.selected &&
                StudioKeyFrame.selected.container == this)
            {
                dragDuplicate = FindDuplicate(StudioKeyFrame.selected);
            }


            foreach (StudioKeyFrame point in points)
            {
                //dont include the one we're dragging if we have above frames
                if (point != dragDuplicate)
                    Curve.Add(point.RelativeFrame);
            }

            // Pads the curve to span 0..1: if keys[0] starts after 0, a key at 0 copies its value,
            // and the same happens at 1 for the last key. A single key at 0.5 with value 0.3 gets
            // keys at 0 and 1, both at 0.3. At least one key must be present, and DeleteFrame
            // never removes the last one.
            if (Curve.keys[0].time > 0)
            {
                Curve.Add(new Keyframe(0, Curve.keys[0].value));
            }

            if (Curve.keys[Curve.length - 1].time < 1)
            {
                Curve.Add(new Keyframe(1, Curve.keys[Curve.length - 1].value));
            }


            // The curve stays current even while painting is paused.
            if (!refreshKeys) return;

            if (computePaint)
            {
                // The buffers are sized to the texture width and filled off the main thread.
                var colors = new Color[texture.width];
                var heights = new float[texture.width];

                var task = new ThreadedTask();
                task.action = () =>
                {
                    // texWidth and sampledCurve were captured before the task was built, so the
                    // worker never reads the texture, and later rebuilds of Curve do not affect
                    // it.
                    int totalPixels = texWidth;
                    for (int x = 0; x < totalPixels; x++)
                    {
                        //Sample time from bezier curve
                        float pixelPercent = x * 1f / totalPixels;
                        // Column x maps into the zoom window; with 200 columns and a zoom of
                        // 0.25..0.75, column 100 samples time 0.5.
                        float timeBezier = zoomedStart + (pixelPercent * (zoomedEnd - zoomedStart));
                        colors[x] = sampledCurve.color;
                        heights[x] = sampledCurve.Evaluate(timeBezier);
                    }
                };
                task.callback = () =>
                {
                    // Painting happens in the callback, using the sampled heights and one color
                    // per column.
                    computePaint.PaintColumnTexture(texture, colors, heights, backgroundColor, useWholeKeys,
                        useWholeKeys ? 4 : 0, 0);
                };
                // Clears the tasks the queue has not yet served before queuing this one.
                pool.ClearUnserved();
                pool.AssignTask(task);
            }
        }


        void LateUpdate()
        {
            // Resizes only when the rect is non-zero and its size differs from the stored one.
            if (myTrans.rect.width != 0 &&
                (myTrans.rect.height != 0 && (currentSize.width != myTrans.rect.width ||
                                              currentSize.height != myTrans.rect.height)))
            {
                // The texture is rebuilt only when something is subscribed to OnResize.
                if (OnResize != null)
                {
                    Rect prevRect = currentSize;
                    FilterRegion_OnResize(prevRect, myTrans.rect);

                    OnResize(prevRect, myTrans.rect);
                    RefreshBezier();
                }
            }
        }


        IEnumerator NextFrame(System.Action act)
        {
            yield return new WaitForEndOfFrame();
            act();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null) OnClick(eventData);
        }

        public Vector2 GetMousePixel()
        {
            // Maps the mouse to a texture pixel: the local position minus the rect origin, scaled
            // by texture size over rect size. For example, with a 200-wide rect and texture, an
            // offset of 50 gives x 50. Min then keeps the result at most on the last column or
            // row.
            Rect rect = ((RectTransform) transform).rect;
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform) transform, Input.mousePosition,
                null,
                out var localPosition);
            int x = Mathf.Clamp(0,
                (int) ((localPosition.x - rect.x) * texture.width / rect.width),
                texture.width);
            int y = Mathf.Clamp(0,
                (int) ((localPosition.y - rect.y) * texture.height / rect.height),
                texture.height);
            x = Mathf.Min(x, texture.width - 1);
            y = Mathf.Min(y, texture.height - 1);

            return new Vector2(x, y);
        }

        public bool DeleteFrame(StudioKeyFrame f)
        {
            // Refuses to remove the last key. On success it repaints and fires OnChangeDone, but
            // callers destroy the key's GameObject themselves.
            if (points.Count > 1)
            {
                points.Remove(f);
                RefreshBezier();
                if (OnChangeDone != null) OnChangeDone();
                return true;
            }

            return false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // A drag moves the key created in OnPointerDown; without one, the drag belongs to the
            // panel.
            if (draggedFrame)
            {
                draggedFrame.OnDrag(eventData);
                changeDone = false;
                if (OnChange != null) OnChange();
            }
            else if (OnPanelDrag != null)
                OnPanelDrag(eventData);
        }

        private void OnDestroy()
        {
            base.OnDestroy();
            // Marks the owner dead for Alive() and disposes the queue. The cast to Object makes
            // the null test use Unity's object comparison.
            isAlive = false;
            if ((Object) pool != null)
                pool.Dispose();
        }

        public bool Alive()
        {
            return isAlive;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 pixel = GetMousePixel();
            // Pixel x over width gives the fraction of the visible window, which is mapped into
            // the zoom range. For example, pixel 50 of 200 is 0.25, and a zoom of 0.2..0.6 gives
            // time 0.3. The value comes from pixel y over height.
            float closestTime = pixel.x / currentSize.width;
            float timeBezier = zoomedStart + (closestTime*(zoomedEnd-zoomedStart));
            float closestValue = Curve.Evaluate(timeBezier);

            closestValue = pixel.y / currentSize.height;
            // Whole-key curves snap a new key to 0 below half height and to 1 otherwise.
            if (useWholeKeys)
            {
                if (closestValue < 0.5f) closestValue = 0;
                else closestValue = 1;
            }

            // Every press creates a key at the press point and makes it both the dragged key and
            // the selected key.
            draggedFrame = CreateKeyFrame(timeBezier, closestValue);
            RefreshBezier();
            //bind to drag immediately from here
            StudioKeyFrame.selected = draggedFrame;
            changeDone = false;
            if (OnChange != null) OnChange();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (draggedFrame)
            {
                draggedFrame.OnBeginDrag(eventData);
            }
            else if (OnPanelDragBegin != null)
                OnPanelDragBegin(eventData);
        }


        public void OnEndDrag(PointerEventData eventData)
        {
            // Ending a drag releases the dragged key, so later drags go to the panel again.
            if (draggedFrame)
            {
                draggedFrame.OnEndDrag(eventData);
                draggedFrame = null;
            }
            else if (OnPanelDragEnd != null)
                OnPanelDragEnd(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Fires OnChangeDone once if an edit from this press is still pending.
            if (!changeDone)
            {
                changeDone = true;
                if (OnChangeDone != null) OnChangeDone();
            }
        }

        /// <summary>
        /// The explicit implementation satisfies IThreadOwner with this component's GameObject.
        /// </summary>
        GameObject IThreadOwner.gameObject => gameObject;
    }
}
