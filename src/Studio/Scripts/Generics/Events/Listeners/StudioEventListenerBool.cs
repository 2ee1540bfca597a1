/*
 * Relays each bool raised by a StudioEventBool to the handlers wired into Response in the
 * inspector.
 */
using System;
using Studio.Scripts.Generics.Events.Events;
using UnityEngine.Events;

namespace Studio.Scripts.Generics.Events.Listeners
{
    public class StudioEventListenerBool : StudioEventListenerGenericArgs1<StudioEventBool, bool>
    {
        public UnityEventBool Response;

        public override void OnEventRaised(bool arg)
        {
            Response.Invoke(arg);
        }
    }

    /// <summary>
    /// This concrete [Serializable] subclass lets Unity save and show UnityEvent&lt;bool&gt; in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class UnityEventBool : UnityEvent<bool>
    {
    }
}
