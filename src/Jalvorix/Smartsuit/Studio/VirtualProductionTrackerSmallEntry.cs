/*
 * A compact tracker row showing a type icon, a battery fill, a low-charge icon and the id,
 * refreshed on start and on every performance update. It can be dragged. Starting a drag publishes
 * this entry through the static VirtualProductionDropTracker.Entry and spawns a floating copy that
 * follows the mouse. Ending the drag clears that entry again, so drop targets stop reacting.
 */
using Jalvorix.Smartsuit.Studio;

using static SSRInfo;

using Studio.Scripts.ActivityBar.ControlPanel;
using Studio.Scripts.Definitions.Performance;


using Studio.Scripts.Definitions.DataSourceProvider;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static SSRInfo.VRTransform;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionTrackerSmallEntry : 
        DataViewEntry<VRTrackerHierarchy>,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IHaveSelectable
    {
        public RectTransform clone;

        private bool isClone;
        public ISelectable Selectable => this.Value;

        [SerializeField] private Icons icons;
        [SerializeField] private Text idText;
        
        [SerializeField] private BoolReference _displayPlayback;
        protected override void OnEntryStart()
        {
            UpdateIconVisibility();    
        }

        protected override void UpdatePerformance()
        {
            UpdateIconVisibility();
        }

        private void UpdateIconVisibility()
        {
            UpdateIconWithCondition(icons.lighthouse, VRTrackerType.Lighthouse);
            UpdateIconWithCondition(icons.tracker, VRTrackerType.SensorPuck);
            UpdateIconWithCondition(icons.controllerLeft, VRTrackerType.ControllerLeft);
            UpdateIconWithCondition(icons.head, VRTrackerType.HMD);
            
            // For example, a battery of 0.25 turns the charge icon on and sets each shown icon's
            // fill to 0.25.
            icons.chargeIcon.SetActive(Value.battery < 0.3f);
            
            idText.text = Value.id.ToString();
        }

        private void UpdateIconWithCondition(GameObject icon, VRTransform.VRTrackerType condition)
        {
            if (icon)
            {
                icon.SetActive(Value.trackerType == condition);
                // Each icon needs a child named "fill" with an Image, because Find returns null
                // otherwise and this line throws.
                icon.transform.Find("fill").GetComponentPerformance<Image>().fillAmount = Value.battery;
            }
        }
        
        [System.Serializable]
        public struct Icons
        {
            public GameObject lighthouse;
            public GameObject tracker;
            public GameObject head;
            public GameObject controllerLeft;
            public GameObject controllerRight;
            public GameObject chargeIcon;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Dragging is off while playback is displayed. The same check in OnDrag and OnEndDrag
            // keeps the three drag steps consistent.
            if (_displayPlayback)
                return;
            
            VirtualProductionDropTracker.Entry = this;
            clone = InstantiateClean();
        }

        private RectTransform InstantiateClean()
        {
            // Copies this whole entry, including this component, so the copy's own isClone flag
            // can mark it for removal.
            var result = Instantiate(gameObject).GetComponentPerformance<RectTransform>();
            var canvas = gameObject.GetComponentInParentPerformance<Canvas>();

            result.gameObject.SetActive(true);
            result.SetParent(canvas.transform);
            
            result.GetComponentPerformance<VirtualProductionTrackerSmallEntry>().Init(0, Value);
            result.GetComponentPerformance<VirtualProductionTrackerSmallEntry>().isClone = true;
            
            result.GetComponentPerformance<RectTransform>().sizeDelta = this.GetComponentPerformance<RectTransform>().sizeDelta;
            
            // A CanvasGroup that blocks no raycasts lets pointer events pass through the copy to
            // the drop zone under it.
            var group = result.gameObject.AddComponent<CanvasGroup>();
            group.interactable = false;
            group.blocksRaycasts = false;

            return result;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_displayPlayback)
                return;
            
            // Places the copy's pivot at the mouse position.
            clone.position = Input.mousePosition + new Vector3(0, 0, 0) * (clone.rect.height / 2);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_displayPlayback) 
                return;;
            
            // With Entry cleared, drop zones shrink on their next LateUpdate.
            VirtualProductionDropTracker.Entry = null;
            Destroy(clone.gameObject);
        }

        protected override void LateUpdatePerformance()
        {
            // Only copies react here: releasing the left mouse button destroys the copy, which
            // gives a second path to its removal besides OnEndDrag.
            if (isClone && Input.GetMouseButtonUp(0))
            {
                Destroy(gameObject);
            }
        }
    }
}
