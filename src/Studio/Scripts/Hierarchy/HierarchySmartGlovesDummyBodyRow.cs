/*
 * Shows a dummy body for smart gloves and registers it in the live or the playback dummy-body
 * source while the row exists.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchySmartGlovesDummyBodyRow : HierarchyRow<SmartGlovesDummyBody>
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;

            public GameObject killGlovesObject;
        }

        public UI _ui;

        [SerializeField]
        private DataSourceSmartGlovesDummyBody DummyBodiesSourceLive;

        [SerializeField]
        private DataSourceSmartGlovesDummyBody DummyBodiesSourcePlayback;
        
        /// <summary>
        /// When the entry starts, the body goes into the live source if it is live and into the
        /// playback source otherwise. AddIfNotExist keeps a body that is injected again from being
        /// listed twice.
        /// </summary>
        protected override void OnEntryStart()
        {
            (Value.IsLive ? DummyBodiesSourceLive : DummyBodiesSourcePlayback).AddIfNotExist(Value);
        }

        private void OnDestroy()
        {
            // Removes the body from whichever source holds it, checking both sources.
            if (DummyBodiesSourceLive.Contains(Value))
            {
                DummyBodiesSourceLive.Remove(Value);
            }

            if (DummyBodiesSourcePlayback.Contains(Value))
            {
                DummyBodiesSourcePlayback.Remove(Value);
            }
        }

        void LateUpdate()
        {
        }

        public override Sprite GetSprite()
        {
            return _ui.icon;
        }

        public void SetVisibilityState(int state)
        {
            Value.VisibilityState = state;
        }
    }
}
