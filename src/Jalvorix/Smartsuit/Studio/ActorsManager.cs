/*
 * Keeps two fixed pools of actors, live and playback, built from actorPrefab in Awake. Actors move
 * between a dead pooled state and an alive, named state instead of being created or destroyed.
 * ReserectLive and ReserectPlayback take the first dead pool actor, name it, add it to allActors
 * and its live or playback list, register it with the matching data source and raise an event;
 * KillAllPlaybacks and KillDeadLive undo this. Suit frames revive an actor by name when none with
 * that name is alive, and loading a recording fills the playback pool from its per-suit info.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Creates and removes new actors
    /// </summary>
    public class ActorsManager : MonoBehaviour, IActorsManager
    {
        public delegate void ActorsManagerEvent(SmartsuitStudioActor actor);
        /// <summary>
        /// Raised after a playback actor is revived, with that actor; the Died event is raised from
        /// KillAllPlaybacks.
        /// </summary>
        public event ActorsManagerEvent OnActorPlaybackReserected;
        public event ActorsManagerEvent OnActorPlaybackDied;

        /// <summary>
        /// Live counterparts, raised by ReserectLive and KillDeadLive.
        /// </summary>
        public event ActorsManagerEvent OnActorLiveReserected;
        public event ActorsManagerEvent OnActorLiveDied;

        public DataSourcePlaybackActors liveActorsData;
        public DataSourcePlaybackActors livePlaybackData;
        public TimeMachine playbackTimeMachine;

        [SerializeField]
        private DataSourceActorPort actorPorts;

        [Header("Prefabs")]
        public GameObject actorPrefab;

        [Header("Quick hack for RestAPI")]
        public StudioInputData inputData;

        /// <summary>
        /// Number of live actors created up front; once all are alive, ReserectLive returns null
        /// and later live suits get no actor.
        /// </summary>
        [Header("Pool size")]
        public int livePoolSize = 5;
        public int playbackPoolSize = 5;

        /// <summary>
        /// Set in Awake to the instance that woke last; VisibleActorsCount and other users need it
        /// assigned first.
        /// </summary>
        static public ActorsManager I;
        [HideInInspector]
        public List<SmartsuitStudioActor> livePool = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> playbackPool = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> liveActors = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> playbackActors = new List<SmartsuitStudioActor>();
        [HideInInspector]
        public List<SmartsuitStudioActor> allActors = new List<SmartsuitStudioActor>();

        /// <summary>
        /// Exact HubID match among alive live actors; null if none matches.
        /// </summary>
        public SmartsuitStudioActor GetLiveByName(string actorName)
        {
            foreach (SmartsuitStudioActor actor in liveActors)
            {
                if (actor.HubID == actorName)
                    return actor;
            }

            return null;
        }

        public SmartsuitStudioActor GetPlaybackByName(string actorName)
        {
            foreach (SmartsuitStudioActor actor in playbackActors)
            {
                if (actor.HubID == actorName)
                    return actor;
            }

            return null;
        }


        void Awake()
        {
            I = this;
            // Pools are filled once here, so changing the size fields afterwards has no effect.
            for (int i = 0; i < livePoolSize; i++)
            {
                livePool.Add(GenerateActor("LiveInPool", false));
            }
        

            for (int i = 0; i < playbackPoolSize; i++)
            {
                playbackPool.Add(GenerateActor("PlaybackInPool", true));
            }
        }

        void Start()
        {
            // Both data sources start empty before frames can revive actors through the
            // subscription below.
            liveActorsData.Clear();
            livePlaybackData.Clear();

            SmartsuitReceiver.I.OnSuitFrame += I_OnSuitFrame;
            RawPlayback.OnFileUnload += I_OnFileUnload;
        }

        /// <summary>
        /// Kills every playback actor first so the whole pool is free, then revives one per suit in
        /// RawPlayback.currentRecording. Suits beyond the pool size get no actor and are skipped.
        /// </summary>
        public void LoadPlaybackActors(RecInfo rec)
        {
            KillAllPlaybacks();
                    
            foreach (SSRInfo ssrInfo in RawPlayback.currentRecording.ssrInfo)
            {
                SmartsuitStudioActor actor = ReserectPlayback(ssrInfo.suitname);
                if (actor == null)
                    continue;
                // Recordings tagged "v0.1" get no body or IDs set; for other versions the meta
                // file's body model is preferred and the suit's own model is the fallback.
                if(RawPlayback.currentRecording.version != "v0.1")
                {
                    BodyModel metaFileBody = RawPlayback.currentMetaFile.GetBodyModelForSuit(ssrInfo.suitname);
                    if(metaFileBody != null)
                    {
                        actor.SetBody(metaFileBody.body);
                    } else
                    {
                        actor.SetBody(ssrInfo.bodyModel.body);
                    }
                    
                    actor.SetIDs( ssrInfo.sensorInfo, ssrInfo.suitIds);
                }
                
            }
            // ReserectPlayback adds entries silently, so the change is published once here after
            // all suits are added.
            livePlaybackData.NotifyChangeIfNeeded();
        }

        void OnDestroy()
        {
            RawPlayback.OnFileUnload -= I_OnFileUnload;
        }

        void I_OnFileUnload()
        {
            KillAllPlaybacks();
        }


        /// <summary>
        /// Builds one dead pooled actor. Playback copies lose their scaling and recording
        /// components and share playbackTimeMachine; live copies lose their clone, CSV export and
        /// playback components. charName becomes the placeholder HubID.
        /// </summary>
        SmartsuitStudioActor GenerateActor(string charName, bool isPlayback)
        {
            SmartsuitStudioActor actor = Instantiate(actorPrefab).GetComponentPerformance<SmartsuitStudioActor>();
            actor.gameObject.name = isPlayback ? "P_inpool" : "L_inpool";
            actor.isPlayback = isPlayback;

            //bool remove playback components in the actor
            if (actor.isPlayback)
            {
                Debug.LogError("Setting up playback character");

                Destroy(actor.GetComponentInChildrenPerformance<SmartsuitScale>());
                Destroy(actor.GetComponentInChildrenPerformance<RecorderActor>());
                actor.GetComponentInChildrenPerformance<RawPlayback>().timer = playbackTimeMachine;
            }
            else
            {
                Destroy(actor.GetComponentInChildrenPerformance<CloneActor>());
                Destroy(actor.GetComponentInChildrenPerformance<Jalvorix.Smartsuit.Studio.Research.CloneActorCSV>());
                Destroy(actor.GetComponentInChildrenPerformance<CSVexporter>());
                Destroy(actor.GetComponentInChildrenPerformance<RawPlayback>());
            }
        
            actor.HubID = charName;
            actor.autoSelect = false;
            actor.actorAlive = false;

            return actor;
        }

        /// <summary>
        /// Walks the whole playback pool, including actors that are already dead, so
        /// OnActorPlaybackDied fires once per pooled actor, and the playback data source is cleared
        /// on each pass.
        /// </summary>
        public void KillAllPlaybacks()
        {
            foreach (SmartsuitStudioActor actor in playbackPool)
            {
                actor.gameObject.name = "P_inpool";
                actor.actorAlive = false;
                actor.actorDisplay = true;
                allActors.Remove(actor);
                actor.Kill();
                playbackActors.Remove(actor);
                // The old name is read before it is overwritten so the matching port entry can be
                // removed below.
                string oldPlaybackName = actor.HubID;
                actor.HubID = "PlaybackInPool";

                if (OnActorPlaybackDied != null) OnActorPlaybackDied(actor);

                livePlaybackData.Clear();

                actorPorts.RemoveEntryIfExists(oldPlaybackName, false);


                actor.ClearChildren();
            }
        }

        /// <summary>
        /// Revives the first dead live actor under the given name, or returns null when all are
        /// alive. Duplicate names are not checked here; I_OnSuitFrame checks IsLiveAlive before
        /// calling.
        /// </summary>
        public SmartsuitStudioActor ReserectLive(string name)
        {
            Debug.Log("Reserecting live : " + name);
            foreach (SmartsuitStudioActor actor in livePool)
            {
                if (!actor.actorAlive)
                {
                    actor.gameObject.name = "L_" + name;
                    actor.actorAlive = true;
                    actor.HubID = name;
                    allActors.Add(actor);
                    liveActors.Add(actor);

                    actor.Reserect();

                    liveActorsData.AddWrapped(actor);

                    if (OnActorLiveReserected != null) OnActorLiveReserected(actor);
                    return actor;
                }
            }

            return null;
        }

        public SmartsuitStudioActor ReserectPlayback(string name)
        {
            foreach (SmartsuitStudioActor actor in playbackPool)
            {
                if (!actor.actorAlive)
                {
                    actor.gameObject.name = "P_" + name;
                    actor.actorAlive = true;
                    actor.HubID = name;
                    allActors.Add(actor);
                    playbackActors.Add(actor);

                    actor.Reserect();
          
                  // Added without notifying; callers call NotifyChangeIfNeeded afterwards, as
                  // LoadPlaybackActors and I_OnSuitFrame do.
                  livePlaybackData.AddSilent(SmartsuitStudioActorValuable.Create(actor));
                    if (OnActorPlaybackReserected != null) OnActorPlaybackReserected(actor);
                    return actor;
                }
            }

            return null;
        }

        /// <summary>
        /// Requires both the name and the alive flag, because dead pool actors can still carry an
        /// earlier HubID.
        /// </summary>
        public bool IsLiveAlive(string name)
        {
            foreach (SmartsuitStudioActor actor in livePool)
            {
                if (actor.HubID == name && actor.actorAlive)
                    return true;
            }

            return false;
        }

        public bool IsPlaybackAlive(string name)
        {
            foreach (SmartsuitStudioActor actor in playbackPool)
            {
                if (actor.HubID == name && actor.actorAlive)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Counts live and playback actors whose actorVisible is true; it reads the static I, so it
        /// needs an awake manager.
        /// </summary>
        public static int VisibleActorsCount()
        {
            int count = 0;

            foreach (SmartsuitStudioActor actor in I.liveActors)
            {
                if (actor.actorVisible) count++;
            }

            foreach (SmartsuitStudioActor actor in I.playbackActors)
            {
                if (actor.actorVisible) count++;
            }

            return count;
        }


        void Update()
        {

        }

        /// <summary>
        /// Does nothing unless the actor's TTL has gone below zero and it is still alive; the port
        /// entry is then removed using the HubID, which this method leaves unchanged.
        /// </summary>
        public void KillDeadLive(SmartsuitStudioActor actor)
        {
            if (actor.TTL < 0 && actor.actorAlive)
            {
                actor.gameObject.name = "L_inpool";
                actor.actorAlive = false;
                actor.name = "LiveInPool";
                actor.ClearChildren();
                actor.Kill();
                allActors.Remove(actor);
                liveActors.Remove(actor);

                liveActorsData.RemoveWrapped(actor);

                Debug.LogError("removing a character in the list");
                if (OnActorLiveDied != null) OnActorLiveDied(actor);

                actorPorts.RemoveEntryIfExists(actor.HubID, true);
            }
        }


        /// <summary>
        /// On each frame, if no alive actor of the frame's kind carries its name, one is revived.
        /// Live revival notifies through AddWrapped, while playback needs the explicit notify.
        /// </summary>
        void I_OnSuitFrame(ref Frame hub)
        {
            if (!(hub.state.isPlayback ? IsPlaybackAlive(hub.name) : IsLiveAlive(hub.name)))
            {
                if (hub.state.isPlayback)
                {
                    ReserectPlayback(hub.name);
                    livePlaybackData.NotifyChangeIfNeeded();
                }
                else
                {
                    ReserectLive(hub.name);
                }
            }

        }

        public int GetLiveCount()
        {

            // Recordable live actors plus recordable live gloves that have a parent; e.g. two
            // recordable suits and one parented recordable glove give 3.
            return 0 + liveActors.Count(x => x.Recordable) + inputData.LiveGloves.DataList.Count(x => x.Recordable && x.Parent != null);
        }

        public ISmartsuit GetLiveByNameGeneric(string actorName)
        {
            return GetLiveByName(actorName);
        }

        public IEnumerable<ISmartsuit> GetLiveActors()
        {
            return liveActors;
        }

        /// <summary>
        /// Position within the actor's own alive list, chosen by isLive; -1 when it is not there.
        /// </summary>
        public int GetActorIndex(SmartsuitStudioActor actor)
        {
            if (!actor.isLive)
            {
                return playbackActors.IndexOf(actor);
            }
            return liveActors.IndexOf(actor);
        }
    }
}
