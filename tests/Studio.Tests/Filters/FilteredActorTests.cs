using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Bin = Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
using static Studio.Tests.Scene;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class FilteredActorTests
    {

        static Transform Bone(string name, Transform parent, Vector3 local)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent, false);
            t.localPosition = local;
            return t;
        }

        // The treadmill filter of the live catalogue, always on, pins the hips of a live suit at
        // its set position whatever the suit's frames say.
        [Fact]
        public void LiveTreadmillFilterPinsTheHipsOfEverySuitFrame()
        {
            Player.Reset();

            var catalogue = ScriptableObject.CreateInstance<FiltersStaticList>();
            Wire(catalogue, "productionFilters", new List<FiltersStaticList.FilterSetupInfo>
            {
                new FiltersStaticList.FilterSetupInfo
                {
                    assemblyQualifiedName = typeof(TreadmillFilter).AssemblyQualifiedName, name = "Treadmill",
                    supportsLive = true, alwaysOnLive = true, useFilter = true, order = 1
                }
            });
            var filterData = ScriptableObject.CreateInstance<FilterData>();
            filterData.definedFilters = catalogue;
            var defaults = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            defaults.defaultLiveFilters = catalogue;

            var services = new GameObject("Services");
            services.SetActive(false);
            Wire(services.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { defaults });
            var receiver = services.AddComponent<SmartsuitStudioReceiver>();
            receiver.autoStart = false;
            var manager = services.AddComponent<ActorsManager>();
            manager.livePoolSize = 0;
            manager.playbackPoolSize = 0;
            manager.liveActorsData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            manager.livePlaybackData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            var live = services.AddComponent<LiveFiltersManager>();
            live.filterSource = filterData;
            Wire(live, "_filterEnabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            Wire(live, "_filterDisabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            services.SetActive(true);

            var actorGo = new GameObject("Actor");
            actorGo.SetActive(false);
            var actor = actorGo.AddComponent<SmartsuitStudioActor>();
            actor.HubID = "Ann";
            actor.autoSelect = false;
            actor.Parent = new Bin();
            manager.liveActors.Add(actor);
            var hips = Bone("Hips", actorGo.transform, new Vector3(0, 1, 0));
            Bone("Spine", hips, new Vector3(0, 0.2f, 0));
            var animator = actorGo.AddComponent<Animator>();
            animator.avatar = AvatarBuilder.BuildHumanAvatar(actorGo, new HumanDescription
            {
                human = new[] { new HumanBone { humanName = "Hips", boneName = "Hips" }, new HumanBone { humanName = "Spine", boneName = "Spine" } }
            });
            var filtered = actorGo.AddComponent<FilteredActor>();
            Wire(filtered, "commandRegistry", ScriptableObject.CreateInstance<CommandRegistry>());
            Wire(filtered, "_commandLogs", ScriptableObject.CreateInstance<StudioStringData>());
            actorGo.SetActive(true);
            Player.Tick(0.02f);
            Player.Tick(0.02f);

            Assert.IsType<TreadmillFilter>(filtered.CurrentFilters.Single());
            // Live settings are edited on the manager's copy; every actor's filter takes them.
            var treadmill = (TreadmillFilter)live.GetDummy(typeof(TreadmillFilter));
            treadmill.LockVertical = true;
            treadmill.useCOM = false;
            treadmill.position = new Vector3(1f, 0.9f, 2f);
            Player.Tick(0.02f);

            for (int k = 0; k < 5; k++)
            {
                // A hips sensor walking forward, as the suit sends it.
                var frame = new Frame("Ann", IPAddress.Loopback, 1, false, false, false, true, false, 0, new SuitDataState());
                frame.sensors[0].addr = 160;
                frame.sensors[0].quaternion = Quaternion.identity;
                frame.sensors[0].magnetometer = new Vector3(0.3f * k, 0, -1f);
                frame.sensors[0].microseconds = (uint)(1000000 + k * 600000);
                receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 0));

                Assert.Equal(new Vector3(1f, 0.9f, 2f), hips.position);
                Player.Tick(0.02f);
            }
        }
    }
}
