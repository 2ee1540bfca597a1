/*
 * Per-foot gait phase detection: each accelerometer and gyroscope sample is copied into double
 * arrays and handed, together with a footStruct passed by reference, to the native
 * detectGaitPhaseWalking routine. That routine reads and rewrites the struct, so the struct
 * carries all detector state from one sample to the next. The resulting lastPhase value is rounded
 * to a Phase. Init must run before the first sample so the arrays and starting values exist, and
 * each detection call advances the state by one sample.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Jalvorix
{
    [System.Serializable]
    public struct statistics
    {
        public double cnt_a;
        public double mn_a;
        public double M2_a;
        public double a_std;
        public double cnt_g;
        public double mn_g;
        public double M2_g;
        public double g_std;
        public double cnt_p;
        public double mn_p;
        public double M2_p;
        public double p_std;
        public double cnt_a_PS;
        public double mn_a_PS;
        public double M2_a_PS;
        public double a_PS_std;
        
        /// <summary>
        /// Seeds every count with 1 and each mean and spread with a nonzero starting value, so the
        /// detector starts from preset statistics rather than all zeros.
        /// </summary>
        public void Init()
        {
            cnt_a = 1;
            mn_a = 1;
            M2_a = Mathf.Sqrt(0.0028f);
            a_std = Mathf.Sqrt(0.0028f);
            cnt_g = 1;
            mn_g = 0.5;
            M2_g = 0.2;
            g_std = 0.2;
            cnt_p = 1;
            mn_p = 0;
            M2_p = 0.05;
            p_std = 0.05;
            cnt_a_PS = 1;
            mn_a_PS = 1;
            M2_a_PS = Mathf.Sqrt(0.0028f);
            a_PS_std = Mathf.Sqrt(0.0028f);
        }
    };

    /// <summary>
    /// Field order and the SizeConst lengths define the memory layout the native routine sees, so
    /// reordering fields or changing array sizes changes what it reads and writes.
    /// </summary>
    [System.Serializable]
    public struct footStruct
    {
        public double lastPhase;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] accOld;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] gyroOld;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] rotAng;
        public statistics statistics;
        public double pitchSign;
        public double pitchRate;
        public double t_to;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public double[] q;
        public double flatCount;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public double[] preSwingSwitches;
        public double Ts;
        public double jerk_max;
        public double n_ff;
        public double t_m_ff;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] a_toe;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] jerk;

        public void Init(float deltaTime)
        {
            lastPhase = 0; 
            accOld = new double[3];
            gyroOld = new double[3];
            rotAng = new double[3];
            statistics.Init();
            pitchSign = 0;
            pitchRate = 0;
            t_to = 0;
            // The first element is 1 and the other three are 0, unlike the all-zero arrays above.
            q = new double[4] {1, 0, 0, 0};
            flatCount = 0;
            preSwingSwitches = new double[2];
            // Ts holds the sample interval passed to Init and is sent to the native routine with
            // every call.
            Ts = deltaTime;
            jerk_max = 110;
            n_ff = 0;
            t_m_ff = 0;
            a_toe = new double[3];
            jerk = new double[3];
        }

        public Phase phase
        {
            get
            {
                // Rounds the stored double to the nearest enum value, e.g. 1.6 becomes 2.
                return (Phase)Mathf.RoundToInt((float)lastPhase);
            }
        }

    }

    [System.Serializable]
    public class GaitPhase
    {   
        public footStruct fs;
        [DllImport("detectGaitPhaseWalking", EntryPoint = "detectGaitPhaseWalking")]
        public static extern void detectGaitPhaseWalking(double[] acc_new, double[] gyro_new, ref footStruct parameterStruct);

        public Phase lastPhase
        {
            get
            {
                return (Phase)Mathf.RoundToInt((float)fs.lastPhase);
            }
        }

        public void Init(float deltaTime)
        {
            fs.lastPhase = 0;
            fs.Init(deltaTime);
        }

        /// <summary>
        /// Only Ts changes, so the new interval applies from the next detection call while the rest
        /// of the state is kept.
        /// </summary>
        public void SetDeltaTime(float deltaTime)
        {
            fs.Ts = deltaTime;
        }

        public Phase DetectGaitPhaseWalking(Vector3 new_acceleration, Vector3 new_gyro)
        {
            double[] accel = new double[3];
            double[] gyro = new double[3];

            for (int i = 0; i < 3; i++)
            {
                // The Vector3 indexer yields x, y and z for 0, 1 and 2, widened from float to
                // double.
                accel[i] = new_acceleration[i];
                gyro[i] = new_gyro[i];
            }


            detectGaitPhaseWalking(accel, gyro, ref fs);

            return (Phase)Mathf.RoundToInt((float)fs.lastPhase);
        }

        /// <summary>
        /// Works like the instance method but updates a footStruct held by the caller, so several
        /// feet can be tracked without a GaitPhase object each.
        /// </summary>
        public static Phase DetectGaitPhaseWalking(ref footStruct foot, Vector3 new_acceleration, Vector3 new_gyro)
        {
            double[] accel = new double[3];
            double[] gyro = new double[3];

            for (int i = 0; i < 3; i++)
            {
                accel[i] = new_acceleration[i];
                gyro[i] = new_gyro[i];
            }

            detectGaitPhaseWalking(accel, gyro, ref foot);

            return (Phase)Mathf.RoundToInt((float)foot.lastPhase);
        }

        public bool DetectGaitPhaseChanged(Vector3 accel, Vector3 gyro)
        {
            // Read before detection, because the call overwrites fs.lastPhase; the sample is used
            // up even when this returns false.
            Phase previousPhase = lastPhase;
            return DetectGaitPhaseWalking(accel, gyro) != previousPhase;
        }
    }
}
