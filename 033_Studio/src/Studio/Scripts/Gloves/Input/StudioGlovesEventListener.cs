using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Gloves.Input
{
    /// <summary>
    /// Forwards a raised glove event to the inspector-configured response; does nothing when none
    /// is set.
    /// </summary>
    public class StudioGlovesEventListener : StudioEventListenerGenericArgs1<StudioGloveEvent, SmartGloves>
    {
        public UnityGloveEvent Response;

        public override void OnEventRaised(SmartGloves arg)
        {
            Response?.Invoke(arg);
        }
    }
}
