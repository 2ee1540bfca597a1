/*
 * Builds a live studio scene for filter tests and feeds it suit frames through the receiver's data
 * entry point. Start resets the player, lets the caller add scene objects, then turns the given
 * filter types into a catalogue and gives it both to the live filters manager and to the
 * default-live-filters store. It then builds a humanoid actor with a FilteredActor and ticks twice
 * before returning. Still builds one frame, and Send packs it and passes it to the receiver, so
 * tests drive the filters with frames in the suit's wire layout. Settings reaches the manager's
 * copy of a filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;
using UnityEngine.StandIn;
using Bin = Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
using static Studio.Tests.Scene;

namespace Studio.Tests.Filters
{
    // A live scene as the studio builds it: the services, one paired suit actor (hips, spine and
    // upper arms placed, the other bones at its root), and the given filters of the live
    // catalogue always on.
    class LiveRig
    {
        public SmartsuitStudioReceiver receiver;
        public LiveFiltersManager live;
        public SmartsuitStudioActor actor;
        public FilteredActor filtered;
        /// <summary>
        /// The actor's Hips bone, at local (0, 1, 0) under the actor root; tests read its world
        /// position to see what the filters did.
        /// </summary>
        public Transform hips;

        /// <summary>
        /// Same as the overload below with no scene objects added.
        /// </summary>
        public static LiveRig Start(string hub, params Type[] filterTypes) => Start(null, hub, filterTypes);

        // scene adds objects of the scene before the services and the actor start.
        public static LiveRig Start(Action scene, string hub, params Type[] filterTypes)
        {
            // The reset comes first, so the scene callback and every object below are created
            // after it.
            Player.Reset();
            scene?.Invoke();
            var rig = new LiveRig();
            var catalogue = ScriptableObject.CreateInstance<FiltersStaticList>();
            // Each type becomes one entry marked as supporting live, always on live and in use,
            // with order counting from 1 in the order passed: for two types the first gets order 1
            // and the second order 2.
            Wire(catalogue, "productionFilters", filterTypes.Select((t, i) => new FiltersStaticList.FilterSetupInfo
            {
                assemblyQualifiedName = t.AssemblyQualifiedName, name = t.Name,
                supportsLive = true, alwaysOnLive = true, useFilter = true, order = i + 1
            }).ToList());
            // One catalogue serves as the filter data's defined filters and as the store's default
            // live filters, so the manager and the store see the same entries.
            var filterData = ScriptableObject.CreateInstance<FilterData>();
            filterData.definedFilters = catalogue;
            var defaults = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            defaults.defaultLiveFilters = catalogue;

            var services = new GameObject("Services");
            // The services object stays inactive while its components are added and set up, so
            // their Awake and OnEnable run only at SetActive(true) below, with every reference
            // already assigned.
            services.SetActive(false);
            Wire(services.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { defaults });
            rig.receiver = services.AddComponent<SmartsuitStudioReceiver>();
            rig.receiver.autoStart = false;
            var manager = services.AddComponent<ActorsManager>();
            manager.livePoolSize = 0;
            manager.playbackPoolSize = 0;
            manager.liveActorsData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            manager.livePlaybackData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            rig.live = services.AddComponent<LiveFiltersManager>();
            rig.live.filterSource = filterData;
            Wire(rig.live, "_filterEnabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            Wire(rig.live, "_filterDisabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            services.SetActive(true);

            var actorGo = new GameObject("Actor");
            // The actor object also stays inactive until its bones, avatar and FilteredActor are
            // all in place.
            actorGo.SetActive(false);
            rig.actor = actorGo.AddComponent<SmartsuitStudioActor>();
            rig.actor.HubID = hub;
            rig.actor.autoSelect = false;
            rig.actor.Parent = new Bin();
            // The actor is put in the manager's live list by hand, before it is activated.
            manager.liveActors.Add(rig.actor);
            rig.hips = new GameObject("Hips").transform;
            rig.hips.SetParent(actorGo.transform, false);
            rig.hips.localPosition = new Vector3(0, 1, 0);
            var spine = new GameObject("Spine").transform;
            spine.SetParent(rig.hips, false);
            spine.localPosition = new Vector3(0, 0.2f, 0);
            // Hips at 1 m, spine 0.2 m above it, upper arms 0.3 m above the spine and 0.2 m to
            // either side, so each upper arm sits at world height 1.5 m and x of -0.2 or 0.2.
            var human = new List<HumanBone> { new HumanBone { humanName = "Hips", boneName = "Hips" }, new HumanBone { humanName = "Spine", boneName = "Spine" } };
            foreach (var (arm, x) in new[] { ("LeftUpperArm", -0.2f), ("RightUpperArm", 0.2f) })
            {
                var t = new GameObject(arm).transform;
                t.SetParent(spine, false);
                t.localPosition = new Vector3(x, 0.3f, 0);
                human.Add(new HumanBone { humanName = arm, boneName = arm });
            }
            // The rest of the humanoid (feet with their colliders), and the hands' poser, as the actor's
            // model has them.
            for (var bone = HumanBodyBones.Hips; bone < HumanBodyBones.LastBone; bone++)
            {
                // Bones placed above are skipped, so each bone name appears once in the
                // description.
                if (human.Exists(h => h.humanName == bone.ToString())) continue;
                var t = new GameObject(bone.ToString()).transform;
                t.SetParent(actorGo.transform, false);
                if (bone == HumanBodyBones.LeftFoot || bone == HumanBodyBones.RightFoot)
                    t.gameObject.AddComponent<CapsuleCollider>();
                human.Add(new HumanBone { humanName = bone.ToString(), boneName = bone.ToString() });
            }
            var hands = actorGo.AddComponent<Hands>();
            // Find with a bare name searches only the actor root's direct children, which is where
            // the loop put the hand bones.
            hands.LeftHand = actorGo.transform.Find("LeftHand");
            hands.RightHand = actorGo.transform.Find("RightHand");
            var animator = actorGo.AddComponent<Animator>();
            // The avatar is built from the full list, so every humanoid bone from Hips up to
            // LastBone maps to a transform of the same name.
            animator.avatar = AvatarBuilder.BuildHumanAvatar(actorGo, new HumanDescription { human = human.ToArray() });
            rig.filtered = actorGo.AddComponent<FilteredActor>();
            Wire(rig.filtered, "commandRegistry", ScriptableObject.CreateInstance<CommandRegistry>());
            Wire(rig.filtered, "_commandLogs", ScriptableObject.CreateInstance<StudioStringData>());
            actorGo.SetActive(true);
            // Two ticks follow activation, so tests start after the components have had two frame
            // updates.
            Player.Tick(0.02f);
            Player.Tick(0.02f);
            return rig;
        }

        // The manager's copy whose settings every actor's filter takes.
        public T Settings<T>() where T : Filter => (T)live.GetDummy(typeof(T));

        /// <summary>
        /// Single makes the calling test fail unless exactly one filter of type T is running.
        /// </summary>
        public T Filter<T>() where T : Filter => filtered.CurrentFilters.OfType<T>().Single();

        // Frame k of the suit as it arrives on the network, 10 ms after frame k - 1 (100 fps): its
        // hips sensor, raw or from the body model, then still sensors (1 g down) at the addresses given.
        public void Send(int k, Vector3 magnetometer, Quaternion hipsRotation, bool bodyModel = true, params byte[] addresses) =>
            Send(Still(k, magnetometer, hipsRotation, bodyModel, addresses));

        public Frame Still(int k, Vector3 magnetometer, Quaternion hipsRotation, bool bodyModel, byte[] addresses)
        {
            // Size is one hips sensor plus one per address: with two addresses the frame has three
            // sensors.
            var frame = new Frame(actor.HubID, IPAddress.Loopback, 1 + addresses.Length, false, false, false, bodyModel, false, 0, new SuitDataState());
            for (int s = 1; s < frame.Size; s++)
            {
                // Sensor s takes addresses[s - 1], so the loop fills sensors 1 onward and leaves
                // sensor 0 for the hips.
                frame.sensors[s].addr = addresses[s - 1];
                frame.sensors[s].quaternion = Quaternion.identity;
                frame.sensors[s].acceleration = new Vector3(0, 0, -1);
                // For k = 2 this gives 1 020 000 µs, 10 000 µs after frame 1.
                frame.sensors[s].microseconds = (uint)(1000000 + k * 10000);
            }
            // A hips sensor at 160 or above tells the studio the suit runs its body model.
            frame.sensors[0].addr = (byte)(bodyModel ? 160 : 0);
            frame.sensors[0].quaternion = hipsRotation;
            frame.sensors[0].magnetometer = magnetometer;
            // The hips share the other sensors' time, so every sensor of frame k carries one
            // timestamp.
            frame.sensors[0].microseconds = (uint)(1000000 + k * 10000);
            return frame;
        }

        /// <summary>
        /// The frame is packed and handed to the receiver with the loopback address and port 0 as
        /// its sender.
        /// </summary>
        public void Send(Frame frame) => receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 0));
    }
}
