/*
 * Drop zone under a prop or actor provider that binds a dragged VR tracker to that provider and
 * shows or hides a tracker entry with an animated height. A drop writes the provider's id into the
 * dragged tracker's connectionId and notifies the data source. LateUpdate then finds the matching
 * tracker and builds or removes the entry. Expand and Shrink tween the height with iTween, and
 * Update rebuilds the parent layout while the tween runs.
 */
using System.Linq;
using Jalvorix.Smartsuit;
using static SSRInfo;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionDropTracker : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved in scenes and prefabs under the old lower-case
        /// field names.
        /// </summary>
        [FormerlySerializedAs("trackerContainer")] 
        public Transform TrackerContainer;

        [FormerlySerializedAs("noTrackerContainer")] 
        public Transform NoTrackerContainer;
        
        [FormerlySerializedAs("expandedHeight")] 
        public float ExpandedHeight = 24f;
        
        [FormerlySerializedAs("vrData")] 
        [SerializeField]
        private DataSourceProviderVrByBool _vrData;

        [FormerlySerializedAs("prefab")] 
        [SerializeField]
        private VirtualProductionSetupTrackerEntry _prefab;
        /// <summary>
        /// The entry currently shown; AssignChild sets it, and LateUpdate uses it as the bound or
        /// unbound flag.
        /// </summary>
        private VirtualProductionSetupTrackerEntry _connected;
        /// <summary>
        /// True from the start of a tween until AnimationComplete; while it is true, Update
        /// rebuilds the layout.
        /// </summary>
        private bool _resizing;
        
        /// <summary>
        /// Static, so one dragged entry is shared by every drop zone; OnDrop ignores drops while it
        /// is null.
        /// </summary>
        public static IDataViewEntry<VRTrackerHierarchy> Entry { get; set; }

        private VRTrackerHierarchy Tracker
        {
            get
            {
                // First tracker whose connectionId equals this provider's id, or null when none is
                // bound.
                return _vrData.Data.FirstOrDefault(t => t.connectionId == this.GetProviderId());
            }
        }

        private RectTransform rectTrans;
        
        private void Start()
        {
            _vrData = _vrData ?? this.GetComponentInParentPerformance<DataSourceProviderVrByBool>();
            rectTrans = this.GetComponentPerformance<RectTransform>();
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 0f);
        }

        private string GetProviderId()
        {
            // Prefers the parent actor's HubID and falls back to the parent prop's uuid; returns
            // null if neither provider is found.
            return this.GetComponentInParentPerformance<IActorProvider>()?.Actor.HubID ??
                   this.GetComponentInParentPerformance<IPropProvider>()?.Prop.uuid;
        }

        public void OnDrop(BaseEventData eventData)
        {
            // A zone that already shows a tracker accepts no further drop.
            if (_connected != null) return;
            if (Entry == null) return;

            var id = GetProviderId();
            if (id != null)
            {
                Entry.Value.connectionId = id;
            }
            
            // Notifies even when no id was found, so listeners refresh either way.
            _vrData.ForceNotify();
        }

        private void CreateEntry()
        {
            var entry = Instantiate(_prefab);
            entry.Init(0, Tracker, null);
            AssignChild(entry);
            
            Expand();
        }
        
        private void ClearEntry()
        {
            Destroy(_connected.gameObject);
            TrackerContainer.gameObject.SetActive(false);
            NoTrackerContainer.gameObject.SetActive(true);
            
            Shrink();
        }

        public void AssignChild(VirtualProductionSetupTrackerEntry entry)
        {
            TrackerContainer.gameObject.SetActive(true);
            NoTrackerContainer.gameObject.SetActive(false);
            entry.transform.SetParent(TrackerContainer);
            _connected = entry;
        }

        public void Expand()
        {
            // Returns early unless a drag is in progress with no tracker bound yet, or an entry is
            // already connected.
            if (Entry == null || Tracker != null)
            {
                if (!_connected) return;
            } 
            
            _resizing = true;
            // Tweens are named by instance id, so this cancels a running Expand or Shrink on this
            // object before the new one starts.
            iTween.StopByName(gameObject.GetInstanceID().ToString());
            iTween.ValueTo(this.gameObject,
                iTween.Hash(
                    "name", this.gameObject.GetInstanceID().ToString(),
                    "from", rectTrans.rect.height,
                    "to", ExpandedHeight,
                    "time", 0.3f,
                    "onupdatetarget", gameObject,
                    "onupdate", "TweenOnUpdateCallBack",
                    "oncomplete", "AnimationComplete",
                    "easetype", iTween.EaseType.easeOutQuad));
        }

        public void Shrink()
        {
            // A zone with a bound tracker stays expanded.
            if (Tracker != null) return;
            
            _resizing = true;
            iTween.StopByName(gameObject.GetInstanceID().ToString());
            iTween.ValueTo(this.gameObject,
                iTween.Hash(
                    "name", this.gameObject.GetInstanceID().ToString(),
                    "from", rectTrans.rect.height,
                    "to", 0f,
                    "time", 0.3f,
                    "onupdatetarget", gameObject,
                    "onupdate", "TweenOnUpdateCallBack",
                    "oncomplete", "AnimationComplete",
                    "easetype", iTween.EaseType.easeOutQuad));
        }
        
        /// <summary>
        /// Invoked by name through the iTween hash, so renaming this method or AnimationComplete
        /// breaks the tween callbacks.
        /// </summary>
        void TweenOnUpdateCallBack(float newValue)
        {
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, newValue);
        }

        void AnimationComplete()
        {
            _resizing = false;
        }

        private void Update()
        {
            if (_resizing)
            {
                this.GetComponentInParentPerformance<IAmLayout>().Rebuild();
            }
        }

        private void LateUpdate()
        {
            // Builds the entry once a tracker becomes bound, e.g. after OnDrop changed its
            // connectionId, and removes it when the binding disappears.
            if (!_connected && Tracker != null)
            {
                CreateEntry();
            }
            else if(_connected && Tracker == null)
            {
                ClearEntry();
            }
        }
    }
}
