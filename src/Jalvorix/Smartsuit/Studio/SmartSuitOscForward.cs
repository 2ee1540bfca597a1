/*
 * Forwards each Smartsuit sensor's rotation and acceleration over OSC on every frame received.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UniOSC;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(OSCForward))]
    public class SmartSuitOscForward : SmartsuitLinked<SmartsuitStudioActor>
    {
        public OSCForward oscforward;
        public Vector3 worldRotation = new Vector3(90, 0, 0);
        public Vector3 localRotation = new Vector3(0, 0, -90 );

        public override void FrameReceived(ref Frame hub)
        {
            base.FrameReceived(ref hub);

            foreach (var s in currentState.sensors)
            {
                // The sensor quaternion is wrapped as world offset × sensor × local offset: the
                // first turns it in world space, the last in the sensor's own frame.
                oscforward.SendSensorData(s.HEX, Quaternion.Euler(worldRotation) * s.UnityQuaternion * Quaternion.Euler(localRotation), s.UnityAcceleration);
            }
        }

        /// <summary>
        /// Points the OSCForward's outgoing address at a fixed sensor path when the component is
        /// reset in the editor.
        /// </summary>
        public void Reset()
        {
            GetComponent<OSCForward>().oscOutAddress = "/jalvorix-udoo1/sensor";
        }
    }
}
