/*
 * Keeps every registered canvas's CanvasScaler at one shared scale factor derived from screen DPI
 * and a user multiplier, and reorders canvases on request. Each StudioCanvasScaler registers with
 * the UIScaler in Start and unregisters on destroy. The UIScaler pushes the scale to all
 * registered canvases whenever the shared scaleFactor variable signals a change, and also once on
 * its first update that has any registered. BringToFront rewrites sortingOrder so fixed-back
 * canvases come first, then sortable ones with the target last among them, then fixed-front ones
 * and finally the top canvas.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI
{
    [RequireComponent(typeof(CanvasScaler))]
    public class StudioCanvasScaler : MonoBehaviour
    {
        private CanvasScaler canvasScaler;
        private UIScaler uIScaler;

        [Tooltip("Defines where in the draw order this canvas is placed. Order from back to front:\n" +
                 "1: FIXED_BACK_OF_STACK\n2: SORTABLE\n3: FIXED_FRONT_OF_STACK\n4: FIXED_TOP_OF_STACK.\n" +
                 "FIXED_TOP_OF_STACK is used only for the tooltip canvas")]
        public CanvasPlacement thisCanvasPlacement = CanvasPlacement.SORTABLE;

        public enum CanvasPlacement
        {
            FIXED_BACK_OF_STACK,
            FIXED_FRONT_OF_STACK,
            SORTABLE,
            FIXED_TOP_OF_STACK,
        }

        private void Start()
        {
            canvasScaler = GetComponent<CanvasScaler>();
            // With no UIScaler in the scene, the canvas keeps its own scale factor and is never
            // registered.
            uIScaler = FindObjectOfType<UIScaler>();
            if (uIScaler == null)
            {
                return;
            }

            uIScaler.AddCanvasScaler(this);
            // Applies the current value at once rather than waiting for a change event.
            ApplyScale(uIScaler.scaleFactor.Value);
        }

        public void ApplyScale(float scaleFactor)
        {
            canvasScaler.scaleFactor = scaleFactor;
        }

        private void OnDestroy()
        {
            // Unregisters only when Start found a scaler to register with.
            if (uIScaler == null)
            {
                return;
            }


            uIScaler.RemoveCanvasScaler(this);
        }
    }

    public class UIScaler : SerializedMonoBehaviour
    {
        [SerializeField] private List<StudioCanvasScaler> canvasScalers;
        public FloatVariable scaleFactor;
        public FloatVariable scaleFactor_user;
        private float newScreenDpi = -1.0f;
        private float screenDpi;
        public float referenceDpi = 96f;
        public float fallbackDpi = 96f;

        private bool hasInitialized;

        /// <summary>
        /// Set to the instance that passed Awake's duplicate check.
        /// </summary>
        public static UIScaler I;
        public UnityEvent canvasesSortedEvent;


        private void Awake()
        {
            // If any other UIScaler is found, this object is destroyed and skips all setup.
            if (FindObjectsOfType<UIScaler>().Length > 1)
            {
                Destroy(gameObject);
                return;
            }

            if (canvasesSortedEvent == null)
                canvasesSortedEvent = new UnityEvent();
            I = this;
            DontDestroyOnLoad(this);
            // Replaces any serialized list with an empty one, so only canvases that register at
            // runtime get scaled.
            canvasScalers = new List<StudioCanvasScaler>();
            // Screen.dpi reports 0 when unknown, so values below 1 fall back to fallbackDpi.
            screenDpi = Screen.dpi;
            if (screenDpi < 1.0f)
            {
                screenDpi = fallbackDpi;
            }

            // Example: user factor 1 at 144 dpi with reference 96 gives 1.5.
            scaleFactor.Value = scaleFactor_user.Value * screenDpi / referenceDpi;
        }

        private void OnEnable()
        {
            scaleFactor.OnChange.AddListener(ApplyScaleToAll);
        }

        private void OnDisable()
        {
            scaleFactor.OnChange.RemoveListener(ApplyScaleToAll);
        }

        void Update()
        {
            newScreenDpi = Screen.dpi;
            if (screenDpi != newScreenDpi)
            {
                screenDpi = newScreenDpi;
                if (screenDpi < 1.0f)
                {
                    screenDpi = fallbackDpi;
                }
            }

            //Steps of 96, Desired scale_of_96 = (newScreenDpi / 96) -> to integer, rounded down
            int newScaleFactor = (int)(screenDpi / referenceDpi);

            newScaleFactor = Mathf.Max(1, newScaleFactor); //cannot be zero

            scaleFactor.Value = scaleFactor_user.Value * newScaleFactor;

            // Pushes the value once, for canvases that registered before any change event fired.
            if (!hasInitialized && canvasScalers.Count > 0)
            {
                ApplyScaleToAll(scaleFactor.Value);
                hasInitialized = true;
            }
        }

        /// <summary>
        /// Collects each registered scaler's Canvas and orders them by their current sortingOrder,
        /// ascending.
        /// </summary>
        public List<Canvas> GetCanvases()
        {
            var canvases = new List<Canvas>();
            foreach (var scaler in canvasScalers)
            {
                canvases.Add(scaler.GetComponent<Canvas>());
            }

            canvases = QuickSortCanvasesBySortOrder(canvases);
            return canvases;
        }

        private List<Canvas> QuickSortCanvasesBySortOrder(List<Canvas> canvases)
        {
            // List.Sort is not stable, so canvases with equal orders may end up in either relative
            // order.
            canvases.Sort((a, b) => a.sortingOrder.CompareTo(b.sortingOrder));
            return canvases;
        }

        private List<Canvas> SortCanvases(List<Canvas> canvases, Canvas activeCanvas)
        {
            // Uses the canvas on the nearest StudioCanvasScaler ancestor, not the possibly nested
            // canvas the caller found.
            activeCanvas = activeCanvas.GetComponentInParent<StudioCanvasScaler>().GetComponent<Canvas>();
            var activeCanvasPlacement = activeCanvas.GetComponentInParent<StudioCanvasScaler>().thisCanvasPlacement;

            List<Canvas> fixedBackStackCanvases = canvases.FindAll((a) =>
                a.GetComponent<StudioCanvasScaler>().thisCanvasPlacement ==
                StudioCanvasScaler.CanvasPlacement.FIXED_BACK_OF_STACK);
            List<Canvas> fixedFrontStackCanvases = canvases.FindAll((a) =>
                a.GetComponent<StudioCanvasScaler>().thisCanvasPlacement ==
                StudioCanvasScaler.CanvasPlacement.FIXED_FRONT_OF_STACK);
            Canvas topMostCanvas = canvases.Find((a) =>
                a.GetComponent<StudioCanvasScaler>().thisCanvasPlacement ==
                StudioCanvasScaler.CanvasPlacement.FIXED_TOP_OF_STACK);
            // Only sortable canvases remain here; the other groups are put back around them below.
            canvases = canvases.FindAll((a) =>
                a.GetComponent<StudioCanvasScaler>().thisCanvasPlacement ==
                StudioCanvasScaler.CanvasPlacement.SORTABLE);

            canvases.Remove(activeCanvas);

            // The active canvas goes last within its own group, which brings it to the front of
            // that group.
            if (activeCanvasPlacement == StudioCanvasScaler.CanvasPlacement.SORTABLE)
            {
                canvases.Add(activeCanvas);
            }

            canvases.InsertRange(0, fixedBackStackCanvases);
            canvases.AddRange(fixedFrontStackCanvases);

            if (activeCanvasPlacement == StudioCanvasScaler.CanvasPlacement.FIXED_FRONT_OF_STACK)
            {
                canvases.Add(activeCanvas);
            }

            // The top canvas is null when none is marked for the top; null entries keep a slot but
            // get no order.
            canvases.Add(topMostCanvas);

            for (int i = 0; i < canvases.Count; i++)
            {
                var c = canvases[i];
                if (c != null)
                {
                    // Orders are spaced by 10, so five canvases get 0, 10, 20, 30 and 40.
                    c.sortingOrder = i * 10;
                }
            }

            canvasesSortedEvent.Invoke();
            return canvases;
        }

        public void BringToFront(Transform obj)
        {
            // Objects that are not under any canvas are ignored.
            var canvas = obj.GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                return;
            }

            var canvases = GetCanvases();
            SortCanvases(canvases, canvas);
        }

        public void ApplyScaleToAll(float newValue)
        {
            foreach (var canvas in canvasScalers)
            {
                canvas.ApplyScale(newValue);
            }
        }

        [Button]
        public void ApplyScaleWrapper()
        {
            ApplyScaleToAll(scaleFactor.Value);
        }

        public void AddCanvasScaler(StudioCanvasScaler cs)
        {
            canvasScalers.Add(cs);
        }

        public void RemoveCanvasScaler(StudioCanvasScaler cs)
        {
            canvasScalers.Remove(cs);
        }
    }
}
