/*
 * Base for studio behaviours tied to the nearest SmartsuitStudioActor of type T in their parents.
 * Start subscribes the frame, reset and acknowledgment handlers to the actor's events, and
 * OnDestroy removes them. Each handler is wired only when StudioBehaviorAcceptMethod accepts its
 * name. Subclasses override the empty virtual handlers.
 */
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitStudioLinked<T> : StudioBehavior where T : SmartsuitStudioActor
    {
        private T _actor;

        public T Actor
        {
            get
            {
                // Unity's object check also treats a destroyed actor as missing, so the lookup
                // runs again; a miss leaves _actor null and is retried on the next access.
                if (!_actor)
                {
                    _actor = this.GetComponentInParentPerformance<T>();
                }
        
                return _actor;
            }
        }

        // Because unity can't multi-inherit classes- have to do the composition type flow==================================================================
        protected new void Start()
        {
            base.Start();
            
            // Actor must be found by the time Start runs. Each name string must match the handler
            // checked again in OnDestroy, so each add has its matching remove.
            if (this.StudioBehaviorAcceptMethod("FrameReceived"))
                Actor.OnNewFrame += FrameReceived;
            if (this.StudioBehaviorAcceptMethod("OnResetCommandSent"))
                Actor.OnResetCommandSent += OnResetCommandSent;
            if (this.StudioBehaviorAcceptMethod("OnAcknowledgementReceived"))
                Actor.OnAcknowledgment += OnAcknowledgementReceived;
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
            if (this.StudioBehaviorAcceptMethod("FrameReceived"))
                Actor.OnNewFrame -= FrameReceived;
            if (this.StudioBehaviorAcceptMethod("OnResetCommandSent"))
                Actor.OnResetCommandSent -= OnResetCommandSent;
            if (this.StudioBehaviorAcceptMethod("OnAcknowledgementReceived"))
                Actor.OnAcknowledgment -= OnAcknowledgementReceived;
        }
        
        protected virtual void OnAcknowledgementReceived(IRequest request, byte cmd) { }
        protected virtual void OnResetCommandSent() { }
        protected virtual void FrameReceived(ref Frame hub) { }
        // ==================================================================================================================================================
    }
}
