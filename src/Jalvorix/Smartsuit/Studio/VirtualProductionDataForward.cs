/*
 * Builds one JSON snapshot of trackers, props and faces each frame, from both live and playback
 * sources, and passes the ASCII bytes to the base class's SendData. The module start hook finds
 * the time machine that LateUpdate reads for the playback timestamp, so forwarding relies on that
 * hook having run. An item is included only if its own forward flag is set and the matching live
 * or playback global override equals 2. The Frame classes and structs copy profile data, vectors,
 * quaternions and colours into plain public fields for the serializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Jalvorix.Smartsuit.Networking;
using static SSRInfo;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;
using Valve.VR;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Root of each message: version is written as 1 by the sender, timestamp is Unity time and
    /// playbackTimestamp is the time machine's time.
    /// </summary>
    public class StudioFrame
    {
        public int version;
        public float timestamp;
        public float playbackTimestamp;
        /// <summary>
        /// Lists start empty and are filled by the sender; an empty list still serializes as [].
        /// </summary>
        public List<PropFrame> props = new List<PropFrame>();
        public List<TrackerFrame> trackers = new List<TrackerFrame>();
        public List<FaceInput> faces = new List<FaceInput>();
    }
    
    public class PropFrame
    {
        public string name;
        public string id;
        public Vector3Frame position;
        public Vector4Frame rotation;
        public bool isLive;
        public PropProfileFrame profile;

        /// <summary>
        /// Copies a prop's name, its uuid as id, its pose, its live flag and a converted profile
        /// into a new frame.
        /// </summary>
        public static PropFrame From(Prop prop)
        {
            return new PropFrame
            {
                name = prop.name,
                id = prop.uuid,
                position = prop.position,
                rotation = prop.rotation,
                isLive = prop.IsLive,
                profile = PropProfileFrame.From(prop.profile)
            };
        }
    }
    
    public class PropProfileFrame
    {
        public string name;
        public string uuid;
        public Vector3Frame dimensions;
        public Vector3Frame color;
        public ReferencePointFrame trackerOffset;
        public ReferencePointFrame pivot;
        public List<RadiusReferencePointFrame> grips;
        public VrPropType propType;
        
        public static PropProfileFrame From(PropProfile profile)
        {
            var frame = new PropProfileFrame();
            frame.name = profile.name;
            frame.uuid = profile.uuid;
            frame.dimensions = profile.dimensions;
            frame.color = profile.color;
            frame.trackerOffset = profile.trackerOffset;
            frame.pivot = profile.pivot;
            frame.propType = profile.propType;

            // A fresh list, so the frame never shares the profile's grip list; each grip is added
            // as a RadiusReferencePointFrame.
            frame.grips = new List<RadiusReferencePointFrame>();
            foreach (var grip in profile.grips)
            {
                frame.grips.Add(grip);
            }

            return frame;
        }
    }

    [Serializable]
    public struct ReferencePointFrame
    {
        public Vector3Frame position;
        public Vector3Frame rotation;

        /// <summary>
        /// Implicit, so profile reference points can be assigned straight to frame fields, as
        /// PropProfileFrame.From does.
        /// </summary>
        public static implicit operator ReferencePointFrame(PropProfile.ReferencePoint point) => new ReferencePointFrame
        {
            position = point.position,
            rotation = point.rotation,
        };
    }

    [Serializable]
    public struct RadiusReferencePointFrame
    {
        public float radius;
        public Vector3Frame position;
        public Vector3Frame rotation;

        /// <summary>
        /// Same as ReferencePointFrame, plus the grip radius.
        /// </summary>
        public static implicit operator RadiusReferencePointFrame(PropProfile.RadiusReferencePoint point) => new RadiusReferencePointFrame
        {
            radius = point.radius,
            position = point.position,
            rotation = point.rotation,
        };
    }

    public struct Vector3Frame
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Plain x, y, z fields give the serializer only the three components to write.
        /// </summary>
        public static implicit operator Vector3Frame(Vector3 vector) => new Vector3Frame(){x = vector.x,y = vector.y,z = vector.z};
        /// <summary>
        /// Maps r, g, b to x, y, z and drops alpha, so (1, 0, 0, 0.5) becomes {x:1, y:0, z:0}.
        /// </summary>
        public static implicit operator Vector3Frame(Color vector) => new Vector3Frame(){x = vector.r,y = vector.g,z = vector.b};
    }

    public struct Vector4Frame
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Keeps all four quaternion components, in x, y, z, w order.
        /// </summary>
        public static implicit operator Vector4Frame(Quaternion vector) => new Vector4Frame(){x = vector.x,y = vector.y,z = vector.z,w = vector.w};
    }

    public class TrackerFrame
    {
        public string name;
        public string connectionId;
        public Vector3Frame position;
        public Vector4Frame rotation;
        public bool isLive;
        public ETrackingResult trackingResult;
        public VRTransform.VRTrackerType trackerType;
        /// <summary>
        /// Capitalized unlike the other fields, so with default serializer settings its JSON key is
        /// RenderModelName.
        /// </summary>
        public string RenderModelName;
        public float battery;
        
        /// <summary>
        /// The tracker's id is sent in its string form under name, alongside connectionId.
        /// </summary>
        public static TrackerFrame From(SSRInfo.VRTracker tracker)
        {
            return new TrackerFrame
            {
                connectionId = tracker.connectionId,
                name = tracker.id.ToString(),
                position = tracker.position,
                rotation = tracker.rotation,
                isLive = tracker.IsLive,
                trackingResult = tracker.trackingResult,
                trackerType = tracker.trackerType,
                RenderModelName = tracker.RenderModelName,
                battery = tracker.battery,
            };
        }
    }

    public class VirtualProductionDataForward : StudioUDPForward
    {
        [SerializeField]
        private DataSourceVr liveTrackers;
        [SerializeField]
        private DataSourceVr playbackTrackers;
        [SerializeField]
        private DataSourceProp liveProps;
        [SerializeField]
        private DataSourceProp playbackProps;
        [SerializeField]
        private DataSourceActors liveActors;
        [SerializeField]
        private DataSourceActors playbackActors;
        [SerializeField]
        private FaceDataSource liveFaces;
        [SerializeField]
        private FaceDataSource playbackFaces;
        /// <summary>
        /// Global overrides read by the ShouldForward filters; an item passes only while its side's
        /// value is 2.
        /// </summary>
        [SerializeField]
        private IntVariable _liveGlobalOverride;
        [SerializeField]
        private IntVariable _playbackGlobalOverride;

        /// <summary>
        /// Set in OnModuleStarted and read on every forwarded frame for playbackTimestamp.
        /// </summary>
        private ITimeMachine _timeMachine;

        protected override void OnModuleStarted()
        {
            _timeMachine = FindObjectOfType<TimeMachine>();
        }

        private void LateUpdate()
        {
            // Nothing is built or sent while the base class's forward toggle is off.
            if (!_forward.Value) return;

            var frame = new StudioFrame
            {
                version = 1,
                timestamp = Time.time,
                playbackTimestamp = _timeMachine.Time
            };

            // Live sources are added before playback ones, so in each list live items come first.
            liveTrackers.Data.WhereAndAct(ShouldForwardTracker, d => frame.trackers.Add(TrackerFrame.From(d.Tracker)));
            playbackTrackers.Data.WhereAndAct(ShouldForwardTracker, d => frame.trackers.Add(TrackerFrame.From(d.Tracker)));
            liveProps.Data.WhereAndAct(ShouldForwardProp, d => frame.props.Add(PropFrame.From(d)));
            playbackProps.Data.WhereAndAct(ShouldForwardProp, d => frame.props.Add(PropFrame.From(d)));
            liveFaces.Data.WhereAndAct(ShouldForwardFace, f => frame.faces.Add(f.rawInput));
            playbackFaces.Data.WhereAndAct(ShouldForwardFace, f => frame.faces.Add(f.rawInput));

            // Json.NET writes the frame's public fields; ASCII encoding turns any non-ASCII
            // character, such as one in a prop name, into '?'.
            var json = JsonConvert.SerializeObject(frame);
            SendData(Encoding.ASCII.GetBytes(json));
        }

        private bool ShouldForwardProp(Prop prop)
        {
            // Example: a live prop with forward true passes only while _liveGlobalOverride is 2;
            // any other value drops it even though forward is set.
            return prop.IsLive && _liveGlobalOverride.Value == 2 && prop.forward ||
                   prop.IsPlayback && _playbackGlobalOverride.Value == 2 && prop.forward;
        }

        /// <summary>
        /// Face is written with global:: because inside Jalvorix.Smartsuit.Studio a bare Studio
        /// would resolve to that enclosing namespace.
        /// </summary>
        private bool ShouldForwardFace(global::Studio.Scripts.Definitions.Face.Face face)
        {
            return face.IsLive && _liveGlobalOverride.Value == 2 && face.forward ||
                   face.IsPlayback && _playbackGlobalOverride.Value == 2 && face.forward;
        }

        private bool ShouldForwardTracker(VRTrackerHierarchy tracker)
        {
            // An item that is both live and playback passes if either side's rule holds.
            return tracker.IsLive && _liveGlobalOverride.Value == 2 && tracker.forward ||
                   tracker.IsPlayback && _playbackGlobalOverride.Value == 2 && tracker.forward;
        }
    }
}
