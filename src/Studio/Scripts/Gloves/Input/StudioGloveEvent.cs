/*
 * Defines a glove event asset, created from the Studio/Events/Glove menu, that carries one
 * SmartGloves argument to its listeners.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Gloves.Input
{
    [CreateAssetMenu(fileName = "StudioEventGlove.Asset", menuName = "Studio/Events/Glove", order = 0)]
    [System.Serializable]
    public class StudioGloveEvent : StudioEventBaseArgs1<global::Jalvorix.Smartsuit.Studio.SmartGloves>
    {
    }
}
