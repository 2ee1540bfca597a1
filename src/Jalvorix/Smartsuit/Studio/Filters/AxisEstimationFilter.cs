/*
 * Turns T-pose calibration plus live sensor frames into joint rotations between pairs of suit
 * sensors, and hands them to the actor as Kalman initialization values. OnTPoseFrame only raises a
 * flag and stores the two knee axes. The next new frame finds the ten leg and arm sensors by
 * address, and then averages 150 frames of accelerometer and magnetometer readings per sensor as
 * zero references. Those averages build the estimation library, which then receives each new
 * non-preprocessing frame under the current estimationState (stepped with U). In live mode the T
 * key requests one send of every finished limb as a source and target address pair with a
 * quaternion. UpdateAlways draws knee axis gizmos and OnGUI shows the state and finished legs,
 * while all steps share state through the public flags below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DefaultNamespace;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// AxisEstimationFilter.
    /// Estimates joint axes from the sensor data, sends the resulting Kalman initialization values
    /// and visualizes the knee axes.
    /// </summary>
    public class AxisEstimationFilter : Filter
    {
        /// <summary>
        /// Filled by injection; OnTPoseFrame puts its world rotation in front of each knee bone
        /// rotation.
        /// </summary>
        [InjectFilter] private ICalibrationProvider CalibrationProvider;
        
        [FilterParam(Title = "Sample ratio", SupportsLive = true)]
        public float sampleRatio = .5f;

        /// <summary>
        /// Created only after zero measurements are averaged, when doAxisEstimation turns on, so
        /// the estimation and Kalman steps never reach it before it exists.
        /// </summary>
        private AxisEstimationLibrary axisEstimationLib;
        
        /// <summary>
        /// Turned on after zero-measurement averaging and off when a sensor is missing; while on,
        /// every new non-preprocessing frame goes to the library.
        /// </summary>
        public bool doAxisEstimation = false;
        private float leftKneeDifferenceAngle;
        private float rightKneeDifferenceAngle;

        public override bool IsPreprocessable { get; } = true;
        /// <summary>
        /// Set when at least one limb reports done and cleared when a live send consumes it, so a
        /// send request with nothing estimated is dropped.
        /// </summary>
        public bool axisEstimationDone = false;
        public bool useSelectiveData = true;
        /// <summary>
        /// Replaced by the library's result on each estimation call, so its length then follows the
        /// library; the Kalman step maps each 1-based position to a sensor pair.
        /// </summary>
        public bool[] limbsDone = new bool[4]; // (left leg + foot, right leg + foot, left arm, right arm)
        /// <summary>
        /// Set by the T key and consumed on the next new live frame, whether or not anything is
        /// sent.
        /// </summary>
        public bool sendKalmanInitialization = false;
        /// <summary>
        /// Cycled from 0 to 6 by the U key and passed to the library on each estimation call; OnGUI
        /// labels states 1 to 6.
        /// </summary>
        public int estimationState = 0;
        /// <summary>
        /// Raised by OnTPoseFrame and lowered by the next non-preprocessing AfterFrame, which then
        /// starts zero collection.
        /// </summary>
        public bool TposeStarted = false;
        /// <summary>
        /// Knee axes taken at T-pose as the calibration world rotation times the lower-leg bone
        /// rotation, applied to Vector3.forward; AfterFrame only logs them.
        /// </summary>
        public Vector3 rightKneeAxisTpose;
        public Vector3 leftKneeAxisTpose;

        /// <summary>
        /// -1 means no collection is running; a positive value is the frame at which the 150-frame
        /// zero-measurement window began.
        /// </summary>
        public int startZeroCollectionFrameNr = -1;
        /// <summary>
        /// One list per frame position (20 slots) holding raw accelerometer readings during the
        /// window; a0 holds their per-axis means at the same positions.
        /// </summary>
        private List<List<Vector3>> accZeroMeasurements = new List<List<Vector3>>();
        private List<Vector3> a0 = new List<Vector3>();
        /// <summary>
        /// Magnetometer counterpart of accZeroMeasurements; m0 holds the per-axis means.
        /// </summary>
        private List<List<Vector3>> magZeroMeasurements = new List<List<Vector3>>();
        private List<Vector3> m0 = new List<Vector3>();

        /// <summary>
        /// Last frame number handled; a repeated call with the same number does nothing.
        /// </summary>
        public int lastFrame = -1;
        /// <summary>
        /// Per-side frame positions filled by getSensorIndices, with [0] for left and [1] for
        /// right, and -1 when the address was not found.
        /// </summary>
        public int[] _ftIndex = new int[] { -1, -1 };
        public int[] _llIndex = new int[] { -1, -1 };
        public int[] _ulIndex = new int[] { -1, -1 };
        public int[] _laIndex = new int[] { -1, -1 };
        public int[] _uaIndex = new int[] { -1, -1 };
        /// <summary>
        /// Read as _index[row, side], with rows for upper leg, lower leg, foot, Ua and La, and side
        /// 0 for left and 1 for right. Each value is a position in frame.sensors, rebuilt by
        /// getSensorIndices and shared with the library.
        /// </summary>
        public int[,] _index = new int[,] {
            {-1, -1}, // UlIndex, used for calibration (estimating Axis for lowerLeg)
            {-1, -1}, // LlIndex
            {-1, -1}, // Ft, used for calibration (estimating Axis for foot)
            {-1, -1}, // Ua
            {-1, -1}  // La
        };

        /// <summary>
        /// Advances the pipeline one step per new frame: start collection after a T-pose, collect
        /// or average readings, run estimation, then send on request in live mode. The order
        /// matters: averaging creates the library that estimation uses on the same call, and
        /// estimation sets numAxis, which sizes the Kalman list.
        /// </summary>
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            // Counts the true entries of limbsDone on this call; it stays 0 when estimation did
            // not run.
            int numAxis = 0;
            if (lastFrame != currentFrame) 
            {
                lastFrame = currentFrame;
                /*_________________ CALCULATE ZERO MEASUREMENTS _________________*/
                if (TposeStarted && !CurrentlyPreprocessing) 
                {
                    // Recording the start here lets the collection block below take its first
                    // sample on this same call, since currentFrame minus the start is 0.
                    startZeroCollectionFrameNr = currentFrame;
                    Debug.Log($"Zero measurement collection started at frame: {startZeroCollectionFrameNr}");
                    TposeStarted = false;
                    getSensorIndices(ref frame); // get indices from local variable ULIndex etc. to _index array
                    // Collection and the library read all ten listed sensors, so a frame lacking
                    // one starts neither.
                    if (_index.Cast<int>().Contains(-1))
                    {
                        Debug.LogError("Axis estimation needs all ten leg and arm sensors in the frame");
                        startZeroCollectionFrameNr = -1;
                        doAxisEstimation = false;
                        return;
                    }
                    // Lists from an earlier T-pose are cleared before twenty fresh slots are made,
                    // so samples from two calibrations never mix.
                    accZeroMeasurements.Clear();
                    magZeroMeasurements.Clear();
                    a0.Clear();
                    m0.Clear();
                    for(int i = 0; i <= 19; i++)
                    {
                        accZeroMeasurements.Add(new List<Vector3>());
                        magZeroMeasurements.Add(new List<Vector3>());
                        a0.Add(new Vector3());
                        m0.Add(new Vector3());
                    }
                    // Logs each T-pose knee axis rotated by the current lower-leg sensor
                    // quaternion (row 1 of _index, left then right).
                    Debug.Log(frame.sensors[_index[1, 0]].quaternion * leftKneeAxisTpose);
                    Debug.Log(frame.sensors[_index[1, 1]].quaternion * rightKneeAxisTpose);
                }
                
                // Example: a T-pose at frame 200 collects frames 200 to 349, which is 150 calls if
                // no frame number is skipped. The first new frame at 350 or later takes the
                // averaging branch.
                if (startZeroCollectionFrameNr > 0 && currentFrame - startZeroCollectionFrameNr < 150) // (using 150 samples, can be changed)
                {
                    // Ten sensors per frame: five rows, each with a left and a right side.
                    for(int joint = 0; joint < 5; joint++)
                    {
                        for(int sensor = 0; sensor < 2; sensor++)
                        {
                            // Lists are keyed by the sensor's position in the frame, not by joint,
                            // so each of the 20 slots created above only fills when a listed
                            // sensor sits at that position.
                            accZeroMeasurements[_index[joint, sensor]].Add(frame.sensors[_index[joint, sensor]].acceleration);
                            magZeroMeasurements[_index[joint, sensor]].Add(frame.sensors[_index[joint, sensor]].magnetometer);
                        }
                    }
                }
                else if (startZeroCollectionFrameNr > 0)
                {
                    // Resetting to -1 first makes this averaging branch run once per T-pose.
                    startZeroCollectionFrameNr = -1;
                    for(int joint = 0; joint < 5; joint++)
                    {
                        for(int sensor = 0; sensor < 2; sensor++)
                        {
                            // Per-axis mean of the collected readings. Each list holds at least
                            // the start frame's sample, so Average never sees an empty list here.
                            a0[_index[joint, sensor]] = new Vector3(
                                accZeroMeasurements[_index[joint, sensor]].Average(x => x.x),
                                accZeroMeasurements[_index[joint, sensor]].Average(x => x.y),
                                accZeroMeasurements[_index[joint, sensor]].Average(x => x.z)
                            );
                            m0[_index[joint, sensor]] = new Vector3(
                                magZeroMeasurements[_index[joint, sensor]].Average(x => x.x),
                                magZeroMeasurements[_index[joint, sensor]].Average(x => x.y),
                                magZeroMeasurements[_index[joint, sensor]].Average(x => x.z)
                            );
                        }
                    }
                    Debug.Log($"Average zero measurements done! a0[0]: [{a0[1]}]");
                    // Estimation begins with the block below on this same call.
                    doAxisEstimation = true;
                    int nrSamples = 1500;
                    // The library receives the zero references indexed by frame position, the same
                    // _index table and a sample count of 1500.
                    axisEstimationLib = new AxisEstimationLibrary(a0, m0, _index, nrSamples);
                }
                
                /*_________________ AXIS ESTIMATION LIBRARY _________________*/
                if (!CurrentlyPreprocessing && doAxisEstimation)
                {
                    // Both run methods take the frame, _index and estimationState and return
                    // per-limb completion flags; useSelectiveData only picks which one runs.
                    if (useSelectiveData)
                    {
                        limbsDone = axisEstimationLib.RunAxisEstimationSelectiveData(frame, _index, estimationState);
                    }
                    else
                    {
                        limbsDone = axisEstimationLib.RunAxisEstimationAllData(frame, _index, estimationState);
                    }
                    // Progress is logged only on frame numbers divisible by 100.
                    if (currentFrame%100 == 0)
                    {
                        StringBuilder limbsDoneString = new StringBuilder();
                        limbsDoneString.Append("Limbs done: ");
                        foreach (bool limb in limbsDone)
                        {
                            limbsDoneString.Append(limb).Append(", ");
                        }
                        Debug.Log($"{limbsDoneString}");
                    }

                    foreach (bool limb in limbsDone)
                    {
                        if (limb)
                        {
                            numAxis++;
                        }
                    }
                    // One finished limb is enough to mark estimation as done, so a send can carry
                    // any subset of limbs.
                    if (numAxis >= 1)
                    {
                        axisEstimationDone = true;
                        Debug.Log($"Number of axes estimated {numAxis}");
                    }
                }


                /*_________________ KALMAN INITIALIZATION VALUES _________________*/
                if (FilteredActor.Actor.isLive)
                {
                    // Both checks consume their flag before testing the next one, and returning
                    // here skips nothing else because this is the last step of AfterFrame.
                    if (!sendKalmanInitialization) return;
                    sendKalmanInitialization = false;
                    if (!axisEstimationDone) return;
                    axisEstimationDone = false;
                    // i is the 1-based position in limbsDone and selects the sensor pair; k is the
                    // next free slot in kList. When estimation ran on this call, k ends equal to
                    // numAxis.
                    int i = 0;
                    int k = 0;
                    // Sized by numAxis from this call's estimation step.
                    InitKalmanStructs.KalmanInitSensorList kList = new InitKalmanStructs.KalmanInitSensorList(numAxis);

                    foreach (bool limb in limbsDone) // (saves the estimation quaternions in the kList)
                    {
                        i++;
                        if (limb)
                        {
                            uint sourceAddress;
                            uint targetAddress;
                            float X;
                            float Y;
                            float Z;
                            float W;
                            // Positions 1 to 4 copy one library result each, 5 and 6 chain two
                            // results, and 7 and 8 cover the arms. Any other position sends an
                            // identity rotation from address 1 to itself. q_12 stores w first,
                            // then x, y, z. Example: limbsDone {true, false, true, false} writes
                            // two entries, 1 to 2 from estimationData[0] and 1 to 3 from
                            // estimationData[2].
                            switch (i)
                            {
                                case 1:
                                    sourceAddress = 1;
                                    // sourceAddress and targetAddress are suit sensor
                                    // addresses, the same numbers getSensorIndices matches
                                    // against.
                                    targetAddress = 2; // Left Lower Leg
                                    W = (float) axisEstimationLib.estimationData[0].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[0].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[0].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[0].q_12[3];
                                    break;
                                case 2:
                                    sourceAddress = 129;
                                    targetAddress = 130; // Right Lower Leg
                                    W = (float) axisEstimationLib.estimationData[1].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[1].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[1].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[1].q_12[3];
                                    break;
                                case 3:
                                    sourceAddress = 1;
                                    targetAddress = 3; // Left foot
                                    W = (float) axisEstimationLib.estimationData[2].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[2].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[2].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[2].q_12[3];
                                    break;
                                case 4:
                                    sourceAddress = 129;
                                    targetAddress = 131; // Right foot
                                    W = (float) axisEstimationLib.estimationData[3].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[3].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[3].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[3].q_12[3];
                                    break;
                                case 5: // Left foot using lowerLeg
                                    // default(Quaternion) is all zeros; every component is then
                                    // overwritten from the library.
                                    Quaternion q_FL_from_LL = default(Quaternion);
                                    Quaternion q_TL_from_FL = default(Quaternion);
                                    q_FL_from_LL.w = (float) axisEstimationLib.estimationData[0].q_12[0];
                                    q_FL_from_LL.x = (float) axisEstimationLib.estimationData[0].q_12[1];
                                    q_FL_from_LL.y = (float) axisEstimationLib.estimationData[0].q_12[2];
                                    q_FL_from_LL.z = (float) axisEstimationLib.estimationData[0].q_12[3];

                                    q_TL_from_FL.w = (float) axisEstimationLib.estimationData[4].q_12[0];
                                    q_TL_from_FL.x = (float) axisEstimationLib.estimationData[4].q_12[1];
                                    q_TL_from_FL.y = (float) axisEstimationLib.estimationData[4].q_12[2];
                                    q_TL_from_FL.z = (float) axisEstimationLib.estimationData[4].q_12[3];

                                    // Unity applies the right operand first, so this rotates by
                                    // estimationData[0] and then by estimationData[4], giving one
                                    // rotation from address 1 to address 3.
                                    Quaternion q_TL_from_LL = q_TL_from_FL * q_FL_from_LL;

                                    sourceAddress = 1;
                                    targetAddress = 3; // Left foot
                                    W = q_TL_from_LL.w;                                    
                                    X = q_TL_from_LL.x;
                                    Y = q_TL_from_LL.y;
                                    Z = q_TL_from_LL.z;
                                    break;
                                case 6: // Right foot using lowerLeg
                                    Quaternion q_FR_from_LR = default(Quaternion); 
                                    Quaternion q_TR_from_FR = default(Quaternion);
                                    q_FR_from_LR.w = (float) axisEstimationLib.estimationData[1].q_12[0];
                                    q_FR_from_LR.x = (float) axisEstimationLib.estimationData[1].q_12[1];
                                    q_FR_from_LR.y = (float) axisEstimationLib.estimationData[1].q_12[2];
                                    q_FR_from_LR.z = (float) axisEstimationLib.estimationData[1].q_12[3];

                                    q_TR_from_FR.w = (float) axisEstimationLib.estimationData[5].q_12[0];
                                    q_TR_from_FR.x = (float) axisEstimationLib.estimationData[5].q_12[1];
                                    q_TR_from_FR.y = (float) axisEstimationLib.estimationData[5].q_12[2];
                                    q_TR_from_FR.z = (float) axisEstimationLib.estimationData[5].q_12[3];
                                    
                                    // Same chaining for the right side: estimationData[1] first,
                                    // then estimationData[5], from address 129 to 131.
                                    Quaternion q_TR_from_LR = q_TR_from_FR * q_FR_from_LR;

                                    sourceAddress = 129;
                                    targetAddress = 131; // Right foot
                                    W = q_TR_from_LR.w;
                                    X = q_TR_from_LR.x;
                                    Y = q_TR_from_LR.y;
                                    Z = q_TR_from_LR.z;
                                    break;
                                case 7:
                                    sourceAddress = 34;
                                    targetAddress = 35; // Left arm
                                    W = (float) axisEstimationLib.estimationData[6].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[6].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[6].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[6].q_12[3];
                                    break;
                                case 8:
                                    sourceAddress = 98;
                                    targetAddress = 99; // Right arm
                                    W = (float) axisEstimationLib.estimationData[7].q_12[0];
                                    X = (float) axisEstimationLib.estimationData[7].q_12[1];
                                    Y = (float) axisEstimationLib.estimationData[7].q_12[2];
                                    Z = (float) axisEstimationLib.estimationData[7].q_12[3];
                                    break;
                                default:
                                    sourceAddress = 1;
                                    // Identity quaternion (w 1, x y z 0) between the same address.
                                    targetAddress = 1; // Left Upper Leg
                                    W = 1.0f;
                                    X = 0.0f;
                                    Y = 0.0f;
                                    Z = 0.0f;
                                    break;
                            }

                            // Each true entry fills the next slot, so kList holds only finished
                            // limbs, in limbsDone order.
                            kList.sensors[k] = new InitKalmanStructs.KalmanInitSensor
                            {
                                sourceAddress = sourceAddress,
                                targetAddress = targetAddress,
                                x = X,
                                y = Y,
                                z = Z,
                                w = W
                            };
                            k++;
                        }
                    }
                    Debug.Log($"Sending the new initialization values for {k} sensor(s)");
                    // The list is handed to the actor by assignment; kList is local, so the filter
                    // keeps no reference to it.
                    FilteredActor.Actor.kalmanInit = kList;
                    // Resets the library's six per-limb flags after each send.
                    axisEstimationLib.limbsEstimated = new[] {false, false, false, false, false, false};
                }
            }
        }

        /// <summary>
        /// Gets the indices for Fl and Tl sensors in the frame.
        /// The frame is not always sorted in the same order.
        /// </summary>
        /// <param name="frame"></param>
        private void getSensorIndices(ref Frame frame)
        {
            // All five per-side arrays are reset first, so a sensor missing from this frame leaves
            // -1 instead of a stale position.
            _ulIndex = new int[] {-1, -1}; // Left SensorType, Right SensorType
            _llIndex = new int[] {-1, -1};
            _ftIndex = new int[] {-1, -1};
            _laIndex = new int[] {-1, -1};
            _uaIndex = new int[] {-1, -1};
            

            // Scans every frame position and records it under the sensor's address; if an address
            // repeats, the last position wins. Example: address 129 at position 0 and address 1 at
            // position 3 give _ulIndex = {3, 0}.
            for (var j = 0; j < frame.Size; j++)
            {
                switch (frame.sensors[j].addr)
                {
                    case 1: _ulIndex[0] = j; break;
                    case 2: _llIndex[0] = j; break;
                    case 3: _ftIndex[0] = j; break;
                    
                    // Addresses 34 and 98 go to _laIndex and 35 and 99 to _uaIndex; the Kalman
                    // step pairs 34 with 35 and 98 with 99.
                    case 34: _laIndex[0] = j; break;
                    case 35: _uaIndex[0] = j; break;
                    
                    case 129: _ulIndex[1] = j; break;
                    case 130: _llIndex[1] = j; break;
                    case 131: _ftIndex[1] = j; break;
                    
                    case 98: _laIndex[1] = j; break;
                    case 99: _uaIndex[1] = j; break;
                }
            }

            // A new table replaces _index, with Ua before La so that rows 3 and 4 keep the field's
            // layout.
            _index = new int[,] {
                {_ulIndex[0], _ulIndex[1]}, // UlIndex, used for calibration (estimating Axis for lowerLeg)
                {_llIndex[0], _llIndex[1]}, // LlIndex
                {_ftIndex[0], _ftIndex[1]}, // Ft, used for calibration (estimating Axis for foot)
                {_uaIndex[0], _uaIndex[1]}, // Ua
                {_laIndex[0], _laIndex[1]}  // La
            };
        }
        
        /// <summary>
        /// Gizmo
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private GizmoDrawer.GizmoTransform LineTransform(Vector3 start, Vector3 end)
        {
            // Builds a thin box from start to end, centred at the midpoint, with its z axis turned
            // along end minus start, stretched to the distance and 0.05 wide. Example: start
            // (0,0,0) and end (0,0,-1) give position (0,0,-0.5) and scale (0.05,0.05,1).
            float distance = Vector3.Distance(start, end);
            return new GizmoDrawer.GizmoTransform
            {
                position = (start + end) / 2f,
                rotation = Quaternion.LookRotation(end - start),
                scale = new Vector3(0.05f, 0.05f, distance)
            };
        }
        
        /// <summary>
        /// Needed to estimate the axis.
        /// </summary>
        /// <param name="tposeFrame"></param>
        protected override void OnTPoseFrame(CalibrationPoseFrame tposeFrame)
        {
            // Only raises TposeStarted and stores the knee axes; zero collection begins on the
            // next non-preprocessing AfterFrame.
            Debug.Log("OnTPoseFrame was called");
            TposeStarted = true;
            // The operands combine left to right: calibration world rotation times bone rotation,
            // then applied to forward.
            rightKneeAxisTpose = CalibrationProvider.Calibration.world * FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg).rotation * Vector3.forward;
            leftKneeAxisTpose = CalibrationProvider.Calibration.world * FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg).rotation * Vector3.forward;
            Debug.Log(FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg).rotation);
            Debug.Log(FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg).rotation);
        }
        
        /// <summary>
        /// Update
        /// </summary>
        protected override void UpdateAlways()
        {
            // Each knee gets two one-unit lines from the lower-leg bone position, so LineTransform
            // never gets a zero-length line. Blue follows the negative forward of the lower leg
            // and red that of the same-side upper leg.
            if (ShowGizmo)
            {
                Vector3 startLeft = FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg).position;
                Vector3 endLeft = startLeft - FilteredActor.Actor.Bone(HumanBodyBones.LeftLowerLeg).rotation * Vector3.forward;
                GizmoDrawer.DrawGizmo("AxisLeftKneeLowerLeg", LineTransform(startLeft, endLeft), Color.blue);

                Vector3 startRight = FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg).position;
                Vector3 endRight = startRight - FilteredActor.Actor.Bone(HumanBodyBones.RightLowerLeg).rotation * Vector3.forward;
                GizmoDrawer.DrawGizmo("AxisRightKneeLowerLeg", LineTransform(startRight, endRight), Color.blue);
                
                Quaternion upperLegRotation = FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperLeg).rotation;
                Vector3 endLeft_UL = startLeft - upperLegRotation * Vector3.forward;
                GizmoDrawer.DrawGizmo("AxisLeftKneeUpperLeg", LineTransform(startLeft, endLeft_UL), Color.red);
                
                upperLegRotation = FilteredActor.Actor.Bone(HumanBodyBones.RightUpperLeg).rotation;
                Vector3 endRight_UL = startRight - upperLegRotation * Vector3.forward;
                GizmoDrawer.DrawGizmo("AxisRightKneeUpperLeg", LineTransform(startRight, endRight_UL), Color.red);
            }

            // Gizmos draw in every mode, but key handling stops during key editing or playback.
            if (KeyState.KeyEdit || FilteredActor.Actor.isPlayback)
            {
                return;
            }

            // U steps estimationState through 0 to 6 and wraps back to 0.
            if (Input.GetKeyDown(KeyCode.U))
            {
                if (estimationState < 6)
                {
                    estimationState++;
                }
                else
                {
                    estimationState = 0;
                }
                Debug.Log($"Estimation state = {estimationState}");
            }
            // T requests a send on the next new live frame and resets the state to 0.
            if (Input.GetKeyDown(KeyCode.T))
            {
                sendKalmanInitialization = true;
                estimationState = 0;
            }
        }

        protected override void OnGUI()
        {
            // A 400 by 400 area centred horizontally, 100 pixels from the top; state 0 shows no
            // state label.
            GUILayout.BeginArea(new Rect(Screen.width/2-200, 100, 400, 400));
            
            if (estimationState == 1)
            {
                GUILayout.Label("Estimating lower left leg");
            }
            else if (estimationState == 2)
            {
                GUILayout.Label("Estimating lower right leg");
            }
            else if (estimationState == 3)
            {
                GUILayout.Label("Estimating left foot using upper leg");
            }
            else if (estimationState == 4)
            {
                GUILayout.Label("Estimating right foot using upper leg");
            }
            else if (estimationState == 5)
            {
                GUILayout.Label("Estimating left foot using lower leg");
            }
            else if (estimationState == 6)
            {
                GUILayout.Label("Estimating right foot using lower leg");
            }

            // Guards the two reads below, since limbsDone takes the library's array length after
            // the first estimation call.
            if (limbsDone.Length >= 2) // only for legs for now...
            {
                if (limbsDone[0]) // left leg done
                {
                    GUILayout.Label("Left leg done");
                }

                if (limbsDone[1]) // right leg done
                {
                    GUILayout.Label("Right leg done");
                }
            }

            GUILayout.EndArea();
        }
    }
}
