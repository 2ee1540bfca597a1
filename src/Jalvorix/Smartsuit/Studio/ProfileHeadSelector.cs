/*
 * Turns a profile head into a press target for the profile selector panel. A short press applies
 * the profile to the selector's actor, or opens it in the body dimensions panel when that panel is
 * showing. A long press or a right click opens the selector's long-press panel for this profile.
 * OnPointerDown sets the timing state, Update checks it each frame, and release or exit clears it.
 */
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace Jalvorix.Smartsuit.Studio
{
    public class ProfileHeadSelector : ProfileHead, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [TooltipAttribute("How long must pointer be down on this object to trigger a long press")]
        public float durationThreshold = 0.7f;
        public UnityEvent onLongPress = new UnityEvent();

        private bool isPointerDown = false;
        private bool longPressTriggered = false;
        private float timePressStarted;

        private bool runOnce = false;

        /// <summary>
        /// Because it is declared with new, this runs only when called through a
        /// ProfileHeadSelector reference. Drag support is forced off whatever the argument.
        /// </summary>
        public new void Init(BodyModel p, bool supportDrag = true)
        {
            onLongPress.AddListener(delegate { LongPressAction(); });


            droppedOK         = false;
            profile           = p;
            this.supportDrag  = false;
        }

        protected void Update()
        {
            if (isPointerDown && !longPressTriggered)
            {
                // With the default 0.7 threshold, a press that starts at time 10.0 fires in the
                // first frame after 10.7. runOnce stops it from firing again before release.
                if (Time.time - timePressStarted > durationThreshold && !runOnce)
                {
                    longpress();
                }
            }

            ResetUI();
        }

        private void longpress()
        {
            runOnce = true;
            longPressTriggered = true;
            onLongPress.Invoke();

            LongPressAction();
        }

        private void shortpress()
        {
            if (BodyDimensionsPanel.I.gameObject.activeInHierarchy)
            {
                Debug.Log("Open profile from shortpress");
                SmartsuitActor actor = this.GetComponentInParentPerformance<PanelProfileSelector>().actor;
                BodyDimensionsPanel.I.ShowPanel(actor, profile);
            }
            else
            {
                Debug.Log("Apply to suit from shortpress");
                ApplyToSuit();

            }
        }

        public void LongPressAction()
        {
            var longpresscontainer = this.GetComponentInParentPerformance<PanelProfileSelector>().longPressContainer;
            Debug.Log("Long Pressed");
            // Storing the profile on the selector lets its ApplyToSuit and OpenBodyDimensionsPanel
            // act on this head's profile.
            PanelProfileSelector.I.profile = profile;
            Debug.Log(profile._Color);
            // The action panel is centred on this head and tinted with the profile colour.
            longpresscontainer.ShowPanel(new PanelRegionManager.PanelHook
            {
                frame = this.GetComponentPerformance<RectTransform>(),
                frameAnchor = TextAnchor.MiddleCenter,
                panelAnchor = TextAnchor.MiddleCenter
            });
            longpresscontainer.GetComponentPerformance<Image>().color = profile._Color;
        }

        public void ApplyToSuit()
        {
            try
            {
                Debug.Log("Apply to suit");
                // The parent selector's actor must be a SmartsuitStudioActor. A failed cast or
                // apply is logged as a warning, and the panel still hides.
                BodyDimensionsPanel.ApplyBodyDimensions((SmartsuitStudioActor)this.GetComponentInParentPerformance<PanelProfileSelector>().actor, profile);
            }
            catch
            {
                Debug.LogWarning("Apply to suit failed for " + profile.name);
            }
            this.GetComponentInParentPerformance<PanelProfileSelector>().HidePanel();


        }

        public void OnPointerDown(PointerEventData eventData)
        {
            timePressStarted = Time.time;
            runOnce = false;
            isPointerDown = true;
            longPressTriggered = false;
            if (eventData.button == PointerEventData.InputButton.Right) longpress();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release after a long press does nothing more, so one press never triggers both
            // actions.
            if (longPressTriggered == false)
            {
                shortpress();
            }
            isPointerDown = false;
            runOnce = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the head stops the long-press timer.
            isPointerDown = false;
            runOnce = false;
        }

    }
}
