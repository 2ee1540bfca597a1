/*
 * Streams the filtered actor's world-space bone poses, raw sensor readings, body dimensions and
 * clip timing as JSON over UDP to a configurable endpoint every frame. It can also overwrite the
 * actor's bones with the pose sent back. A background listener thread receives datagrams and keeps
 * only those from the remote's address. It parses each one into returnedSuitData, turns
 * syncWithClient on and signals an event. While syncing, AfterFrame blocks on that event after
 * each send and then applies the reply. A second background thread turns syncing off and releases
 * the wait if the listener has gone more than waitThreshold milliseconds without starting a new
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data;
using System.Net.Sockets;
using System.Net;
using System.Text;
using UnityEngine;
using System.Linq;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class GenericRemoteFilter : Filter
    {
        /// <summary>
        /// Send and receive to/from the remote server
        /// </summary>
        private UdpClient client;
        /// <summary>
        /// Rebuilt from ip and port in Start and again in every AfterFrame, so edits to those
        /// parameters apply from the next frame; IsFromRemote reads it from the listener thread.
        /// </summary>
        private IPEndPoint remoteEndPoint;

        /// <summary>
        /// This filter should perform one package swap before altering the bones transformations, taking the server response
        /// </summary>
        private bool syncWithClient;


        /// <summary>
        /// Manual-reset and initially unsignaled; set by the listener after a parse or by the
        /// maintainer on timeout, and reset by AfterFrame after each wait so the next frame needs a
        /// fresh signal.
        /// </summary>
        ManualResetEvent mainThreadSyncEvent = new ManualResetEvent(false);
        /// <summary>
        /// UDP Listening thread that deserialize a response and acts accordingly
        /// </summary>
        private Thread threadListener;

        /// <summary>
        /// Stops syncing with the remote if the server stops responding
        /// </summary>
        private Thread threadMaintainer;

        /// <summary>
        /// The latest suit state received from the remote
        /// </summary>
        private SuitDataSerializable returnedSuitData = null;
        /// <summary>
        /// Parsed with IPAddress.Parse in Start and every AfterFrame, so a string that is not a
        /// valid address throws there.
        /// </summary>
        [FilterParam(Title = "IP")]
        public string ip = "127.0.0.1";
        [FilterParam(Title = "Port")]
        public int port = 9901;

        /// <summary>
        /// Time when a server responded
        /// </summary>
        private double lastTimeReceived = -1;

        /// <summary>
        /// In milliseconds, after which the thread works on its own
        /// </summary>
        [FilterParam(Title = "Max Wait (ms)")]
        public int waitThreshold = 1500;

        public override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // The same socket sends in AfterFrame and receives on the listener thread, so the
            // listener reads datagrams addressed to the local port used for sending.
            client = new UdpClient();
            remoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);

            // Both threads read client, remoteEndPoint and the sync fields, so they are started
            // only after the socket and endpoint exist.
            StartThreadListener();
            StartThreadMaintainer();
        }

        protected override void AfterFrame(float time, int currentFrame, Jalvorix.Smartsuit.Frame frame)
        {
            remoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
            // A packet is sent every frame whether or not syncing is active.
            var data = PrepareDataForBroadcast(time, currentFrame);
            SendDataToRemote(data);

            if (syncWithClient) //if it should be sync'ed with remote app settings
            {
                // Blocks the main thread until the listener parses a reply or the maintainer gives
                // up.
                mainThreadSyncEvent.WaitOne();
                // Without this reset the manual-reset event would stay signaled, and later frames
                // would pass straight through and reapply the same returnedSuitData.
                mainThreadSyncEvent.Reset();
                // Also runs after a timeout release, in which case it reapplies the last reply
                // received, if any.
                ApplyTransformations();
            }
        }

        private void StartThreadListener()
        {
            threadListener = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        // Stamped at the start of each iteration, before the blocking Receive, so
                        // the maintainer measures how long the listener has been waiting; each
                        // parsed datagram or caught exception starts a new iteration and refreshes
                        // it.
                        lastTimeReceived = (DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                        IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        byte[] data;
                        // Datagrams from other addresses are dropped and receiving continues
                        // without refreshing the stamp.
                        do
                        {
                            data = client.Receive(ref sender);
                        }
                        while (!IsFromRemote(sender));
                        // ASCII matches the encoding used in SendDataToRemote; any exception from
                        // receiving or parsing is logged by the catch below and the loop goes on.
                        string response = Encoding.ASCII.GetString(data);
                        ParseExternalResponse(response);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning(ex.Message);
                    }
                }
            });
            threadListener.IsBackground = true;
            threadListener.Start();
        }

        private bool IsFromRemote(IPEndPoint sender)
        {
            IPEndPoint expected = remoteEndPoint;
            // Copies the field to a local because the main thread may replace it; only the address
            // is compared, so any port on the remote host is accepted.
            return expected != null && sender != null && sender.Address.Equals(expected.Address);
        }

        private void StartThreadMaintainer()
        {
            threadMaintainer = new Thread(() =>
            {
                while (true)
                {
                    double curTime = (DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

                    // Syncing resumes as soon as the listener parses another reply, because
                    // ParseExternalResponse sets the flag again.
                    if (syncWithClient && lastTimeReceived < curTime - waitThreshold)
                    {
                        Debug.LogWarning("PAniC MoDe, exiting syncing process");
                        syncWithClient = false;
                        mainThreadSyncEvent.Set();
                    }
                    Thread.Sleep(10);
                }
            });
            threadMaintainer.IsBackground = true;
            threadMaintainer.Start();
        }

        /// <summary>
        /// The actor must be a Jalvorix.Smartsuit.Smartsuit: otherwise the as-casts below give null
        /// and the member accesses throw NullReferenceException.
        /// </summary>
        private SuitDataSerializable PrepareDataForBroadcast(float time, int currentFrame)
        {
            SmartsuitStudioActor actor = FilteredActor.Actor;

            List<BoneSerializable> boneTransforms = new List<BoneSerializable>();

            foreach (HumanBodyBones bone in Enum.GetValues(typeof(HumanBodyBones)))
            {
                Transform bt = actor.Bone(bone);

                if (bt != null)
                {
                    BoneSerializable bs = new BoneSerializable();

                    // The enum name is the key that ApplyTransformations uses to match bones in a
                    // reply.
                    bs.name = bone.ToString();
                    bs.position = new Vector3Serializable(bt.position);
                    bs.orientation = new QuaternionSerializable(bt.rotation);

                    boneTransforms.Add(bs);
                }
            }

            List<SensorSerializable> sensors = new List<SensorSerializable>();
            // One entry per sensor, in the order of the actor's current state array.
            for(int i = 0; i < (actor as Jalvorix.Smartsuit.Smartsuit).CurrentState.sensors.Length; i++)
            {
                Jalvorix.Smartsuit.MCU finger = (actor as Jalvorix.Smartsuit.Smartsuit).CurrentState.sensors[i];
                SensorSerializable ss = new SensorSerializable();

                //Same order as inside sensor template
                ss.addr = finger.addr;
                ss.isAnotherSensorConnected = finger.isAnotherSensorConnected;
                ss.behavior = finger.behavior;
                ss.command = finger.command;
                ss.acceleration = new Vector3Serializable(finger.UnityAcceleration);
                ss.quaternion = new QuaternionSerializable(finger.UnityQuaternion);
                ss.gyro = new Vector3Serializable(finger.UnityVelocity);
                ss.magnetometer = new Vector3Serializable(finger.UnityMagnetometer);

                sensors.Add(ss);
            }

            SuitDataSerializable torso = new SuitDataSerializable();
            torso.boneTransforms = new BoneTransformsSerializable();
            torso.rawSensorInformation = new RawSensorInformationSerializable();
            torso.bodyDimensions = new BodyDimensionsSerializable();

            torso.boneTransforms.bones = boneTransforms.ToArray();
            torso.rawSensorInformation.sensors = sensors.ToArray();

            var bd = (actor as Jalvorix.Smartsuit.Smartsuit).dimensions;
            torso.bodyDimensions.TotalHeight = bd.TotalHeight;
            torso.bodyDimensions.HipHeight = bd.HipHeight;
            torso.bodyDimensions._head = bd._head;
            torso.bodyDimensions._neck = bd._neck;
            torso.bodyDimensions._middle_back = bd._middle_back;
            torso.bodyDimensions._shoulder_blade = bd._shoulder_blade;
            torso.bodyDimensions._upper_arm = bd._upper_arm;
            torso.bodyDimensions._forearm = bd._forearm;
            torso.bodyDimensions._hand = bd._hand;
            torso.bodyDimensions._low_back = bd._low_back;
            torso.bodyDimensions._hip = bd._hip;
            torso.bodyDimensions._hip_width = bd._hip_width;
            torso.bodyDimensions._thigh = bd._thigh;
            torso.bodyDimensions._leg = bd._leg;
            torso.bodyDimensions._foot_length = bd._foot_length;
            torso.bodyDimensions._foot_height = bd._foot_height;
            torso.bodyDimensions._foot_width = bd._foot_width;
            torso.bodyDimensions._foot_heel_offset = bd._foot_heel_offset;

            torso.clipInfo = new ClipInfoSerializable();
            torso.clipInfo.time = time;
            torso.clipInfo.timeNormalized = NormalizedTime;
            torso.clipInfo.currentFrame = currentFrame;
            torso.clipInfo.duration = Duration;
            // HubID and isPlayback are echoed back by the remote, letting ApplyTransformations
            // ignore replies meant for another actor or mode.
            torso.clipInfo.HubID = actor.HubID;
            torso.clipInfo.isPlayback = actor.isPlayback;

            return torso;
        }

        private void ApplyTransformations()
        {
            // Null until the first reply has been parsed, and then nothing is changed.
            if (returnedSuitData != null)
            {
                SmartsuitStudioActor actor = FilteredActor.Actor;

                if (actor.HubID == returnedSuitData.clipInfo.HubID && actor.isPlayback == returnedSuitData.clipInfo.isPlayback)
                {
                    foreach (HumanBodyBones bone in Enum.GetValues(typeof(HumanBodyBones)))
                    {
                        BoneSerializable bs;

                        // Linear search by name for each bone; bones absent from the reply keep
                        // their current transform.
                        if ((bs = Array.Find(returnedSuitData.boneTransforms.bones, el => el.name == bone.ToString())) != null)
                        {
                            // Only the hips take a position; every other bone takes just the
                            // received world rotation.
                            if (bone == HumanBodyBones.Hips)
                            {
                                Vector3 p = new Vector3(bs.position.x, bs.position.y, bs.position.z);
                                actor.Bone(bone).position = p;
                            }

                            Quaternion q = new Quaternion(bs.orientation.x, bs.orientation.y, bs.orientation.z, bs.orientation.w);
                            actor.Bone(bone).rotation = q;
                        }
                    }
                };
            }
        }

        private void SendDataToRemote(SuitDataSerializable sds)
        {
            string dataToSend = JsonUtility.ToJson(sds);
            byte[] data = Encoding.ASCII.GetBytes(dataToSend);

            client.Send(data, data.Length, remoteEndPoint);
        }

        private void ParseExternalResponse(string response)
        {
            // Runs on the listener thread and swaps the reference that ApplyTransformations reads
            // on the main thread.
            returnedSuitData = JsonUtility.FromJson<SuitDataSerializable>(response);

            // Any successfully parsed reply turns syncing on, so the first reply starts it and a
            // later one restores it after a timeout.
            syncWithClient = true;
            mainThreadSyncEvent.Set();
        }

        protected override void OnDestroy()
        {
            // Closing the shared socket ends the pending Receive before both looping threads are
            // aborted.
            client.Close();
            threadListener?.Abort();
            threadMaintainer?.Abort();
        }
    }
}
