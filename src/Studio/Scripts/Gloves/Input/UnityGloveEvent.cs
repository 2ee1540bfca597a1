/*
 * A serializable UnityEvent with one SmartGloves argument, so it can be wired in the inspector.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Events;

namespace Studio.Scripts.Gloves.Input
{
    [System.Serializable]
    public class UnityGloveEvent : UnityEvent<global::Jalvorix.Smartsuit.Studio.SmartGloves>
    {
    }
}
