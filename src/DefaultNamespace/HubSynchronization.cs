/*
 * Keeps the clocks of connected hub-version-2 suits in step with Unity's real-time clock and
 * writes a text log of each streaming suit's offset every frame. LateUpdate rebuilds the log,
 * then, when not recording and the scheduled time has passed, starts a sync and reschedules it one
 * interval later. A newly added actor can pull the next sync forward. A sync stamps the first v2
 * actor, waits two seconds, then sends each streaming v2 actor its lag in milliseconds.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace DefaultNamespace
{
    public  class HubSynchronization : MonoBehaviour
    {
        [SerializeField] private BoolReference _recording = new BoolReference { constantValue = true };
        [SerializeField] private FloatReference _interval = new FloatReference { constantValue = 5f };
        [SerializeField] private DataSourceActors _actors = default;
        [SerializeField] private BoolReference _synchroniseOnNewSuit = new BoolReference { constantValue = true };
        [SerializeField] private FloatReference _newSuitSynchroniseDelay = new FloatReference{ constantValue = 2f};
        [SerializeField] private StringReference _log;
        
        private float _nextTime;
        
        void Start()
        {
            // _nextTime starts at zero, so the first sync is due one interval after start.
            _nextTime += Time.realtimeSinceStartup + _interval;
            _actors.OnAddItem += SmartsuitStudioActorAdded;
        }

        private void SmartsuitStudioActorAdded(SmartsuitStudioActorValuable item)
        {
            // This replaces the pending time even if that was sooner, so with a 2 s delay the sync
            // runs 2 s after the add.
            if (_synchroniseOnNewSuit)
                _nextTime = Time.realtimeSinceStartup + _newSuitSynchroniseDelay;
        }

        void OnDestroy()
        {
            _actors.OnAddItem -= SmartsuitStudioActorAdded;
        }
        
        void LateUpdate()
        {
            _log.Value = $"{_nextTime - Time.realtimeSinceStartup:0.0}\n";
            _actors.Data
                .Select(a => a.Actor)
                .Where(a => a.FPS > 0 && a.CurrentState.sensors.Length != 0)
                .ForeachAct(a =>
                {
                    // Example: at 10.5 s, a first sensor stamp of 10400000 µs logs offset 0.10000.
                    _log.Value += $"{a.HubID} - offset {Time.realtimeSinceStartup - (float)a.CurrentState.sensors.First().microseconds / 1000000:0.00000}\n";
                });
            
            // While recording, the schedule is not advanced, so an overdue sync runs on the first
            // frame after recording stops.
            if (_recording)
                return;

            if (Time.realtimeSinceStartup < _nextTime)
                return;

            // This is not awaited, so the next time is set while the sync is still waiting.
            StartSyncing();

            _nextTime = Time.realtimeSinceStartup + _interval;
        }

        async void StartSyncing()
        {
            Smartsuit actor = _actors.Data.Select(a => a.Actor).FirstOrDefault(a => a.HubVersion == 2);
            if (actor == null)
                return;
                
            actor.SetTimestamp((uint) (Time.realtimeSinceStartup * 1000));
            await Task.Delay(TimeSpan.FromSeconds(2));
                
            _actors.Data
                .Select(a => a.Actor)
                .Where(a => a.FPS > 0 && a.HubVersion == 2)
                .ForeachAct(SyncActors);
        }

        private static void SyncActors(Smartsuit actor)
        {
            if (actor.FPS == 0)
                return;

            // Example: 12 s gives 12000 ms, and a stamp of 11950000 µs gives 11950 ms, so diff is
            // 50; zero or negative lag sends nothing.
            var diff = Time.realtimeSinceStartup * 1000 - (float) actor.CurrentState.sensors.First().microseconds / 1000;
            if (diff > 0)
                actor.Synchronise((int) diff);
        }
    }
}
