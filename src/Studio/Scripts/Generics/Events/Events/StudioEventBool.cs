/*
 * An event asset, created from the Studio/Events menu, whose raises carry one bool value.
 */
using UnityEngine;

namespace Studio.Scripts.Generics.Events.Events
{
    [CreateAssetMenu(fileName = "StudioEventBool.Asset", menuName = "Studio/Events/Bool Event", order = 0)]
    public class StudioEventBool : StudioEventBaseArgs1<bool>
    {
    }
}
