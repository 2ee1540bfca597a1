/*
 * Parses glove UDP packets, which arrive through SmartsuitReceiver's OnSmartGloveReceived event,
 * into SmartGloves and keeps them in a data source. Existing entries are matched by their AsValue
 * string, and each accepted packet updates the entry's raw data, live flag and frame counter. A
 * coroutine converts the counters into per-second FPS once a second. Start clears the source and
 * subscribes, so it must run before packets are handled.
 */
using System;
using System.Collections;
using System.Net;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Networking
{
    [Serializable]
    public class UnitySmartGlovesEvent : UnityEvent<SmartGloves> { }


    public class SmartgloveReceiver : UDPReceiver
    {
        [SerializeField] private DataSourceSmartGloves smartglovesDataSource;
        [SerializeField] private UnitySmartGlovesEvent onSmartGlovesReceived;

        protected void Start()
        {
            smartglovesDataSource.ClearSilent();
            SmartsuitReceiver.I.OnSmartGloveReceived += OnDataReceived;
            StartCoroutine(UpdateFPSIE());
        }

        /// <summary>
        /// This function is executed every time data is received
        /// </summary>
        /// <param name="data"></param>
        public override void OnDataReceived(byte[] data, IPEndPoint endPoint)
        {
            // Empty packets and packets whose first byte is 30 or more are rejected here, before
            // any parsing.
            if (data.Length == 0 || data[0] >= 30)
            {
                Debug.LogError("Data not glove");
                return;
            }

            var receivedGlove = ConvertToGloves(data, endPoint);

            // A new glove is added already marked live. For a known glove only RawData and IsLive
            // are copied onto the stored entry, so its FrameCount and FPS carry over.
            var isFound = smartglovesDataSource.FindByStringValue(receivedGlove.AsValue());

            if (isFound == null)
            {
                receivedGlove.IsLive = true;
                smartglovesDataSource.Add(receivedGlove);
                isFound = receivedGlove;
            }
            else
            {
                isFound.RawData = receivedGlove.RawData;
                isFound.IsLive = true;
            }

            // UpdateFPSIE zeroes FrameCount every second, so this counts packets within the
            // current one-second window.
            isFound.FrameCount++;
            isFound.LastTimestamp = Time.time;

            onSmartGlovesReceived?.Invoke(isFound);
        }

        private Quaternion SuitQuaternion(float w, float x, float y, float z)
        {
            // Parameters arrive in w, x, y, z order, while Unity's constructor takes x, y, z, w.
            return new Quaternion(x, y, z, w);
        }

        IEnumerator UpdateFPSIE()
        {
            // The loop never ends on its own. Each pass copies the previous window's count into
            // FPS before waiting another second.
            WaitForSeconds wait1s = new WaitForSeconds(1);
            while (true)
            {
                foreach (var hub in smartglovesDataSource.Data)
                {
                    hub.FPS = hub.FrameCount;
                    hub.FrameCount = 0;
                }
                
                yield return wait1s;
            }
        }

        private SmartGloves ConvertToGloves(byte[] data, IPEndPoint endPoint)
        {
            // Each field read pre-increments offset by 4, so offset always holds the position of
            // the last field read.
            var offset = -4;
            SmartGlovesRaw glove = new SmartGlovesRaw
            {
                right = true, // if false left
                size = 2, // size (number of sensors)
            };

            // Errors do not throw; they return a glove whose ID is "Error", and the caller adds it
            // to the source like any other. 36 bytes covers the header fields read at offsets 0
            // through 32.
            if (data.Length < 36)
            {
                glove.gloveID = "Error";
                Debug.LogError("Glove packet too short, returning glove named Error");
                return new SmartGloves(glove);
            }

            if (BitConverter.ToUInt32(data, 0) != 1)
            {
                glove.gloveID = "Error";
                Debug.LogError("Unknown header Id, returning glove named Error");
                return new SmartGloves(glove);
            }

            // Header layout: id at 0, header length at 4, a four-character ASCII name at 8, then
            // uints at 12, 16, 20, 24, 28 and 32.
            var header_Length = BitConverter.ToUInt32(data, 4);
            if (header_Length > (uint) data.Length)
            {
                glove.gloveID = "Error";
                Debug.LogError("Glove header length exceeds packet size, returning glove named Error");
                return new SmartGloves(glove);
            }
            var name = glove.gloveID = System.Text.Encoding.ASCII.GetString(data, offset = 8, 4);
            BitConverter.ToUInt32(data, offset += 4); // protocol_Version;
            BitConverter.ToUInt32(data, offset += 4); // sample_Counter;
            var payloadInfo = BitConverter.ToUInt32(data, offset += 4);
            // Bit 0 of the payload info selects the hand: 1 is right, 0 is left.
            glove.right = (payloadInfo & 0x01) == 0x01; // left if 0

            BitConverter.ToUInt32(data, offset += 4); // start_sync_ts;
            var payload_length = BitConverter.ToUInt32(data, offset += 4);
            // The timestamp field is divided by 1000 before it is stored.
            glove.timestamp = BitConverter.ToUInt32(data, offset += 4) / 1000f; // timestamp
            // Each sensor record is 60 bytes, fifteen 4-byte fields, and the count is limited by
            // both the declared payload length and the bytes after the header. Example: payload
            // 180, packet 160, header 40 gives min(3, 2) = 2 sensors.
            var number_of_sensors = (int) Math.Min(payload_length / 60, ((uint) data.Length - header_Length) / 60);
            // Set to header_Length - 4 so the first pre-increment in the loop lands exactly on
            // header_Length.
            offset = (int) header_Length - 4;

            glove.Sensors = new SmartGloveSensor[number_of_sensors];

            for (var i = 0; i < number_of_sensors; i++)
            {

                // The low byte of the bitfield is the sensor id and the top byte is its data byte.
                uint bitfield = BitConverter.ToUInt32(data, offset += 4);
                var id = (byte) (bitfield & 0xff);
                var sensorData = (byte) ((bitfield >> 24) & 0xff);
                glove.Sensors[i].id = id;
                glove.Sensors[i].data = sensorData;
                
                glove.Sensors[i].acceleration = new Vector3(BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4), BitConverter.ToSingle(data, offset += 4));

                glove.Sensors[i].rotation = SuitQuaternion(
                    BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4));

                glove.Sensors[i].gyro = new Vector3(BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4), BitConverter.ToSingle(data, offset += 4));

                glove.Sensors[i].position = new Vector3(BitConverter.ToSingle(data, offset += 4),
                    BitConverter.ToSingle(data, offset += 4), BitConverter.ToSingle(data, offset += 4));
                // Reading this last field moves offset to the end of the 60-byte record, so the
                // next sensor starts aligned.
                uint ts = BitConverter.ToUInt32(data, offset += 4); // timestamp
            }
                return new SmartGloves(glove);
        }
    }
}
