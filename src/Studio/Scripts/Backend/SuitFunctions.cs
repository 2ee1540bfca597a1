/*
 * Acts on the actor of the nearest IActorProvider in the calling GameObject's parents: it
 * calibrates or restarts the actor, flips its transmission mode, or focuses the camera on it.
 */
using Jalvorix.Smartsuit.Studio;
using FenroVik;
using UnityEngine;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "SuitFunctions.asset", menuName = "Studio/Backend/Suit")]
    public class SuitFunctions : ScriptableObject
    {
        public void CalibrateSuit(GameObject gameObject)
        {
            // Calibrate is called on the Smartsuit type, so the cast throws InvalidCastException
            // for any other kind of actor.
            var actor = (global::Jalvorix.Smartsuit.Smartsuit)gameObject.GetComponentInParent<IActorProvider>().Actor;
            
            actor.Calibrate();
        }
        
        public void RestartSuit(GameObject gameObject)
        {
            var actor = (global::Jalvorix.Smartsuit.Smartsuit)gameObject.GetComponentInParent<IActorProvider>().Actor;
            
            actor.Restart();
        }

        public void ToggleBroadcast(GameObject gameObject)
        {
            var actor = gameObject.GetComponentInParent<IActorProvider>().Actor;
            // A unicast actor switches to broadcast, and any other switches to unicast.
            if (actor.IsUnicast)
            {
                actor.Broadcast();
            }
            else
            {
                actor.Unicast();
            }
        }

        public void Focus(GameObject gameObject)
        {
            var actor = gameObject.GetComponentInParent<IActorProvider>().Actor;

            CameraNavigation.I.Focus(actor);
        }
    }
}
