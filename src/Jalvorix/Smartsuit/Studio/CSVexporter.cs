using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Research CSV export component of the actor prefab; ActorsManager removes it from live
    /// actors, so only playback actors carry it.
    /// </summary>
    public class CSVexporter : MonoBehaviour
    {
    }
}
