/*
 * A drop zone for dragged tracker entries that starts collapsed at zero height. Each LateUpdate it
 * checks the static VirtualProductionDropTracker.Entry: it expands to expandedHeight when the
 * dragged tracker is attached and shrinks back once the drag ends. Dropping on it clears that
 * tracker's connection and forces the VR provider to notify.
 */
using Jalvorix.Smartsuit.Studio;

using System.Linq;

using Studio.Scripts.Definitions.Performance;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionDropReleaseTracker : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private RectTransform rectTrans;
        [SerializeField] private DataSourceProviderVrByBool vr;
        /// <summary>
        /// Keeps LateUpdate from restarting the same tween every frame while the condition holds.
        /// </summary>
        private bool expanded;

        public float expandedHeight = 24;

        private IDataViewEntry<SSRInfo.VRTrackerHierarchy> Entry => VirtualProductionDropTracker.Entry;
        
        void Start()
        {
            // A provider set in the inspector is used first; otherwise the nearest parent one is
            // looked up.
            vr = vr ?? gameObject.GetComponentInParentPerformance<DataSourceProviderVrByBool>();
            rectTrans = this.GetComponentPerformance<RectTransform>();
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 0);
        }
        
        public void OnDrop(PointerEventData eventData)
        {
            if (Entry == null)
                return;

            // The connection id is cleared in place, so ForceNotify is needed for the provider's
            // listeners to see the change.
            Entry.Value.connectionId = "";
            vr.ForceNotify();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (Entry == null)
                return;
            
            Debug.Log("On pointer enter... with drag");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Entry == null)
                return;
            
            Debug.Log("On pointer exit with drag...");
        }

        private void LateUpdate()
        {
            if (!expanded && Entry?.Value.IsAttached == true)
            {
                Expand();
            }
            
            if (expanded && Entry == null)
            {
                Shrink();
            }
        }
        
        public void Expand()
        {
            expanded = true;
            // The tween is named by instance id, so stopping by that name cancels a running shrink
            // before this one starts from the current height. For example, a shrink caught at
            // height 10 reverses and reaches 24 in 0.3 seconds.
            iTween.StopByName(gameObject.GetInstanceID().ToString());
            iTween.ValueTo(this.gameObject, iTween.Hash("name", gameObject.GetInstanceID().ToString(), "from", rectTrans.rect.height, "to", expandedHeight, "time", 0.3f, "onupdatetarget", gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", iTween.EaseType.easeOutQuad));
        }
        
        public void Shrink()
        {
            expanded = false;
            iTween.StopByName(gameObject.GetInstanceID().ToString());
            iTween.ValueTo(this.gameObject, iTween.Hash("name", gameObject.GetInstanceID().ToString(), "from", rectTrans.rect.height, "to", 0f, "time", 0.3f, "onupdatetarget", gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", iTween.EaseType.easeOutQuad));
        }
        
        /// <summary>
        /// iTween calls this by name through the onupdate string, so renaming the method breaks
        /// both tweens.
        /// </summary>
        void tweenOnUpdateCallBack(float newValue)
        {
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, newValue);
        }
    }
}
