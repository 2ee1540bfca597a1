/*
 * Passes each glove raised by a StudioGloveEvent to the inspector-wired Response; if Response is
 * null, the call is skipped.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Gloves.Input
{
    public class StudioGlovesEventListener : StudioEventListenerGenericArgs1<StudioGloveEvent, global::Jalvorix.Smartsuit.Studio.SmartGloves>
    {
        public UnityGloveEvent Response;

        public override void OnEventRaised(global::Jalvorix.Smartsuit.Studio.SmartGloves arg)
        {
            Response?.Invoke(arg);
        }
    }
}
