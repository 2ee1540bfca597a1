/*
 * Gives a component access to the SmartsuitStudioActor found above it, and links frame,
 * resurrection and death events to virtual hooks. Awake finds the actor. Start subscribes each
 * hook that HasMethod accepts and removes the component when the actor's mode is disabled by
 * UseForLive or UseForPlayback. OnDestroy repeats the same checks to unsubscribe, so both must
 * stay in step.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{

    public class StudioActorBehavior<T> : StudioBehavior where T : SmartsuitStudioActor
    {
        /// <summary>
        /// Actor Behavior class for working with actor specific functions
        /// </summary>

        public bool UseForLive = true, UseForPlayback = true;
        protected T actor;

        protected float FPS => actor.FPS;

        /// <summary>
        /// False when no actor was found, which also stops any event wiring.
        /// </summary>
        private bool StudioBehaviorAcceptMethod(string method)
        {
            return actor && StudioObjectExtensions.HasMethod(this, method, typeof(StudioBehavior));
        }

        protected void Awake()
        {
            actor = this.GetComponentInParentPerformance<T>();
        }

        /// <summary>
        /// Event wiring happens before the mode check, so a component destroyed here is still
        /// unsubscribed by OnDestroy.
        /// </summary>
        protected void Start()
        {
            base.Start();
            if (StudioBehaviorAcceptMethod(nameof(FrameReceived)))
            {
                actor.OnNewFrame += FrameReceived;
            }
            if (StudioBehaviorAcceptMethod(nameof(OnReserect)))
            {
                actor.OnReserect += OnReserect;
            }
            if (StudioBehaviorAcceptMethod(nameof(OnDeath)))
            {
                actor.OnDeath += OnDeath;
            }

            if (actor)
            {
                if (actor.isPlayback && !UseForPlayback)
                {
                    Destroy(this);
                }

                if (actor.isLive && !UseForLive)
                {
                    Destroy(this);
                }
            }
        }

        /// <summary>
        /// Uses the same checks as Start, so only the handlers that were added get removed.
        /// </summary>
        protected void OnDestroy()
        {
            if (StudioBehaviorAcceptMethod(nameof(FrameReceived)))
            {
                actor.OnNewFrame -= FrameReceived;
            }

            if (StudioBehaviorAcceptMethod(nameof(OnReserect)))
            {
                actor.OnReserect -= OnReserect;
            }

            if (StudioBehaviorAcceptMethod(nameof(OnDeath)))
            {
                actor.OnDeath -= OnDeath;
            }

            base.OnDestroy();
        }


        protected virtual void FrameReceived(ref Frame hub)
        {
        }

        protected virtual void OnReserect()
        {
        }

        protected virtual void OnDeath()
        {
        }
    }
}
