// Stand-in for Unity's Canvas, CanvasGroup and RectTransformUtility (namespace UnityEngine) and UnityEngine.UI's CanvasScaler, GraphicRaycaster, Mask, Shadow and Outline: a screen-space root canvas covers the screen at its scale factor, the raycaster hits the raycast-target graphics under the pointer inside their masks; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static readonly List<Canvas> s_Canvases = new List<Canvas>();
        private float m_ScaleFactor = 1;

        static Canvas()
        {
            UnityEngine.StandIn.Player.FrameStarted += DriveRootCanvases;
        }

        public Canvas()
        {
            s_Canvases.Add(this);
        }

        // Each frame, as Unity's canvas update: root overlay canvases follow the screen size, then marked layouts are rebuilt.
        private static void DriveRootCanvases()
        {
            s_Canvases.RemoveAll(c => c == null);
            foreach (var canvas in s_Canvases.ToArray())
            {
                canvas.UpdateScreenRect();
            }
            LayoutRebuilder.RebuildMarked();
        }

        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = Mathf.Max(0.0001f, value);
                UpdateScreenRect();
            }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }

        // As Unity drives it: a root overlay canvas is centred on the screen, sized to the screen divided by its scale.
        internal void UpdateScreenRect()
        {
            var rect = transform as RectTransform;
            if (rect == null || !enabled || !isRootCanvas || renderMode != RenderMode.ScreenSpaceOverlay)
            {
                return;
            }
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rect.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
        }

        public static void ForceUpdateCanvases()
        {
            DriveRootCanvases();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        // With no camera (an overlay canvas) a screen point is a world point on the canvas plane.
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPos);
            }
            Vector3 pos = screenPos;
            pos.z -= 100f;
            return new Ray(pos, Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float dist;
            if (!plane.Raycast(ray, out dist))
            {
                return false;
            }
            worldPoint = ray.GetPoint(dist);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                localPoint = rect.InverseTransformPoint(worldPoint);
                return true;
            }
            return false;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            return rect != null && ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected float m_ScaleFactor = 1;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = Mathf.Max(0.01f, value); }
        }

        // Constant pixel size: the root canvas takes this scale factor every frame.
        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && canvas.isRootCanvas)
            {
                canvas.scaleFactor = m_ScaleFactor;
            }
        }

        /// <summary>
        /// No OnDisable is defined, so disabling the scaler leaves the canvas at its last scale
        /// factor; Unity resets it to 1.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        public override int sortOrderPriority
        {
            get { return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority; }
        }

        /// <summary>
        /// Uses the root canvas's sortingOrder; Unity uses the root canvas's renderOrder, its place
        /// in the canvas rendering order.
        /// </summary>
        public override int renderOrderPriority
        {
            get { return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.sortingOrder : base.renderOrderPriority; }
        }

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                {
                    return null;
                }
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        // The order in which graphics are drawn: parents before children, earlier siblings first.
        internal static int HierarchyDepth(Transform t)
        {
            int depth = 0;
            for (; t != null; t = t.parent)
            {
                depth += CountBefore(t) + 1;
            }
            return depth;
        }

        private static int CountBefore(Transform t)
        {
            if (t.parent == null)
            {
                return 0;
            }
            int count = 0;
            int index = t.GetSiblingIndex();
            for (int i = 0; i < index; i++)
            {
                count += CountDescendants(t.parent.GetChild(i)) + 1;
            }
            return count;
        }

        private static int CountDescendants(Transform t)
        {
            int count = 0;
            for (int i = 0; i < t.childCount; i++)
            {
                count += CountDescendants(t.GetChild(i)) + 1;
            }
            return count;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null)
            {
                return;
            }
            c.rootCanvas.UpdateScreenRect();
            Camera cam = eventCamera;
            var hits = new List<Graphic>();
            foreach (var graphic in Graphic.s_Graphics)
            {
                if (graphic == null || !graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.canvas != c)
                {
                    continue;
                }
                if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam))
                {
                    continue;
                }
                // No facing test is made here, so graphics turned away from the camera or screen
                // still count as hits; Unity's default ignoreReversedGraphics skips them.
                if (graphic.Raycast(eventData.position, cam))
                {
                    hits.Add(graphic);
                }
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var graphic in hits)
            {
                float distance = 0;
                if (cam != null)
                {
                    // Distance is measured along the camera's forward axis to the graphic's
                    // position; Unity measures along the pointer ray to the graphic's plane, so
                    // off-centre hits can get different distances.
                    distance = Vector3.Dot(graphic.transform.position - cam.transform.position, cam.transform.forward);
                    if (distance < 0)
                    {
                        continue;
                    }
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = graphic.depth,
                    sortingOrder = c.sortingOrder,
                    worldPosition = graphic.transform.position
                });
            }
        }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    /// <summary>
    /// Only the effect colour is kept; Unity's Shadow also has effectDistance and useGraphicAlpha
    /// and adds shadow vertices to the graphic's mesh, none of which happens here.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    public class Outline : Shadow
    {
    }
}
