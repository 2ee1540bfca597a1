/*
 * MonoBehaviour exposing a parameterless ReleaseProp method with an empty body.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class PropReleaseAction : MonoBehaviour
    {
        public void ReleaseProp()
        {
        }
    }
}
