/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class VrDataPlaybackStore : MonoBehaviour
    {
    }
}
