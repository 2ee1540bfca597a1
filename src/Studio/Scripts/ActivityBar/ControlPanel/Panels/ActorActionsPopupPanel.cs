/*
 * Drives actions on the actor served by the nearest parent IActorProvider: switching between
 * broadcast and unicast, calibrating, and focusing the camera on it. The actor is looked up on
 * each use instead of being cached, so the panel always acts on the provider's current actor.
 */
using Jalvorix.Smartsuit.Studio;
using FenroVik;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.ActivityBar.ControlPanel.Panels
{
    public class ActorActionsPopupPanel : FloatingPanel, IHaveSerializedProperty
    {
        public UI _ui;

        #region FloatingPanel

        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.ACTOR_ACTIONS_POPUP_PANEL;

        #endregion

        #region Properties

        /// <summary>
        /// Reflects the actor's current broadcast flag each time it is read.
        /// </summary>
        public bool Broadcasting => Actor.IsBroadcast;

        public object Property => this;
        GameObject IHaveSerializedProperty.gameObject => base.gameObject;
        public void SaveProperty() { }

        private SmartsuitStudioActor Actor
        {
            // Has no null check, so a parent IActorProvider must exist.
            get
            {
                var provider = this.GetComponentInParentPerformance<IActorProvider>();
                return provider.Actor;
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Flips the mode: a broadcasting actor is switched to unicast, any other actor is switched
        /// to broadcast.
        /// </summary>
        public void ToggleBroadcast()
        {
            var actor = Actor;
            if (actor.IsBroadcast)
            {
                actor.Unicast();
                return;
            }

            actor.Broadcast();
        }

        public void Calibrate()
        {
            Actor.Calibrate();
        }

        public void Focus()
        {
            CameraNavigation.I.Focus(Actor);
        }

        #endregion


        /// <summary>
        /// Inspector-set image plus the two sprites for the unicast and broadcast states.
        /// </summary>
        [System.Serializable]
        public struct UI
        {
            public Image unicastBroadcastImage;
            public Sprite unicastIcon;
            public Sprite broadcastIcon;
        }
    }
}
