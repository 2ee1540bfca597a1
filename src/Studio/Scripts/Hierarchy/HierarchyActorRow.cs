/*
 * Shows one actor in the hierarchy and keeps its controls in step with the actor's live state
 * every frame. LateUpdate toggles the live buttons, the kill input, the filter list and the
 * warning icon. KillActor is the action behind the kill input: it removes the actor through
 * ActorsManager and detaches it from its Bin parent.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyActorRow : HierarchyRow<SmartsuitStudioActorValuable>, IActorProvider
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;

            public Image liveButtonsTrigger;

            public GameObject killInput;
            public GameObject filterList;

            public GameObject warningIcon;
        }

        public UI _ui;
        
        public override Sprite GetSprite()
        {
            return _ui.icon;
        }

        public SmartsuitStudioActor Actor => Value.Actor;

        /// <summary>
        /// Runs after each frame's updates, so the row shows the state the actor reached in that
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            _ui.liveButtonsTrigger.enabled = Value.live;

            _ui.killInput.SetActive(Value.live && Actor.TTL < 0f);

            _ui.filterList.SetActive(Value.Parent != null);

            _ui.warningIcon.SetActive(Value.live && Value.Actor.HasWarning);
        }

        public void KillActor()
        {
            // Kills only a non-playback actor whose TTL is below zero, the same TTL test that
            // shows the kill input in LateUpdate.
            if (!Actor.isPlayback && Actor.TTL < 0f)
            {
                ActorsManager.I.KillDeadLive(Actor);
                // Only a Bin parent has the child removed; any other parent is left as it is.
                if (Value.Parent is global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin bin)
                {
                    bin.RemoveChild(Value);
                }
            }
        }
    }
}
