/*
 * Declares a Smartsuit-linked studio component whose SyncHeadTo method takes a direction and time
 * but has an empty body.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitVR : SmartsuitLinked<SmartsuitStudioActor>
    {

        public void SyncHeadTo(Vector3 direction, float timeToReach = 1f)
        {

        }
    }
}
