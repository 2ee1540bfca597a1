/*
 * Base for movable UI panels. Each panel adds itself in Start to a static list, which
 * FloatingPanel.Get searches by identity, and to the scene's FloatingPanelCanvas, which orders the
 * panels. Visibility goes through PanelVisibility, which stores the value in PlayerPrefs and
 * activates or deactivates the object once Start has run. For popups it also builds or removes a
 * click-catching blocker and the panel's own sorting canvas. Drag input is forwarded as events for
 * FloatingPanelHook components, and a pointer press raises the panel.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

#nullable enable

// ReSharper disable CheckNamespace
namespace Jalvorix.Smartsuit.Studio
{
    public abstract class FloatingPanel : SerializedMonoBehaviour, IStudioPanel, IDragHandler, IBeginDragHandler,
        IEndDragHandler, IAmLayout, IPointerDownHandler, ICanBePopup, IPanel
    {
        /// <summary>
        /// Shared by every panel instance; entries are added in Start and removed in OnDestroy, so
        /// a panel whose object never became active is not listed.
        /// </summary>
        private static readonly List<FloatingPanel> AllPanels = new List<FloatingPanel>();


        #region IPannel

        GameObject IPanel.gameObject => this.gameObject;
        #endregion

        #region settings

        /// <summary>
        /// When false, FloatingPanelCanvas neither registers nor reorders this panel.
        /// </summary>
        public BoolReference ReOrderAble = new BoolReference {constantValue = true};
        private FloatingPanelCanvas _canvas;
        /// <summary>
        /// Popups get their own override-sorting canvas and a full-screen blocker while visible.
        /// </summary>
        [SerializeField] private bool _isPopup = false;
        /// <summary>
        /// Chooses the blocker style: a tinted image registered with KeyState, or an invisible
        /// button that hides the panel when clicked.
        /// </summary>
        [SerializeField] private bool _isBlocking = false;

        [FormerlySerializedAs("acceptsSnapping")]
        public bool AcceptsSnapping = true;

        [FormerlySerializedAs("snap")]
        public bool Snap = true;

        private Vector3 _startPosition;
        private Vector3 _beforeDragPosition;

        [FormerlySerializedAs("defaultOn")] public BoolReference DefaultOn;

        private bool _panelVisibility;

        /// <summary>
        /// Set at the top of Start; until then PanelVisibility only records the value and leaves
        /// the object's active state alone.
        /// </summary>
        private bool _started;
            
        /// <summary>
        /// Parented to the parent canvas rather than under this panel, so it has to be destroyed
        /// explicitly on hide and in OnDestroy.
        /// </summary>
        private GameObject? _blocker;

        /// <summary>
        /// Caches the first FloatingPanelCanvas found in the scene; while none exists, every access
        /// searches again.
        /// </summary>
        private FloatingPanelCanvas Canvas
        {
            get
            {
                if (_canvas)
                {
                    return _canvas!;
                }

                _canvas =
                    FindObjectOfType<FloatingPanelCanvas>();
                return _canvas;
            }
        }

        public bool IsPopup => _isPopup;
        
        public abstract FloatingPanelIdentity Identity { get; }
        public static IEnumerable<FloatingPanel> Panels => AllPanels;

        /// <summary>
        /// Returns the first registered panel with this identity, or null if no such panel has run
        /// Start yet.
        /// </summary>
        public static FloatingPanel? Get(FloatingPanelIdentity identity)
        {
            return AllPanels.FirstOrDefault(p => p.Identity == identity);
        }


        /// <summary>
        /// The enum name forms the key, e.g. "FloatingPanel_Visibility_HEADER_MENU_MAIN".
        /// </summary>
        private string PanelVisibilityKey => $"FloatingPanel_Visibility_{Identity}";

        #endregion

        /// <summary>
        /// For a visible popup, hiding and showing again destroys the old blocker and builds one in
        /// the new style. For a non-popup it only deactivates and reactivates the object.
        /// </summary>
        public void ConvertToBlocking()
        {
            _isBlocking = true;

            if (PanelVisibility)
            {
                PanelVisibility = false;
                PanelVisibility = true;
            }
        }

        /// <summary>
        /// Same hide-and-show cycle as ConvertToBlocking, so the blocker is rebuilt as a
        /// dismissable button.
        /// </summary>
        public void ConvertToNonBlocking()
        {
            _isBlocking = false;

            if (PanelVisibility)
            {
                PanelVisibility = false;
                PanelVisibility = true;
            }
        }


        [PublicAPI]
        public delegate void FloatingPanelPointerEvent(PointerEventData eventData);

        public event FloatingPanelPointerEvent? OnPanelDragBegin;
        public event FloatingPanelPointerEvent? OnPanelDragEnd;
        public event FloatingPanelPointerEvent? OnPanelDrag;

        [PublicAPI] public RectTransform PanelTransform { get; private set; } = null!;

        [PublicAPI]
        public bool PanelVisibility
        {
            get => _panelVisibility;
            set
            {
                // PlayerPrefs is written only when the value changes.
                if (_panelVisibility != value)
                {
                    PlayerPrefs.SetInt(PanelVisibilityKey, value ? 1 : 0);
                    _panelVisibility = value;
                }

                // Unlike the stored flag, the active state is applied on every set, even when the
                // value is unchanged.
                if (_started)
                {
                    gameObject.SetActive(value);
                }

                if (!_isPopup)
                {
                    return;
                }

                // Showing sets up the popup canvas and blocker and raises the panel; hiding
                // removes the blocker.
                if (_panelVisibility)
                {
                    SetupAsPopup();
                    BringToTop();
                }
                else
                {
                    if (_blocker)
                    {
                        Destroy(_blocker!);
                    }
                }

                // A hidden popup becomes a direct child of the nearest Canvas found from its
                // current parent upward.
                if (!_panelVisibility)
                {
                    PanelTransform.SetParent(PanelTransform.parent.GetComponentInParentPerformance<Canvas>().transform);
                }
            }
        }

        /// <summary>
        /// Runs on every Update while a popup is active, so repeated calls reuse an existing Canvas
        /// and GraphicRaycaster. An existing blocker is only reparented and moved to the last
        /// sibling.
        /// </summary>
        private void SetupAsPopup()
        {
            if (!_isPopup)
                return;

            var parentCanvas = transform.parent.GetComponentInParentPerformance<Canvas>();

            var myCanvas = this.GetComponentPerformance<Canvas>();
            if (!myCanvas)
            {
                myCanvas = gameObject.AddComponent<Canvas>();
            }

            if (!this.GetComponentPerformance<GraphicRaycaster>())
            {
                gameObject.AddComponent<GraphicRaycaster>();
            }

            myCanvas.overrideSorting = true;
            // Two above the parent canvas (e.g. parent order 5 gives 7), so the popup draws over
            // the blocker, which renders with the parent canvas.
            myCanvas.sortingOrder = parentCanvas.sortingOrder + 2;


            if (!_blocker)
            {
                // The blocker is stretched over the whole parent canvas and placed last among its
                // children, so it covers everything else on that canvas.
                _blocker = new GameObject("Blocker");
                _blocker.transform.SetParent(parentCanvas.transform);
                var img = _blocker.AddComponent<Image>();
                if (_isBlocking)
                {
                    img.color = new Color(0, 0, 0, 0.972549f);
                    KeyState.AddKeyInterrupt(this.gameObject); //Supress when any key is pressed   
                }
                else
                {
                    img.color = new Color(1, 1, 1, 0);
                    // A click anywhere outside the popup lands on this transparent button and
                    // hides the panel.
                    _blocker.AddComponent<Button>().onClick.AddListener(() => { PanelVisibility = false; });
                }

                var bRect = _blocker.GetComponentPerformance<RectTransform>();
                bRect.anchorMax = Vector2.one;
                bRect.anchorMin = Vector2.zero;
                bRect.offsetMax = Vector2.zero;
                bRect.offsetMin = Vector2.zero;
                bRect.localScale = Vector3.one;
                bRect.SetAsLastSibling();
            }
            else
            {
                _blocker.transform.SetParent(parentCanvas.transform);
                var bRect = _blocker.GetComponentPerformance<RectTransform>();
                bRect.localScale = Vector3.one;
                bRect.SetAsLastSibling();
            }
        }


        /// <summary>
        /// The order of steps matters. _started is set first so that the visibility assignment
        /// below also applies SetActive. The stored visibility is loaded before DefaultOn is
        /// applied, so the setter writes PlayerPrefs only when DefaultOn differs from the saved
        /// value.
        /// </summary>
        protected void Start()
        {
            _started = true;
            PanelTransform = this.GetComponentPerformance<RectTransform>();

            AllPanels.Add(this);
            if (Canvas != null)
                Canvas.RegisterPanel(this);

            InitializePanelMemory();

            // Example: a stored 0 with DefaultOn true writes 1 to PlayerPrefs and activates the
            // object; the saved value never overrides DefaultOn here.
            PanelVisibility = DefaultOn;
            _panelVisibility = DefaultOn;

            if (Identity == FloatingPanelIdentity.LIVE_PANEL)
            {
                // A zero sizeDelta makes the rect span exactly its anchors.
                PanelTransform.sizeDelta = new Vector2(0, 0);
            }

            transform.localScale = Vector3.one;

            // Extension point for subclasses, called after registration and the first visibility
            // setting are in place.
            PanelStarted();
        }

        protected virtual void PanelStarted()
        {
        }

        /// <summary>
        /// Reapplied every frame, which keeps the popup's sorting order two above the parent canvas
        /// and keeps the blocker as its last child.
        /// </summary>
        protected void Update()
        {
            if (_isPopup)
            {
                SetupAsPopup();
            }
        }

        /// <summary>
        /// Retries registration every frame. For a panel with ReOrderAble false, RegisterPanel adds
        /// nothing, so this check repeats each frame.
        /// </summary>
        protected void LateUpdate()
        {
            if (!Canvas)
            {
                return;
            }

            if (!Canvas.IsRegistered(this))
            {
                Canvas.RegisterPanel(this);
            }
        }

        [ContextMenu("Bring to top")]
        public void BringToTop()
        {
            Canvas.BringToTop(this);
        }

        /// <summary>
        /// The blocker lives under the canvas, so it does not go away with the panel and is
        /// destroyed here.
        /// </summary>
        protected void OnDestroy()
        {
            AllPanels.Remove(this);
            if (_blocker)
            {
                Destroy(_blocker!);
            }

            if (Canvas != null)
                Canvas.UnregisterPanel(this);
        }

        /// <summary>
        /// The default of 0 means a panel with no saved value is treated as hidden until Start
        /// applies DefaultOn.
        /// </summary>
        private void InitializePanelMemory()
        {
            var defaultPanelValue = 0; // this applies to all panels for now
            _panelVisibility = PlayerPrefs.GetInt(PanelVisibilityKey, defaultPanelValue) == 1;
        }

        public void Rebuild()
        {
            // Forces an immediate layout pass instead of waiting for the next canvas update.
            LayoutRebuilder.ForceRebuildLayoutImmediate(PanelTransform);
        }

        //--- event handling

        #region AbstractFloatingPanel

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Drag events are only forwarded; moving the panel is left to subscribers such as hook
            // subclasses.
            OnPanelDragBegin?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnPanelDrag?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnPanelDragEnd?.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Any press on the panel raises it above the other reorderable panels.
            BringToTop();
        }

        #endregion

        [Button]
        [ContextMenu("Find Hook")]
        public void FindHook()
        {
        }
    }
}
