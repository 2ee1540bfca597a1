// Stand-in for Unity's RectTransform: a plain rect model (anchors, pivot, sizeDelta, anchoredPosition) on top of Transform; no layout pass.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), pivotPoint = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f), anchored;
        float z;

        internal override Vector3 LocalPos
        {
            get
            {
                var r = AnchorReference;
                return new Vector3(r.x + anchored.x, r.y + anchored.y, z);
            }
            set
            {
                var r = AnchorReference;
                anchored = new Vector2(value.x - r.x, value.y - r.y);
                z = value.z;
            }
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public delegate void ReapplyDrivenProperties(RectTransform driven);

        public static event ReapplyDrivenProperties reapplyDrivenProperties;

        Rect ParentRect
        {
            get { return parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.xMin + pr.width * Mathf.Lerp(aMin.x, aMax.x, pivotPoint.x), pr.yMin + pr.height * Mathf.Lerp(aMin.y, aMax.y, pivotPoint.y));
            }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (aMax.x - aMin.x) + size.x, h = pr.height * (aMax.y - aMin.y) + size.y;
                return new Rect(-pivotPoint.x * w, -pivotPoint.y * h, w, h);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchored; }
            set
            {
                anchored = value;
                hasChanged = true;
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchored.x, anchored.y, z); }
            set
            {
                anchored = new Vector2(value.x, value.y);
                z = value.z;
            }
        }

        public Vector2 anchorMin
        {
            get { return aMin; }
            set { aMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return aMax; }
            set { aMax = value; }
        }

        public Vector2 pivot
        {
            get { return pivotPoint; }
            set { pivotPoint = value; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(size, pivotPoint); }
            set
            {
                var offset = value - offsetMin;
                size -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivotPoint);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(size, Vector2.one - pivotPoint); }
            set
            {
                var offset = value - offsetMax;
                size += offset;
                anchoredPosition += Vector2.Scale(offset, pivotPoint);
            }
        }

        /// <summary>
        /// An array that is null or shorter than four throws here, whereas Unity logs an error and
        /// returns without filling it.
        /// </summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            var pr = ParentRect;
            int i = (int)axis;
            var s = size;
            s[i] = value - (i == 0 ? pr.width : pr.height) * (aMax[i] - aMin[i]);
            size = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float value)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var mn = aMin;
            var mx = aMax;
            mn[i] = mx[i] = end ? 1f : 0f;
            aMin = mn;
            aMax = mx;
            var s = size;
            s[i] = value;
            size = s;
            var a = anchored;
            a[i] = end ? -inset - value * (1f - pivotPoint[i]) : inset + value * pivotPoint[i];
            anchoredPosition = a;
        }

        public void ForceUpdateRectTransforms()
        {
            reapplyDrivenProperties?.Invoke(this);
        }

        internal override void CopyLayoutFrom(Transform source)
        {
            if (source is RectTransform r)
            {
                aMin = r.aMin;
                aMax = r.aMax;
                pivotPoint = r.pivotPoint;
                size = r.size;
                anchored = r.anchored;
                z = r.z;
            }
        }
    }
}
