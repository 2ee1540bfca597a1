/*
 * Search-result entry for a MotionLibraryClip. Its cart, import and selection flags are derived on
 * each read from the cart, entitlement and selected-clip sources, matched by clip ID. Every entry
 * start raises onEntryStart and bumps SerializedPropertyVersion, which signals that the exposed
 * values may have changed.
 */
using System;
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    class MotionLibraryClipSearchEntry : DataViewEntry<MotionLibraryClip>, IHaveVersionedSerializedProperty {
        internal event EventHandler<EventArgs> onEntryStart;

        [SerializeField]
        private MotionLibraryClipPlaybackController playbackController;
        [SerializeField]
        private MotionLibraryClipDataSource clipSource;
        [SerializeField]
        private MotionLibraryEntitlementDataSource _entitlements;
        [SerializeField]
        private MotionLibraryCartItemDataSource _cart;

        /// <summary>
        /// Example: a clip that is neither in the cart nor owned can be added. Once it is in the
        /// cart, only removal is allowed. Once owned, only import is allowed.
        /// </summary>
        public bool CanAddToCart =>
            this.Value != null && !_cart.ContainsValue(this.Value.ID) && !_entitlements.ContainsValue(this.Value.ID);
        public bool CanRemoveFromCart =>
            this.Value != null && _cart.ContainsValue(this.Value.ID);
        public bool CanImport =>
            this.Value != null && _entitlements.ContainsValue(this.Value.ID);
        /// <summary>
        /// Falls back to 0 when no clip is bound.
        /// </summary>
        public float ImportProgress =>
            this.Value?.FbxProgress ?? 0;
        protected override void OnEntryStart() {
            onEntryStart?.Invoke(this, EventArgs.Empty);
            // The version is incremented after listeners run, so it counts every start, including
            // those triggered through TriggerOnEntryStart.
            ++SerializedPropertyVersion;
        }

        public object Property => this;

        public void SetClip(MotionLibraryClip clip) {
            // Binds the clip through Init before activating the object, so the entry is populated
            // by the time it becomes visible.
            Init(0, clip, null);
            gameObject.SetActive(true);
        }
        
        public bool Selected => Value != null && clipSource.ContainsValue(Value.AsValue());

        /// <summary>
        /// False whenever the selection is empty, so an empty selection never marks an entry as
        /// left out.
        /// </summary>
        public bool IsNotPartOfSelection => clipSource.Count > 0 && !Selected;

        public string ClipTitle => Value?.Title ?? "";

        public void SaveProperty() {
        }

        /// <summary>
        /// Lets other code rerun the start notification and the version bump without rebinding the
        /// clip.
        /// </summary>
        public void TriggerOnEntryStart() {
            OnEntryStart();
        }

        public int SerializedPropertyVersion { get; private set; }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
