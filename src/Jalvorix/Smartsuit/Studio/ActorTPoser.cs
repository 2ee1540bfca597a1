/*
 * Runs a timed calibration for every recordable live actor and for the live smart gloves.
 * StartAPose awaits StartPose for each enabled pose in turn. StartPose resets the zero markers,
 * raises the calibration event and starts PerformAPoseEnum, which completes a TaskCompletionSource
 * when the pose is taken or when Escape cancels it. The entry points and the coroutine share
 * countingDown, countDown and isAPose. Markers are created once in Start, so Start must run before
 * any pose or reset call.
 */
using JetBrains.Annotations;
using NorreNix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ActorTPoser : MonoBehaviour
    {
        /// <summary>
        /// Counted by the StartPose precondition; each glove is passed to ForwardCalibration once
        /// the pose is taken.
        /// </summary>
        [SerializeField]
        private DataSourceSmartGloves liveGloves;

        public CalibrationPoseDataSource _poses;
        static public ActorTPoser I;

        /// <summary>
        /// Name of the pose being run. It is set just before each StartPose call and is not cleared
        /// afterwards.
        /// </summary>
        public string Step
        {
            get;
            private set;
        }


        public float countDown = 3;
        /// <summary>
        /// Blocks a second StartAPose call. It is true from StartPose until half a second after
        /// calibration, or until Escape cancels.
        /// </summary>
        public bool countingDown = false;
        bool doKalmanInit = false;
        [SerializeField]
        private global::StudioEventCalibration _calibrationEvent;

        /// <summary>
        /// This is async void, so callers cannot await the whole sequence. Poses still run one at a
        /// time because each StartPose task is awaited. A false result stops the remaining poses
        /// and shows the error notification. That result comes either from having no recordable
        /// actors and no gloves, or from Escape.
        /// </summary>
        public async void StartAPose(float seconds = 3, bool kalmanInit = false)
        {
            if (countingDown)
                return;

            foreach (var pose in _poses)
            {
                if (pose.Use)
                {
                    Step = pose.Name;
                    if (!await StartPose(pose, seconds, kalmanInit))
                    {
                        NotificationManager.I.ShowNotification(new NotificationOptions("To do a calibration you first need to pair a Smartsuit with an Actor profile.", 2, false, null, NotificationType.INFO, false, false)
                        {
                            type = NotificationType.ERROR
                        });
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// With no recordable live actor and no gloves, returns an already-false task and changes
        /// no state. Otherwise it resets the markers, arms the countdown, starts the coroutine and
        /// returns the coroutine's task. It raises the calibration event with the recordable hub
        /// IDs right away, before the countdown runs.
        /// </summary>
        private Task<bool> StartPose(CalibrationPose pose, float seconds = 3, bool kalmanInit = false)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (ActorsManager.I.liveActors.Count(a => a.Actor.Recordable) == 0 && liveGloves.Count == 0)
            {
                tcs.SetResult(false);
                return tcs.Task;
            }
            doKalmanInit = kalmanInit;
            waitForActors.Clear();
            ResetActors(true);
            countingDown = true;
            countDown = seconds;
            isAPose = true;
            doAPose = true;
            StartCoroutine(PerformAPoseEnum(pose,tcs));

            var actorsCalibrated = new List<string>();
            foreach (var actor in ActorsManager.I.liveActors.Where(a => a.Actor.Recordable))
            {
                actorsCalibrated.Add(actor.HubID);
            }
            _calibrationEvent.Raise(new CalibrationStruct
            {
                hubIds = actorsCalibrated.ToArray(),
                pose = pose.ThePose
            });

            return tcs.Task;
        }

        /// <summary>
        /// Reassigns markers to recordable actors in list order and centres them with a zero
        /// argument. Unlike ResetActors, it does not peak or reset them.
        /// </summary>
        public void ResetPositions()
        {
            int i = 0;
            foreach (var actor in ActorsManager.I.liveActors.Where(a => a.Actor.Recordable))
            {
                markers[i].SetActor(actor, i);
                markers[i].CenterActor(0);
                i += 1;
            }
        }

        void Awake()
        {
            I = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            ReadyMarkers();
        }

        public ZeroMarker _marker;
        private ZeroMarker[] markers;
        /// <summary>
        /// Creates one marker per live pool slot, one unit apart on the x axis: with livePoolSize 3
        /// they sit at x 0, 1 and 2. All start hidden and the first is made primary.
        /// </summary>
        private void ReadyMarkers()
        {
            var actorsTotal = ActorsManager.I.liveActors.Count(a => a.Actor.Recordable);
            markers = new ZeroMarker[ActorsManager.I.livePoolSize];
            for (var i = 0; i < markers.Length; i += 1)
            {
                markers[i] = Instantiate(_marker, Vector3.right * (i), Quaternion.identity);
                markers[i].Hide();
            }
            markers[0].SetPrimary();

        }

        public bool isAPose = true;
        private bool doAPose = true;
        private class ActorRestartState
        {
            public SmartsuitStudioActor actor;
            public bool turnedOff = false;
            public bool turnedOn = false;
            public float timeStart = 0;
        }
        List<ActorRestartState> waitForActors = new List<ActorRestartState>();

        public struct CalibrationStruct
        {
            public string[] hubIds;
            public CalibrationPose.Pose pose;
        }

        /// <summary>
        /// The countdown loop decrements once per rendered frame. Holding Escape clears
        /// waitForActors and completes the task with false. After the countdown, each recordable
        /// actor is restarted, or has its Kalman filter reinitialised if kalmanInit was set. The
        /// pose is applied 1.5 seconds later.
        /// </summary>
        IEnumerator PerformAPoseEnum(CalibrationPose pose, TaskCompletionSource<bool> tcs)
        {
            countingDown = true;
            while (countDown > 0)
            {
                if (Input.GetKey(KeyCode.Escape))
                {
                    waitForActors.Clear();
                    countingDown = false;
                    countDown = 0;
                    tcs.SetResult(false);

                    yield break;

                }
                countDown -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }



            doAPose = false;

            if (isAPose)
            {
                foreach (var actor in ActorsManager.I.liveActors.Where(a => a.Actor.Recordable))
                {
                    waitForActors.Add(new ActorRestartState
                    {
                        actor = actor,
                        turnedOff = true,
                        turnedOn = false,
                        timeStart = Time.time
                    });

                    if (doKalmanInit)
                        actor.ReInitKalman(actor.kalmanInit);
                    else
                        actor.Restart();
                }
            }

            yield return new WaitForSeconds(1.5f);

            var i = 0;
            if (isAPose)
            {

                foreach (var actor in ActorsManager.I.liveActors.Where(a => a.Actor.Recordable))
                {
                    // For a T-pose, actors already running the body model use Calibrate. Every
                    // other case goes through DoCalibrationPose.
                    if (pose.ThePose == CalibrationPose.Pose.T_POSE)
                    {
                        if (actor.CurrentState.isRunningBodyModel)
                            actor.Calibrate();
                        else
                            actor.DoCalibrationPose(pose.ThePose);

                    }
                    else
                        actor.DoCalibrationPose(pose.ThePose);

                    markers[i].SetActor(actor, i);
                    markers[i].CenterActor(0.15f);
                    i += 1;
                }

                foreach (var _glove in liveGloves)
                {
                    global::Studio.Scripts.SmartGloves.Shared.SmartgloveHelper.ForwardCalibration(_glove);
                }
            }


            yield return new WaitForSeconds(0.5f);

            // countingDown drops half a second after calibration and the task completes one second
            // after that. That gap comes before the next pose in StartAPose begins.
            countingDown = false;
            yield return new WaitForSeconds(1f);

            tcs.SetResult(true);

        }

        public void Peak()
        {
            ResetActors(false);
        }

        /// <summary>
        /// Marker i follows the i-th recordable live actor, so the marker array must be at least
        /// that long; leftover markers are hidden. Actor colours are used only when more than one
        /// actor is visible. With no visible actors, marker 0 is made primary again.
        /// </summary>
        private void ResetActors(bool doReset = true)
        {
            int i = 0;
            int total = ActorsManager.VisibleActorsCount();
            ZeroMarker.useActorColor = total > 1;
            foreach (var actor in ActorsManager.I.liveActors.Where(a => a.Actor.Recordable))
            {
                markers[i].SetActor(actor, i);
                markers[i].Peak();

                if (doReset)
                    markers[i].ResetActor();

                i += 1;
            }

            for (var j = i; j < markers.Length; j += 1)
            {
                markers[j].Hide();
            }

            if (total == 0)
                markers[0].SetPrimary();
        }
    }
}
