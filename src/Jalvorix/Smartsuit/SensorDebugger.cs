/*
 * Fits one rigid pose for this transform to every sensor in each received frame. Rotation is an
 * incremental average of the sensor quaternions. Position averages a predicted position with the
 * positions implied by slower sensors. Each sensor's world offset is then re-derived from the new
 * pose, so the next frame measures only relative motion.
 */
using System;
using UnityEngine;
namespace Jalvorix.Smartsuit
{
    public class SensorDebugger : SensorReceiver
    {
        /// <summary>
        /// Per-sensor state kept between frames: positionOffset is the sensor's point in this
        /// transform's local space, and worldOffset is the gap between the reported and modelled
        /// positions.
        /// </summary>
        [Serializable]
        public struct jalvorixMCU
        {
            public Quaternion rotaionOffset;
            public Vector3 positionOffset;
            public Vector3 UniPosition;
            public Vector3 MCUposition;
            public Vector3 worldOffset;
            public bool reliable;
            public float speed;
        }

        public bool isPlayback = false;
        public bool gui;

        public uint SensorAddr;

        public int mode = 1;
        public Frame LastFrame;

        public float speedscale = 1;
        public float thresh = 1;

        Vector3 positionOffset;

        public Transform[] mcuMarkers;

        public string ip;

        public Vector3 velocity;

        public jalvorixMCU[] sensors;
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        internal override void OnFrameReceived(ref Frame hub)
        {
            Transform t = this.transform;
            // Reallocating when the sensor count changes also resets every offset and reliable
            // flag.
            if(sensors==null ||  sensors.Length != hub.Size)
            {
                sensors = new jalvorixMCU[hub.Size];
            }
            LastFrame = hub;
            if (mcuMarkers.Length == 0)
            {
                return;
            }
            ip = hub.ipAddress.ToString();
            float averageMCUSpeed = 0f;
            Vector3 newposition = t.position + velocity;
            int counter = 1;
            for (int i = 0; i < hub.Size; i++)
            {
                Quaternion rotation = hub.sensors[i].UnityQuaternion;
                // The weight 1/(i+1) makes the lerps a running mean: sensor 0 replaces the
                // rotation, sensor 1 blends half, sensor 2 a third, and so on.
                t.rotation = Quaternion.Lerp(t.rotation, 
                    rotation, 1f/(i+1));
            }




            for (int i = 0; i < hub.Size; i++)
            {
                Vector3 previousUni = sensors[i].UniPosition;
                sensors[i].MCUposition = hub.sensors[i].UnityPosition;
                sensors[i].UniPosition = sensors[i].MCUposition - sensors[i].worldOffset;
                sensors[i].speed = Vector3.Distance(previousUni, sensors[i].UniPosition);

                if (sensors[i].speed < thresh)
                {
                    // Nothing here clears reliable, so it stays set across frames. averageMCUSpeed
                    // ends up as the largest speed under thresh.
                    sensors[i].reliable = true;
                    if (sensors[i].speed > averageMCUSpeed)
                    {
                        averageMCUSpeed = sensors[i].speed;
                    }
                }

            }

            for (int i = 0; i < hub.Size; i++)
            {

                // counter starts at 1 for the prediction t.position + velocity. For example,
                // prediction p with qualifying sensors a and b gives (p + a + b) / 3.
                if (sensors[i].reliable && sensors[i].speed < averageMCUSpeed*0.8f)
                {
                    Vector3 offset = t.TransformPoint(sensors[i].positionOffset) - t.position;
                    newposition += sensors[i].UniPosition - offset;
                    counter++;
                }
            }
            newposition /= counter;

            velocity = newposition - t.position;
            t.position = newposition;

            // Snaps to the origin once the estimate is more than 3 units away.
            if (t.position.magnitude > 3)
            {
                t.position = Vector3.zero;
            }

            for (int i = 0; i < sensors.Length; i++)
            {
                sensors[i].UniPosition = t.TransformPoint(sensors[i].positionOffset);
                sensors[i].worldOffset = sensors[i].MCUposition - sensors[i].UniPosition;
            }

        }

        private void OnGUI()
        {
            if (gui)
            {
                if (LastFrame.Size > 0)
                {
                    if (ip != "")
                    {
                        GUI.color = Networking.SmartsuitReceiver.IsBroadCast(ip) ? Color.red : Color.green;
                        GUILayout.Label(ip);
                        GUI.color = Color.white;
                    }
                    for (int i = 0; i < LastFrame.sensors.Length; i++)
                    {
                        string name = LastFrame.sensors[i].addr.ToString();
                        string data = BitConverter.ToString(new byte[] { LastFrame.sensors[i].command });
                        // BitConverter.ToString gives two hex digits, so this matches command byte
                        // 0x25.
                        if (data == "25")
                        {
                            GUI.color = Color.red;
                        }
                        else
                        {
                            GUI.color = Color.white;
                        }
                        GUILayout.Label(name + ": " + data + " NED:" + LastFrame.sensors[i].quaternion +
                            " ==> Unity:" + LastFrame.sensors[i].UnityQuaternion);
                    }
                }
            }
        }

        internal override bool AcceptFrame(ref Frame hub)
        {
            // Keeps live and playback frames apart by matching the playback flag to isPlayback.
            if (isPlayback == hub.state.isPlayback)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal override bool CanSelectSmartsuit(string suitname)
        {
            return true;
        }
    }
}
