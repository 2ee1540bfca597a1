/*
 * Clears the playback region by setting RawPlayback.region to null when invoked.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class UnfocusRegionBtn : MonoBehaviour
    {


        public void UnfocusRegion()
        {
            RawPlayback.region = null;
        }
    }
}
