using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Research
{
    /// <summary>
    /// Research clone of an actor for CSV export on the actor prefab; ActorsManager removes it
    /// from live actors, so only playback actors carry it.
    /// </summary>
    public class CloneActorCSV : MonoBehaviour
    {
    }
}
