/*
 * Estimates joint axes between pairs of body-worn sensors by buffering gyro samples and passing
 * them to a native library. On each frame, a RunAxisEstimation method copies the gyro and
 * acceleration of every mapped sensor into 57-slot arrays, three slots per sensor id. It then
 * appends gyro triples to the paired 3×N buffers in wAE and acts on the pair chosen by
 * estimationState. The buffer overload of RunAeOnLimb runs the native axis fit, fixes the axis
 * signs and hands the result to UpdateAxisEstimationData. That method scores the result by how
 * closely the derived rotation maps one constructor a0 vector onto the other, then keeps the
 * result, trims weak samples or starts the buffers over. Foot pairs are not solved: the other
 * overload builds them from an already estimated leg axis, so states 3–6 act only after state 1 or
 * 2 has set limbsEstimated[0] or [1].
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class AxisEstimationLibrary
    {
        /// <summary>
        /// All three DllImport declarations below share this name, so all the native functions must
        /// come from this one library.
        /// </summary>
        private const string libName = "x86_64/axisEstimationLib";

        /// <summary>
        /// Holds one 9-element array per sensor id, indexed like isMoving, and each one is passed
        /// to isThisLimbMoving for that sensor.
        /// </summary>
        public List<double[]> statsData = new List<double[]>();
        /// <summary>
        /// The six entries have a fixed order that the run methods rely on: 0 leftLeg, 1 rightLeg,
        /// 2 leftFootUpperLeg, 3 rightFootUpperLeg, 4 leftFootLowerLeg, 5 rightFootLowerLeg;
        /// limbsEstimated uses the same indices.
        /// </summary>
        public List<axisEstimationData> estimationData = new List<axisEstimationData>();

        /// <summary>
        /// Motion flag per sensor id (19 entries after ResetIsMoving);
        /// RunAxisEstimationSelectiveData refreshes it and AppendSensorData reads it at fixed ids.
        /// </summary>
        public bool[] isMoving;
        /// <summary>
        /// Gyro buffers for every limb pair. The arrays inside are shared by reference, so a copy
        /// of this struct still appends into the same storage, but a reset on a copy does not carry
        /// over.
        /// </summary>
        public gyroDataAxisEstimation wAE;

        /// <summary>
        /// One flag per estimationData entry, set by the run methods and returned to the caller; a
        /// foot pair is derived only once its leg flag (index 0 or 1) is true.
        /// </summary>
        public bool[] limbsEstimated = new bool[6];
        public bool[] feetEstimated = new bool[2];

        /// <summary>
        /// Sensor id for each [segment, side]. Side 0 is read for codes starting with 'l' and side
        /// 1 for 'r', and only rows 0–4 are read.
        /// </summary>
        public int[,] sensorIndices;

        /// <summary>
        /// Each of these holds two stacked vectors from the constructor's a0 list: elements 0–2
        /// come from the first sensor of the pair and 3–5 from the second. UpdateAxisEstimationData
        /// rotates the first half and compares it with the second.
        /// </summary>
        public double[] a0LeftLeg = new double[6];
        public double[] a0LeftFootUpperLeg = new double[6];
        public double[] a0LeftFootLowerLeg = new double[6];

        public double[] a0RightLeg = new double[6];
        public double[] a0RightFootUpperLeg = new double[6];
        public double[] a0RightFootLowerLeg = new double[6];

        public double[] a0LeftArm = new double[6];
        public double[] a0RightArm = new double[6];

        public double[] m0LeftLeg = new double[6];
        public double[] m0LeftFootUpperLeg = new double[6];
        public double[] m0LeftFootLowerLeg = new double[6];

        public double[] m0RightLeg = new double[6];
        public double[] m0RightFootUpperLeg = new double[6];
        public double[] m0RightFootLowerLeg = new double[6];

        public double[] m0LeftArm = new double[6];
        public double[] m0RightArm = new double[6];

        /// <summary>
        /// dataSize is the column capacity of every gyro buffer, so each buffer holds dataSize*3
        /// doubles; the default 1500 matches the 4500-element SizeConst used when the struct is
        /// marshalled. a0 and m0 are indexed by sensor id, so they need an entry for every id that
        /// indicesIn names.
        /// </summary>
        public AxisEstimationLibrary(List<Vector3> a0, List<Vector3> m0, int[,] indicesIn, int dataSize = 1500)
        {
            // Both reset helpers run first, so statsData and isMoving exist before the first
            // RunAxisEstimationSelectiveData call.
            ResetStats();
            ResetIsMoving();
            wAE = new gyroDataAxisEstimation(dataSize*3);
            // The order of these Adds fixes the indices used everywhere else. Only leftLeg and
            // rightLeg match a named start point in axisEstimationData, so the four foot entries
            // begin with x1 all zero.
            estimationData.Add(new axisEstimationData("leftLeg"));
            estimationData.Add(new axisEstimationData("rightLeg"));
            estimationData.Add(new axisEstimationData("leftFootUpperLeg"));
            estimationData.Add(new axisEstimationData("rightFootUpperLeg"));
            estimationData.Add(new axisEstimationData("leftFootLowerLeg"));
            estimationData.Add(new axisEstimationData("rightFootLowerLeg"));
            // The field keeps the caller's array itself rather than a copy, so later edits to
            // indicesIn change which sensors GetSensorGyro reads.
            sensorIndices = indicesIn;
            
            // Fills the first half of every pair from one sensor and the second half from the
            // other; for example, a0LeftLeg gets sensor [0,0] in slots 0–2 and [1,0] in slots 3–5.
            // Vector3's indexer returns x, y, z for j = 0, 1, 2.
            for (int j = 0; j < 3; j++)
            {
                
                a0LeftLeg[j] = a0[sensorIndices[0,0]][j];
                m0LeftLeg[j] = m0[sensorIndices[0,0]][j];

                a0RightLeg[j] = a0[sensorIndices[0,1]][j];
                m0RightLeg[j] = m0[sensorIndices[0,1]][j];

                a0LeftFootUpperLeg[j] = a0[sensorIndices[0,0]][j];
                m0LeftFootUpperLeg[j] = m0[sensorIndices[0,0]][j];

                a0RightFootUpperLeg[j] = a0[sensorIndices[0,1]][j];
                m0RightFootUpperLeg[j] = m0[sensorIndices[0,1]][j];

                a0LeftFootLowerLeg[j] = a0[sensorIndices[1,0]][j];
                m0LeftFootLowerLeg[j] = m0[sensorIndices[1,0]][j];

                a0RightFootLowerLeg[j] = a0[sensorIndices[1,1]][j];
                m0RightFootLowerLeg[j] = m0[sensorIndices[1,1]][j];

                a0LeftArm[j] = a0[sensorIndices[3,0]][j];
                m0LeftArm[j] = m0[sensorIndices[3,0]][j];

                a0RightArm[j] = a0[sensorIndices[3,1]][j];
                m0RightArm[j] = m0[sensorIndices[3,1]][j];


                // Second halves: both the FootUpperLeg and FootLowerLeg pairs take segment 2 here,
                // pairing it with segment 0 or 1 from the first half.
                a0LeftLeg[j+3] = a0[sensorIndices[1,0]][j];
                m0LeftLeg[j+3] = m0[sensorIndices[1,0]][j];

                a0LeftFootUpperLeg[j+3] = a0[sensorIndices[2,0]][j];
                m0LeftFootUpperLeg[j+3] = m0[sensorIndices[2,0]][j];

                a0LeftFootLowerLeg[j+3] = a0[sensorIndices[2,0]][j];
                m0LeftFootLowerLeg[j+3] = m0[sensorIndices[2,0]][j];

                a0RightLeg[j+3] = a0[sensorIndices[1,1]][j];
                m0RightLeg[j+3] = m0[sensorIndices[1,1]][j];

                a0RightFootUpperLeg[j+3] = a0[sensorIndices[2,1]][j];
                m0RightFootUpperLeg[j+3] = m0[sensorIndices[2,1]][j];

                a0RightFootLowerLeg[j+3] = a0[sensorIndices[2,1]][j];
                m0RightFootLowerLeg[j + 3] = m0[sensorIndices[2, 1]][j];

                a0LeftArm[j + 3] = a0[sensorIndices[4,0]][j];
                m0LeftArm[j + 3] = m0[sensorIndices[4, 0]][j];

                a0RightArm[j + 3] = a0[sensorIndices[4,1]][j];
                m0RightArm[j + 3] = m0[sensorIndices[4, 1]][j];
            }
        }
        /// <summary>
        /// Per-joint estimation state: the stored rotation in both directions as w-first
        /// quaternions, the two axis halves J1 and J2, the solver's parameter vector x1, the count
        /// of stored results, and the buffer length that RunAeOnLimb waits for.
        /// </summary>
        [Serializable]
        [StructLayout (LayoutKind.Sequential)]
        public class axisEstimationData : IEquatable<axisEstimationData>
        {
            public string jointName;
            /// <summary>
            /// Only setThisLimb increments this. UpdateAxisEstimationData treats zero as the first
            /// estimate and stores that result without comparing it to anything.
            /// </summary>
            public double times_estimated;
            public double[] q_12;
            public double[] q_21;
            public double[] J1;
            public double[] J2;
            public double[] x1;
            /// <summary>
            /// Number of buffered columns RunAeOnLimb waits for. UpdateAxisEstimationData grows it
            /// in steps of 50 from 100 and drops it back to 100 whenever the buffers are reset.
            /// </summary>
            public double nrOfSamples;
            public bool isEstimated;

            public axisEstimationData(string jointNameIn)
            {
                jointName = jointNameIn;
                times_estimated = 0;
                // Identity quaternion in w, x, y, z order, so an untouched entry maps vectors onto
                // themselves.
                q_12 = new double[] { 1, 0, 0, 0 };
                q_21 = new double[] { 1, 0, 0, 0 };
                J1 = new double[3];
                J2 = new double[3];
                // Only the exact names leftLeg, rightLeg, leftFoot and rightFoot get a non-zero
                // start point. Any other name gets four zeros, which RunAeOnLimb replaces with its
                // own start point before solving.
                if (jointName.Equals("leftLeg"))
                {
                    x1 = new double[] { Math.PI/2, 0, 0, 2*Math.PI};
                }
                else if (jointName.Equals("rightLeg"))
                {
                    x1 = new double[] { Math.PI/2, 0, 0, Math.PI};
                }
                else if (jointName.Equals("leftFoot"))
                {
                    x1 = new double[] { Math.PI/2, 0, 0.15, 2*Math.PI };
                }
                else if (jointName.Equals("rightFoot"))
                {
                    x1 = new double[] { Math.PI/2, 0, 0.15, Math.PI };
                }
                else
                {
                    x1 = new double[4];
                }
                // Starts at 100, the same value UpdateAxisEstimationData restores as
                // dataSizePreFilt.
                nrOfSamples = 100;
                isEstimated = false;
            }
            /// <summary>
            /// Equality is by jointName alone: a null other gives false, and a null jointName on
            /// this instance throws.
            /// </summary>
            public bool Equals(axisEstimationData other)
            {
                if (other == null)
                    return false;
                else
                {
                    if (this.jointName.Equals(other.jointName))
                    { return true; }
                    else
                    { return false; }
                }
                   
            }
            /// <summary>
            /// Restores the quaternions, axes, x1 and nrOfSamples but leaves times_estimated and
            /// isEstimated unchanged, so the next UpdateAxisEstimationData call still compares
            /// instead of taking the first-estimate path. For leftFoot and rightFoot, the start
            /// points here differ from the constructor's.
            /// </summary>
            public void Reset()
            {
                q_12 = new double[] { 1, 0, 0, 0 };
                q_21 = new double[] { 1, 0, 0, 0 };
                J1 = new double[3];
                J2 = new double[3];
                if (jointName.Equals("leftLeg"))
                {
                    x1 = new double[] { Math.PI / 2, 0, 0, 2 * Math.PI };
                }
                else if (jointName.Equals("rightLeg"))
                {
                    x1 = new double[] { Math.PI / 2, 0, 0, Math.PI };
                }
                else if (jointName.Equals("leftFoot"))
                {
                    x1 = new double[] { 0, 2 * Math.PI, 0.15, 2*Math.PI };
                }
                else if (jointName.Equals("rightFoot"))
                {
                    x1 = new double[] { 0, Math.PI, 0.15, Math.PI };
                }
                else
                {
                    x1 = new double[4];
                }
                nrOfSamples = 100;
                
            }
            /// <summary>
            /// Resets only x1 and keeps the stored axes and quaternions, so the solver restarts
            /// from its default point while the earlier stored rotation still supplies anglePre.
            /// </summary>
            public void ResetX()
            {
                if (jointName.Equals("leftLeg"))
                {
                    x1 = new double[] { Math.PI / 2, 0, 0, 2 * Math.PI };
                }
                else if (jointName.Equals("rightLeg"))
                {
                    x1 = new double[] { Math.PI / 2, 0, 0, Math.PI };
                }
                else if (jointName.Equals("leftFoot"))
                {
                    x1 = new double[] { 0, 2 * Math.PI, 0.15, 2 * Math.PI };
                }
                else if (jointName.Equals("rightFoot"))
                {
                    x1 = new double[] { 0, Math.PI, 0.15, Math.PI };
                }
                else
                {
                    x1 = new double[4];
                }
            }
            /// <summary>
            /// Stores the quaternions w-first and splits the six-element J into J1 (0–2) and J2
            /// (3–5). It keeps xIn by reference, so later writes into that array show up in x1.
            /// </summary>
            public void setThisLimb(Quaternion q12, Quaternion q21, double[] J, double[] xIn)
            {
                q_12 = new double[] { q12.w, q12.x, q12.y, q12.z };
                q_21 = new double[] { q21.w, q21.x, q21.y, q21.z };
                // Because these are new arrays, any other entry that borrowed the old J1 or J2
                // keeps the old values.
                J1 = new double[] { J[0], J[1], J[2] };
                J2 = new double[] { J[3], J[4], J[5] };
                x1 = xIn;
                times_estimated += 1;
            }
        }

        /// <summary>
        /// A 3×N matrix over fixed storage: size is {3, columns used}, and column k lives at
        /// data[3k]..data[3k+2]. This is the data-plus-size form handed to estimateLimbAOR4C.
        /// </summary>
        [System.Serializable]
        public struct emxArray_real_T_3x1500
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4500)]
            public double[] data;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public int[] size;
            /// <summary>
            /// dataSize counts doubles, not columns, so the capacity is dataSize/3 columns; the
            /// outer constructor passes three times the column count.
            /// </summary>
            public emxArray_real_T_3x1500(int dataSize)
            {
                data = new double[dataSize];
                size = new int[] { 3, 0};
            }
            /// <summary>
            /// Replaces size with a fresh array and leaves the data untouched. Because size becomes
            /// a new object, the reset only sticks on the struct instance it is called on, so
            /// callers that reset must hold the buffer by ref.
            /// </summary>
            public void reset()
            {
                size = new int[] { 3, 0 };
            }
            /// <summary>
            /// Appends one 3-vector as the next column: with size[1] = 2 it writes data[6..8] and
            /// sets size[1] to 3. Once data.Length/3 columns are in use, further samples are
            /// dropped without notice.
            /// </summary>
            public void AppendData(double[] dataIn)
            {
                if (size[1] < (data.Length/3))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        data[i+3*size[1]] = dataIn[i];
                    }
                    size[1]++;
                }    
            }
        }

        /// <summary>
        /// One buffer per sensor role. Pairs such as lull and llll are appended in the same calls
        /// so their column counts move together, while lft and rft each serve two foot pairs.
        /// </summary>
        [System.Serializable]
        public struct gyroDataAxisEstimation
        {
            public emxArray_real_T_3x1500 lull;
            public emxArray_real_T_3x1500 lulf;
            public emxArray_real_T_3x1500 llll;
            public emxArray_real_T_3x1500 lllf;
            public emxArray_real_T_3x1500 lft;
            public emxArray_real_T_3x1500 rull;
            public emxArray_real_T_3x1500 rulf;
            public emxArray_real_T_3x1500 rlll;
            public emxArray_real_T_3x1500 rllf;
            public emxArray_real_T_3x1500 rft;
            public emxArray_real_T_3x1500 lua;
            public emxArray_real_T_3x1500 lla;
            public emxArray_real_T_3x1500 rua;
            public emxArray_real_T_3x1500 rla;
            public gyroDataAxisEstimation(int dataSize)
            {
                lull = new emxArray_real_T_3x1500(dataSize);
                lulf = new emxArray_real_T_3x1500(dataSize);
                llll = new emxArray_real_T_3x1500(dataSize);
                lllf = new emxArray_real_T_3x1500(dataSize);
                lft = new emxArray_real_T_3x1500(dataSize);
                rull = new emxArray_real_T_3x1500(dataSize);
                rulf = new emxArray_real_T_3x1500(dataSize);
                rlll = new emxArray_real_T_3x1500(dataSize);
                rllf = new emxArray_real_T_3x1500(dataSize);
                rft = new emxArray_real_T_3x1500(dataSize);
                lua = new emxArray_real_T_3x1500(dataSize);
                lla = new emxArray_real_T_3x1500(dataSize);
                rua = new emxArray_real_T_3x1500(dataSize);
                rla = new emxArray_real_T_3x1500(dataSize);
            }
        }

        /// <summary>
        /// A three-character limb code carried as a char array. The constructor reads exactly the
        /// first three characters, so a shorter string throws.
        /// </summary>
        [System.Serializable]
        public struct cell_wrap_0
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public char[] f1;
            public cell_wrap_0(string strIn)
            {
                f1 = new char[] { strIn[0], strIn[1], strIn[2] };
            }
        }

        /// <summary>
        /// Takes one sensor's six values (acceleration, then gyro), that sensor's stats array and a
        /// gyro threshold, and returns the motion flag that is stored in isMoving.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool isThisLimbMoving(double[] sensorInput, double[] sensorStats, double gyroMotionThresh);

        /// <summary>
        /// Takes both gyro buffers as data plus size, the start point x01, and output arrays for
        /// the two 3-element axes and the final parameters; RunAeOnLimb passes the same array as
        /// x01 and xOut.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void estimateLimbAOR4C(double[] g1Data, int[] g1Size, double[] g2Data, int[] g2Size, double[] x01, double[] j12, double[] j21, double[] xOut);

        /// <summary>
        /// Takes a six-element axis pair and a six-element a0 pair and fills qOut with eight
        /// values. Callers read slots 0–3 as q12 (w, x, y, z) and slots 4–7 as q21.
        /// </summary>
        [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void getRotFromAxEst(double[] Jin, double[] a0, double[] qOut);

        /// <summary>
        /// w holds three values per sensor id, so id 5 reads w[15], w[16] and w[17]. The id comes
        /// from the sensorIndices field, not from any method parameter.
        /// </summary>
        private double[] GetSensorGyro(double[] w, int segment, int side)
        {
            int id = sensorIndices[segment, side];
            return new double[] { w[id * 3], w[id * 3 + 1], w[id * 3 + 2] };
        }

        /// <summary>
        /// Appends a gyro pair only when both of its sensors are flagged moving, so each pair's
        /// buffers gain columns together; the isMoving ids here are fixed numbers, not looked up
        /// through sensorIndices. The wAE parameter is a copy of the struct, but appends still
        /// reach the field's buffers because data and size are shared arrays.
        /// </summary>
        public void AppendSensorData(double[] w, bool[] isMoving, gyroDataAxisEstimation wAE, int estimationState)
        {
            bool leftLegMoving = isMoving[1] & isMoving[2];
            bool rightLegMoving = isMoving[16] & isMoving[17];
            bool leftUpperLegFootMoving = isMoving[1] & isMoving[3];
            bool rightUpperLegFootMoving = isMoving[16] & isMoving[18];
            bool leftLowerLegFootMoving = isMoving[2] & isMoving[3];
            bool rightLowerLegFootMoving = isMoving[17] & isMoving[18];
            bool leftArmMoving = isMoving[6] & isMoving[7];
            bool rightArmMoving = isMoving[12] & isMoving[13];

            // States 1–6 each feed one pair. State 10 feeds both legs, both UpperLegFoot pairs and
            // both arms, but not the LowerLegFoot pairs. Any other state appends nothing.
            switch (estimationState)
            {
                case (1):
                    if (leftLegMoving)
                    {
                        wAE.lull.AppendData(GetSensorGyro(w, 0, 0));
                        wAE.llll.AppendData(GetSensorGyro(w, 1, 0));
                    }
                    break;
                case (2):
                    if (rightLegMoving)
                    {
                        wAE.rull.AppendData(GetSensorGyro(w, 0, 1));
                        wAE.rlll.AppendData(GetSensorGyro(w, 1, 1));
                    }
                    break;
                // lft is shared with state 5, so switching between the two states keeps adding to
                // the same foot buffer while lulf and lllf grow separately.
                case (3):
                    if (leftUpperLegFootMoving)
                    {
                        wAE.lulf.AppendData(GetSensorGyro(w, 0, 0));
                        wAE.lft.AppendData(GetSensorGyro(w, 2, 0));
                    }
                    break;
                case (4):
                    if (rightUpperLegFootMoving)
                    {
                        wAE.rulf.AppendData(GetSensorGyro(w, 0, 1));
                        wAE.rft.AppendData(GetSensorGyro(w, 2, 1));
                    }
                    break;
                case (5):
                    if (leftLowerLegFootMoving)
                    {
                        wAE.lllf.AppendData(GetSensorGyro(w, 1, 0));
                        wAE.lft.AppendData(GetSensorGyro(w, 2, 0));
                    }
                    break;
                case (6):
                    if (rightLowerLegFootMoving)
                    {
                        wAE.rllf.AppendData(GetSensorGyro(w, 1, 1));
                        wAE.rft.AppendData(GetSensorGyro(w, 2, 1));
                    }
                    break;
                case (10):
                    if (leftLegMoving)
                    {
                        wAE.lull.AppendData(GetSensorGyro(w, 0, 0));
                        wAE.llll.AppendData(GetSensorGyro(w, 1, 0));
                    }
                    if (leftUpperLegFootMoving)
                    {
                        wAE.lulf.AppendData(GetSensorGyro(w, 0, 0));
                        wAE.lft.AppendData(GetSensorGyro(w, 2, 0));
                    }
                    if (rightLegMoving)
                    {
                        wAE.rull.AppendData(GetSensorGyro(w, 0, 1));
                        wAE.rlll.AppendData(GetSensorGyro(w, 1, 1));
                    }
                    if (rightUpperLegFootMoving)
                    {
                        wAE.rulf.AppendData(GetSensorGyro(w, 0, 1));
                        wAE.rft.AppendData(GetSensorGyro(w, 2, 1));
                    }
                    if (leftArmMoving)
                    {
                        wAE.lua.AppendData(GetSensorGyro(w, 3, 0));
                        wAE.lla.AppendData(GetSensorGyro(w, 4, 0));
                    }
                    if (rightArmMoving)
                    {
                        wAE.rua.AppendData(GetSensorGyro(w, 3, 1));
                        wAE.rla.AppendData(GetSensorGyro(w, 4, 1));
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends to every leg and foot buffer with no motion test, one column each; the arm
        /// buffers are not touched.
        /// </summary>
        public void AppendAllSensorData(double[] w, gyroDataAxisEstimation wAE)
        {
            wAE.lull.AppendData(GetSensorGyro(w, 0, 0));
            wAE.lulf.AppendData(GetSensorGyro(w, 0, 0));
            wAE.llll.AppendData(GetSensorGyro(w, 1, 0));
            wAE.lllf.AppendData(GetSensorGyro(w, 1, 0));

            wAE.rull.AppendData(GetSensorGyro(w, 0, 1));
            wAE.rulf.AppendData(GetSensorGyro(w, 0, 1));
            wAE.rlll.AppendData(GetSensorGyro(w, 1, 1));
            wAE.rllf.AppendData(GetSensorGyro(w, 1, 1));

            wAE.lft.AppendData(GetSensorGyro(w, 2, 0));
            wAE.rft.AppendData(GetSensorGyro(w, 2, 1));
        }

        /// <summary>
        /// Copies indicesOut[1] - indicesOut[0] values from arrayIn, starting at startIndexIn, into
        /// arrayOut starting at indicesOut[0]. With startIndexIn 3 and {15, 18}, it copies
        /// arrayIn[3..5] to arrayOut[15..17]; an equal or reversed range copies nothing.
        /// </summary>
        public void copyDoubleToDouble(double[] arrayIn, int startIndexIn, double[] arrayOut, int[] indicesOut)
        {
            for (int a = 0; a < (indicesOut[1]-indicesOut[0]); a++)
            {
                arrayOut[a + indicesOut[0]] = arrayIn[a + startIndexIn];
            }
        }

        /// <summary>
        /// Keeps only the columns where either buffer's gyro magnitude exceeds (nrOfSamples - 100)
        /// / 50 rad/s, and compacts both buffers to those columns in their original order so they
        /// stay paired column for column. With nrOfSamples 200 the cut is 2 rad/s; at 100 it is 0,
        /// so only columns that are all zero on both sides are removed.
        /// </summary>
        private void DiscardSamples(ref emxArray_real_T_3x1500 g1, ref emxArray_real_T_3x1500 g2, double nrOfSamples)
        {
            double discard_threshold = 1; //rad/s
            double discard_time = ((nrOfSamples - 100) / 50);


            int dataLen = g1.data.Length;
            double[] tmpData_1 = new double[dataLen];
            int[] tmpsize_1 = new int[2];
            double[] result_1 = new double[dataLen /3];
            int[] x_data_size_1 = new int[2];

            double[] result_2 = new double[dataLen / 3];
            int[] x_data_size_2 = new int[2];
            

            double thrUsed;
            int nx;
            bool[] s1_data_1;
            bool[] s2_data_1;
            int i30;
            int[] exitg1_idx_0;
            int[] exitg1_idx_1;

            // Column magnitudes: square each element, add the three values in each column, then
            // take the root, giving one value per sample in result_1 and result_2.
            b_square(g1.data, g1.size, ref tmpData_1, ref tmpsize_1);
            b_sum(tmpData_1, tmpsize_1, ref result_1, ref x_data_size_1);
            b_sqrt(ref result_1, x_data_size_1);


            b_square(g2.data, g2.size, ref tmpData_1, ref tmpsize_1);
            b_sum(tmpData_1, tmpsize_1, ref result_2, ref x_data_size_2);
            b_sqrt(ref result_2, x_data_size_2);


            thrUsed = discard_threshold * discard_time;
            nx = x_data_size_1[0] * x_data_size_1[1];
            s1_data_1 = new bool[dataLen / 3];

            for (i30 = 0; i30 < nx; i30 = i30+1)
            {
                s1_data_1[i30] = (result_1[i30] > thrUsed);
            }

            thrUsed = discard_threshold * discard_time;
            nx = x_data_size_2[0] * x_data_size_2[1];
            s2_data_1 = new bool[dataLen / 3];
            for (i30 = 0; i30 < nx; i30 = i30 + 1)
            {
                s2_data_1[i30] = (result_2[i30] > thrUsed);
            }

            exitg1_idx_0 = new int[dataLen / 3];
            exitg1_idx_1 = new int[dataLen / 3];
            // The selection loops run over g1's column count and combine both flags, so the same
            // column positions are chosen for g1 and g2.
            nx =  x_data_size_1[1]-1;

            int ii = 0;
            for (i30 = 0; i30 <= nx; i30= i30 + 1)
            {
                if (s1_data_1[i30] || s2_data_1[i30])
                {
                    ii = ii + 1;
                }
            }

            // exitg1_idx_0 holds the kept column numbers, 1-based: flags [F, T, T] give {2, 3} and
            // ii = 2.
            int i_1 = 0;
            for (i30 = 0; i30 <= nx; i30 = i30 + 1)
            {
                if (s1_data_1[i30] || s2_data_1[i30])
                {
                    exitg1_idx_0[i_1] = i30+1;
                    i_1 = i_1 + 1;
                }
            }
           

            // Gathers the kept columns into tmpData_1, then writes them back starting at column 0.
            for (i30 = 0; i30 < ii; i30 = i30 + 1)
            {
                nx = 0;
                for (int i31_1 = 0; i31_1 < 3; i31_1 = i31_1 + 1)
                {
                    tmpData_1[i31_1 + 3 * i30] = g1.data[i31_1 + g1.size[0] * (exitg1_idx_0[i30] - 1)];
                }
            }

            // Setting size[1] to ii shrinks the used length. Old columns past ii stay in data but
            // are no longer counted.
            g1.size[0] = 3;
            g1.size[1] = ii;

            for (i30 = 0; i30 < ii; i30 = i30 + 1)
            {
                nx = 0;
                for (int i31_1 = 0; i31_1 < 3; i31_1 = i31_1 + 1)
                {
                    g1.data[i31_1 + g1.size[0] * i30] = tmpData_1[i31_1 + 3 * i30];
                }
            }


            // The second pass rebuilds the same mask over g1's column count, so g2 keeps exactly
            // the column positions that g1 kept.
            nx = x_data_size_1[1] - 1;

            ii = 0;
            for (i30 = 0; i30 <= nx; i30 = i30 + 1)
            {
                if (s1_data_1[i30] || s2_data_1[i30])
                {
                    ii = ii + 1;
                }
            }

            i_1 = 0;
            for (i30 = 0; i30 <= nx; i30 = i30 + 1)
            {
                if (s1_data_1[i30] || s2_data_1[i30])
                {
                    exitg1_idx_1[i_1] = i30+1;
                    i_1 = i_1 + 1;
                }
            }


            for (i30 = 0; i30 < ii; i30 = i30 + 1)
            {
                nx = 0;
                for (int i31_1 = 0; i31_1 < 3; i31_1 = i31_1 + 1)
                {
                    tmpData_1[i31_1 + 3 * i30] = g2.data[i31_1 + g2.size[0] * (exitg1_idx_1[i30] - 1)];
                }
            }

            g2.size[0] = 3;
            g2.size[1] = ii; 
 

            for (i30 = 0; i30 < ii; i30 = i30 + 1)
            {
                nx = 0;
                for (int i31_1 = 0; i31_1 < 3; i31_1 = i31_1 + 1)
                {
                    g2.data[i31_1 + g2.size[0] * i30] = tmpData_1[i31_1 + 3 * i30];
                }
            }
        }

        /// <summary>
        /// Writes x, y and z into three consecutive slots starting at index; called with 0 and 3 to
        /// build the six-value acceleration-then-gyro buffer.
        /// </summary>
        private void Vec3Measurement2DoubleArray(Vector3 vecIn, int index, double[] vecOut)
        {
            vecOut[index] = vecIn.x;
            vecOut[index + 1] = vecIn.y;
            vecOut[index + 2] = vecIn.z;
        }

        /// <summary>
        /// Flips an axis to follow a sign convention. When |J[2]| is within 0.2 of 1, the z part is
        /// made positive; otherwise, when |J[0]| is within 0.2 of 1, the x part is made positive
        /// for codes starting with 'l' and negative for 'r'. For example, (0.1, 0, -0.95) becomes
        /// (-0.1, 0, 0.95). Any other axis, or any other first letter, is left unchanged; J is
        /// passed by ref because a flip assigns a new array.
        /// </summary>
        private void ApplyAxisDirections(ref double[] J, char[] limb)
        {
            double[] negativeOld = new double[] { -J[0], -J[1], -J[2] };

            // Check if z-axis is pointing straight along one of the principal axis
                if (Math.Abs(Math.Abs(J[2])-1) < 0.2)
                {
                    if (J[2] < 0)
                    {
                        J = negativeOld;
                    }
                }
                else if (Math.Abs(Math.Abs(J[0]) - 1) < 0.2)
                {
                
                
                    switch (limb[0])
                    {
                        case 'l':
                            if (J[0] < 0)
                                J = negativeOld;
                            break;
                        case 'r':
                            if (J[0] > 0)
                                J = negativeOld;
                            break;
                    }
                }
            
        }

        /// <summary>
        /// Scores a new axis pair J by turning it into a rotation with getRotFromAxEst, applying
        /// that rotation to the first a0 vector, and measuring the angle in degrees to the second.
        /// It returns true when the new result is under 10°, or when the stored result already was
        /// and is no worse, and false otherwise. Along the way it decides how the buffers move on:
        /// a full reset to 100 samples, or DiscardSamples plus 50 more samples before the next try.
        /// </summary>
        private bool UpdateAxisEstimationData(axisEstimationData thisLimb, ref emxArray_real_T_3x1500 g1, ref emxArray_real_T_3x1500 g2, double[] a0, double[] x1, double[] J, cell_wrap_0[] limbs)
        {
            // With these constants the reset point is 4 × 50 + 100 = 300. For example, at
            // nrOfSamples 300 the weak samples are discarded at 4 rad/s and the count becomes 350;
            // on the next try, 350 > 300 triggers a reset to 100.
            int dataSizePreFilt = 100;
            int nrOfDiscardSamples = 50;
            int nrOfEstimationSteps = 4;
            double[] q12 = new double[8];
            getRotFromAxEst(J, a0, q12);

            // Unity's Quaternion constructor takes x, y, z, w, so the w-first native output is
            // reordered; q12[4..7] give the reverse rotation.
            var thisJ = new Quaternion((float)q12[1], (float)q12[2], (float)q12[3], (float)q12[0]);
            var inverseThisJ = new Quaternion((float)q12[5], (float)q12[6], (float)q12[7], (float)q12[4]);
            // prevJ is the last stored rotation, which is the identity for an entry that was never
            // set.
            var prevJ = new Quaternion((float)thisLimb.q_12[1], (float)thisLimb.q_12[2], (float)thisLimb.q_12[3], (float)thisLimb.q_12[0]);

            
            double angleNow, anglePre;
            double angleThreshold = 10;

            var overlapLeg = new Vector3((float)a0[0], (float)a0[1], (float)a0[2]);
            var overlapFoot = new Vector3((float)a0[3], (float)a0[4], (float)a0[5]);
            // Vector3.Angle gives degrees from 0 to 180.
            angleNow = Vector3.Angle(thisJ * overlapLeg, overlapFoot);
            

            // The first result for an entry is stored whatever its angle, so every later call has
            // a previous rotation to compare against; the buffers are neither reset nor trimmed on
            // this path.
            if (thisLimb.times_estimated < 1)
            {
                thisLimb.setThisLimb(thisJ, inverseThisJ, J, x1);
                thisLimb.isEstimated = true;
                if (Math.Abs(angleNow) < angleThreshold)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            }

            // A NaN angle throws away both buffers and restarts at 100 samples without storing
            // anything.
            if(double.IsNaN(angleNow))
            {
                g1.reset();
                g2.reset();
                thisLimb.nrOfSamples = dataSizePreFilt;
                angleNow = 360;
                return false;
            }

            anglePre = Vector3.Angle(prevJ * overlapLeg, overlapFoot);
            // If the stored rotation is under 10° and no worse than the new one, the new one is
            // dropped and the stored result stands, but the buffers still move on so the next try
            // uses different data.
            if ((Math.Abs(anglePre) < angleThreshold)  && (Math.Abs(anglePre) <= Math.Abs(angleNow)))
            {
                var limbStringBuilder = new System.Text.StringBuilder();
                limbStringBuilder.Append(limbs[1].f1[0]).Append(limbs[1].f1[1]).Append(limbs[1].f1[2]).Append(", ");
                var j1_ = new Vector3((float)thisLimb.J1[0], (float)thisLimb.J1[1], (float)thisLimb.J1[2]);
                var j2_ = new Vector3((float)thisLimb.J2[0], (float)thisLimb.J2[1], (float)thisLimb.J2[2]);
                UnityEngine.Debug.Log(string.Format("Limb: {0}, " + "anglePre: {1}, " + "J12: {2}, " + "J21: {3}", limbStringBuilder, anglePre, j1_, j2_));
                if (thisLimb.nrOfSamples > nrOfEstimationSteps*nrOfDiscardSamples + dataSizePreFilt)
                {
                    g1.reset();
                    g2.reset();
                    // Only this path also resets x1, so the next solve starts from the default
                    // point.
                    thisLimb.ResetX();
                    thisLimb.nrOfSamples = dataSizePreFilt;
                }
                else
                {
                    DiscardSamples(ref g1, ref g2, thisLimb.nrOfSamples);
                    thisLimb.nrOfSamples = thisLimb.nrOfSamples + nrOfDiscardSamples;
                }
                return true;
            }
            var j121 = new Vector3((float)J[0], (float)J[1], (float)J[2]);
            var j212 = new Vector3((float)J[3], (float)J[4], (float)J[5]);
            var limbStringBuilder1 = new System.Text.StringBuilder(); 
            limbStringBuilder1.Append(limbs[1].f1[0]).Append(limbs[1].f1[1]).Append(limbs[1].f1[2]).Append(", ");
            UnityEngine.Debug.Log(string.Format("Limb: {0}, ", limbStringBuilder1) +
                string.Format("anglePre: {0:F1}, angleNow: {1:F1}, q12: {2}, j12: {3}, j21: {4}", anglePre, angleNow, thisJ, j121, j212) +
                "a01V3: " + overlapLeg.ToString() + ", a02V3: " + overlapFoot.ToString() + ", q12*a01V3: " + (thisJ*overlapLeg).ToString() + ", " + 
                string.Format("w1Size {0}", g1.size[1]));

            // The new rotation replaces the stored one only if it scores strictly better. Below
            // 10° it also clears the buffers and returns true; otherwise the next try waits for 50
            // more samples on the same, untrimmed buffers.
            if (Math.Abs(angleNow) < Math.Abs(anglePre))
            {
                thisLimb.setThisLimb(thisJ, inverseThisJ, J, x1);
                if (Math.Abs(angleNow) < angleThreshold)
                {
                    g1.reset();
                    g2.reset();
                    thisLimb.nrOfSamples = dataSizePreFilt;
                    return true;
                }
                else
                {
                    thisLimb.nrOfSamples = thisLimb.nrOfSamples + nrOfDiscardSamples;
                }

            }
            else
            {
                
                 // When the new result is no better, the same reset-or-discard rule applies as
                 // above, but x1 is not reset here.
                 if (thisLimb.nrOfSamples > nrOfEstimationSteps * nrOfDiscardSamples + dataSizePreFilt)
                {
                    g1.reset();
                    g2.reset();
                    thisLimb.nrOfSamples = dataSizePreFilt;
                }
                else
                {
                    DiscardSamples(ref g1, ref g2, thisLimb.nrOfSamples);
                    thisLimb.nrOfSamples = thisLimb.nrOfSamples + nrOfDiscardSamples;
                }
                
            }
            // isEstimated is set even when this returns false, so it marks that a result has been
            // stored, not that the result passed the 10° test.
            thisLimb.isEstimated = true;
            return false;
        }

        /// <summary>
        /// Runs the native axis fit once g1 holds at least nrOfSamples columns; only g1's count is
        /// checked, so the pair is expected to grow together. Results whose y part is within 0.15
        /// of ±1 on either side are rejected by clearing both buffers. Accepted axes get their
        /// signs fixed by each code's first letter, are stacked as J12 then J21, and go to
        /// UpdateAxisEstimationData, whose result is returned.
        /// </summary>
        private bool RunAeOnLimb(ref emxArray_real_T_3x1500 g1, ref emxArray_real_T_3x1500 g2, cell_wrap_0[] limbs, axisEstimationData estimationDataNow, double[] a0ThisLimb)
        {
            if ((double)g1.size[1] >= estimationDataNow.nrOfSamples)
            {
                double[] J12 = new double[3];
                double[] J21 = new double[3];
                // x01 is the entry's own x1 array, not a copy, and it is also passed as xOut.
                double[] x01 = estimationDataNow.x1;
                // An all-zero x1, which is how the foot entries start, is swapped for a fixed
                // non-zero start; this new array is stored only when UpdateAxisEstimationData
                // calls setThisLimb.
                if (x01.SequenceEqual(new double[] { 0, 0, 0, 0 }))
                    {
                    //Non zero, non singular start configuration
                    x01 = new double[] { 1.3089969389957472, 0, 0, 2 * Math.PI };
                }
                estimateLimbAOR4C(g1.data, g1.size, g2.data, g2.size, x01, J12, J21, x01);
                if ((Math.Abs(Math.Abs(J12[1]) - 1) < 0.15))
                {
                    g1.reset();
                    g2.reset();
                    return false;
                }
                else if ((Math.Abs(Math.Abs(J21[1]) - 1) < 0.15))
                {
                    g1.reset();
                    g2.reset();
                    return false;
                }
                // limbs[0] sets the sign rule for the first axis and limbs[1] for the second;
                // state 2, for example, uses 'r' for both.
                ApplyAxisDirections(ref J12, limbs[0].f1);
                ApplyAxisDirections(ref J21, limbs[1].f1);
                double[] thisJ = new double[6];
                for (int o = 0; o < 6; o++)
                {
                    // Stacks J12 into 0–2 and J21 into 3–5, the layout that getRotFromAxEst and
                    // setThisLimb read.
                    thisJ[o] = (o < 3) ? J12[o] : J21[o-3];
                }
                
                return UpdateAxisEstimationData(estimationDataNow, ref g1, ref g2, a0ThisLimb, x01, thisJ, limbs);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a foot pair without the solver: the first axis comes from the leg entry and the
        /// second from getFootAxis on the foot's a0 vector, then getRotFromAxEst gives the stored
        /// rotations. It always returns true and does not touch times_estimated or isEstimated.
        /// </summary>
        private bool RunAeOnLimb(axisEstimationData estimationDataLeg, cell_wrap_0[] limbs, axisEstimationData estimationDataNow, double[] a0ThisLimb)
        {
            double[] legAxis;
            // A code whose second letter is 'u' uses the leg's J1, and any other code uses J2:
            // state 3 passes lul and gets J1, while state 5 passes lll and gets J2.
            if (limbs[0].f1[1] == 'u')
            {
                legAxis = estimationDataLeg.J1;
            }
            else
            {
                legAxis = estimationDataLeg.J2;
            }
            // Elements 3–5 of the a0 pair belong to the second sensor, the foot.
            double[] footAxis = getFootAxis(new double[] { a0ThisLimb[3], a0ThisLimb[4], a0ThisLimb[5] }, limbs[1].f1);
            double[] thisJ = new double[6];
            for (int o = 0; o < 3; o++)
            {
                thisJ[o] = legAxis[o];
                thisJ[o + 3] = footAxis[o];
            }
            double[] q12 = new double[8];
            getRotFromAxEst(thisJ, a0ThisLimb, q12);
            // Stored w-first without Unity's reordering, matching the layout used by setThisLimb.
            estimationDataNow.q_12 = new double[] { q12[0], q12[1], q12[2], q12[3] };
            estimationDataNow.q_21 = new double[] { q12[4], q12[5], q12[6], q12[7] };
            // legAxis is the leg entry's array itself, so the two entries share it until
            // setThisLimb gives the leg new arrays.
            estimationDataNow.J1 = legAxis;
            estimationDataNow.J2 = footAxis;
            return true;
        }

        public void Test_function()
        {
        }

        /// <summary>
        /// Maps estimationState to the two limb codes used for sign rules and logging. States
        /// outside 1–8, such as 10, leave both entries at their default with a null f1, so those
        /// codes must not be read for such states.
        /// </summary>
        private cell_wrap_0[] SetLimb(int estimationState)
        {
            cell_wrap_0[] limbs = new cell_wrap_0[2];

            switch (estimationState)
            {
                case (1):
                    limbs[0] = new cell_wrap_0("lul");
                    limbs[1] = new cell_wrap_0("lll");
                    break;
                case (2):
                    limbs[0] = new cell_wrap_0("rul");
                    limbs[1] = new cell_wrap_0("rll");
                    break;
                case (3):
                    limbs[0] = new cell_wrap_0("lul");
                    limbs[1] = new cell_wrap_0("lft");
                    break;
                case (4):
                    limbs[0] = new cell_wrap_0("rul");
                    limbs[1] = new cell_wrap_0("rft");
                    break;
                case (5):
                    limbs[0] = new cell_wrap_0("lll");
                    limbs[1] = new cell_wrap_0("lft");
                    break;
                case (6):
                    limbs[0] = new cell_wrap_0("rll");
                    limbs[1] = new cell_wrap_0("rft");
                    break;
                case (7):
                    limbs[0] = new cell_wrap_0("lua");
                    limbs[1] = new cell_wrap_0("lla");
                    break;
                case (8):
                    limbs[0] = new cell_wrap_0("rua");
                    limbs[1] = new cell_wrap_0("rla");
                    break;
            }
            return limbs;
        }

        /// <summary>
        /// Squares the first 3 × a_size[1] elements into y_data and sets y_size to {3, columns};
        /// y_data must be at least that long.
        /// </summary>
        private void b_square(double[] a_data, int[] a_size, ref double[] y_data, ref int[] y_size)
        {
            y_size[0] = 3;
            y_size[1] = (short)a_size[1];
            int loop_ub = 3 * (short)a_size[1];
            for (int i3 = 0; i3 < loop_ub; i3 = i3+1)
            {
                y_data[i3] = a_data[i3] * a_data[i3];
            }
        }
        /// <summary>
        /// Adds the three elements of each column, so column j yields x[3j] + x[3j+1] + x[3j+2]. An
        /// empty input gives size {1, 0} and leaves y_data untouched.
        /// </summary>
        private void b_sum(double[] x_data, int[] x_size, ref double[] y_data, ref int[] y_size)
        {
            int xpageoffset;

            if (x_size[1] == 0)
            {
                y_size[0] = 1;
                y_size[1] = 0;
            }
            else
            {
                y_size[0] = 1;
                y_size[1] = (short)x_size[1];
                for (int j = 0; j + 1 <= x_size[1]; j = j + 1)
                {
                    xpageoffset = j * 3;
                    y_data[j] = x_data[xpageoffset];
                    for (int k = 0; k < 2; k = k+1)
                    {
                        y_data[j] = y_data[j] + x_data[(xpageoffset + k) + 1];
                    }
                }
            }
        }
        /// <summary>
        /// Takes the square root in place of the first x_size[1] values, which for the 1×N sums is
        /// every value.
        /// </summary>
        private void b_sqrt(ref double[] x_data, int[] x_size)
        {
            int nx;

            nx = x_size[1];
            for (int k = 0; k + 1 <= nx; k = k+1)
            {
                x_data[k] = Math.Sqrt(x_data[k]);
            }
        }

        /// <summary>
        /// Appends 19 zeroed 9-element arrays, one per sensor id. It adds to the list rather than
        /// clearing it, so indices 0–18 keep the arrays from the first call.
        /// </summary>
        public void ResetStats()
        {
            for (int i = 0; i < 19; i++)
            {
                statsData.Add(new double[9]);
            }
        }

        /// <summary>
        /// Replaces isMoving with a fresh 19-element array, so any reference taken to the old array
        /// no longer sees updates.
        /// </summary>
        public void ResetIsMoving()
        {
            isMoving = new bool[19];
            for (int i = 0; i < 19; i++)
            {
                isMoving[i] = false;
            }
        }

        /// <summary>
        /// Per-frame entry point that buffers every leg and foot sample without a motion test, then
        /// acts on estimationState. A leg pair (state 1 or 2) is solved once, when its first buffer
        /// reaches 500 columns, and its flag is set whether or not the solve succeeded. A foot
        /// state (3–6) derives its pair from the leg once the leg flag is set, and any other state
        /// only buffers data.
        /// </summary>
        public bool[] RunAxisEstimationAllData(Jalvorix.Smartsuit.Frame frame, int[,] sensorIndices, int estimationState)
        {
            // 57 = 19 sensor ids × 3, so each id owns slots id*3 through id*3+2.
            double[] w = new double[57];
            double[] a0 = new double[57];

            for (int i = 0; i < 57; i++)
            {
                w[i] = (double)0;
                a0[i] = (double)0;
            }

            double[] bufferIn = new double[6];
            // Only the ten sensors named in rows 0–4 are read, and every other slot stays zero.
            // The ids here come from the sensorIndices parameter while GetSensorGyro reads the
            // field, so both must name the same sensors.
            for (int o = 0; o < 5; o++)
            {
                for (int l = 0; l < 2; l++)
                {   
                    var id = sensorIndices[o, l];
                    Vec3Measurement2DoubleArray(frame.sensors[sensorIndices[o, l]].acceleration, 0, bufferIn); //acceleration
                    Vec3Measurement2DoubleArray(frame.sensors[sensorIndices[o, l]].gyro, 3, bufferIn); //gyro
                    // Gyro (bufferIn[3..5]) goes into w and acceleration (bufferIn[0..2]) into the
                    // local a0, both at this sensor's slot.
                    copyDoubleToDouble(bufferIn, 3, w, new int[2] { id * 3, id * 3 + 3 }); //This limb
                    copyDoubleToDouble(bufferIn, 0, a0, new int[2] { id * 3, id * 3 + 3 }); //This limb

                }
            }

            AppendAllSensorData(w, wAE);

            cell_wrap_0[] limbs = SetLimb(estimationState);

            int log_const = 500;

            // This 500-column gate applies on top of RunAeOnLimb's own nrOfSamples check.
            if (!limbsEstimated[0] && (estimationState == 1) && (wAE.lull.size[1] >= log_const))
            {
                // The result of RunAeOnLimb is ignored here; the flag only records that the single
                // attempt was made.
                RunAeOnLimb(ref wAE.lull, ref wAE.llll, limbs, estimationData[0], a0LeftLeg);
                limbsEstimated[0] = true;
            }
            else if (!limbsEstimated[1] && (estimationState == 2) && (wAE.rull.size[1] >= log_const))
            {
                RunAeOnLimb(ref wAE.rull, ref wAE.rlll, limbs, estimationData[1], a0RightLeg);
                limbsEstimated[1] = true;

            }
            else if (estimationState == 3)
            {

                // limbsEstimated[2] stops this foot pair from being rebuilt on later frames, even
                // if the leg is estimated again.
                if (!limbsEstimated[2] && limbsEstimated[0])
                {
                    RunAeOnLimb(estimationData[0], limbs, estimationData[2], a0LeftFootUpperLeg);
                    limbsEstimated[2] = true;
                }
            }
            else if (estimationState == 4)
            {
                if (!limbsEstimated[3] && limbsEstimated[1])
                {
                    RunAeOnLimb(estimationData[1], limbs, estimationData[3], a0RightFootUpperLeg);
                    limbsEstimated[3] = true;
                }

            }
            else if (estimationState == 5)
            {
                // Returning early here gives the same result as falling through, since nothing
                // else in this branch would run.
                if (limbsEstimated[4])
                {
                    return limbsEstimated;
                }
                else if (limbsEstimated[0])
                {
                    RunAeOnLimb(estimationData[0], limbs, estimationData[4], a0LeftFootLowerLeg);
                    limbsEstimated[4] = true;
                }
            }
            else if ((estimationState == 6) && !limbsEstimated[5] && limbsEstimated[1])
            {
                RunAeOnLimb(estimationData[1], limbs, estimationData[5], a0RightFootLowerLeg);
                limbsEstimated[5] = true;
            }
            return limbsEstimated;
        }

        /// <summary>
        /// Per-frame entry point that first refreshes each mapped sensor's motion flag through the
        /// native test, buffers only the pairs that are moving for this state, then solves or
        /// derives. Leg states re-run the solver on every call once enough samples exist and set
        /// the flag only on a true result, so an already marked leg keeps being re-solved. Foot
        /// states derive once, as in RunAxisEstimationAllData.
        /// </summary>
        public bool[] RunAxisEstimationSelectiveData(Jalvorix.Smartsuit.Frame frame, int[,] sensorIndices, int estimationState)
        {
            double[] w = new double[57];
            double[] a0 = new double[57];

            for (int i = 0; i < 57; i++)
            {
                w[i] = (double)0;
                a0[i] = (double)0;
            }

            double[] bufferIn = new double[6];
            for (int o = 0; o < 5; o++)
            {
                for (int l = 0; l < 2; l++)
                {
                    var id = sensorIndices[o, l];
                    Vec3Measurement2DoubleArray(frame.sensors[sensorIndices[o, l]].acceleration, 0, bufferIn); //acceleration
                    Vec3Measurement2DoubleArray(frame.sensors[sensorIndices[o, l]].gyro, 3, bufferIn); //gyro
                    copyDoubleToDouble(bufferIn, 3, w, new int[2] { sensorIndices[o, l] * 3, sensorIndices[o, l] * 3 + 3 }); //This limb
                    copyDoubleToDouble(bufferIn, 0, a0, new int[2] { sensorIndices[o, l] * 3, sensorIndices[o, l] * 3 + 3 }); //This limb
                    if (o == 2)
                    {
                        // 0.45 is the gyro motion threshold handed to the native test, and
                        // statsData is indexed by sensor id like isMoving.
                        isMoving[id] = isThisLimbMoving(bufferIn, statsData[id], 0.45);
                    }
                    else
                    {
                        isMoving[id] = isThisLimbMoving(bufferIn, statsData[id], 0.45);
                    }
                }
            }
            // The isMoving passed here is the field that was just updated above, so the append
            // decision uses this frame's flags.
            AppendSensorData(w, isMoving, wAE, estimationState);




            cell_wrap_0[] limbs = SetLimb(estimationState);

            if (estimationState == 1)
            {
                // The leg flag is set only on a true return; a false return leaves an earlier true
                // in place.
                if (RunAeOnLimb(ref wAE.lull, ref wAE.llll, limbs, estimationData[0], a0LeftLeg))
                {
                    limbsEstimated[0] = true;
                }
            }
            else if (estimationState == 2)
            {

                if (RunAeOnLimb(ref wAE.rull, ref wAE.rlll, limbs, estimationData[1], a0RightLeg))
                {
                    limbsEstimated[1] = true;
                }
            }
            else if (estimationState == 3)
            {
                if (!limbsEstimated[2] && limbsEstimated[0])
                {
                    RunAeOnLimb(estimationData[0], limbs, estimationData[2], a0LeftFootUpperLeg);
                    limbsEstimated[2] = true;
                }
            }
            else if (estimationState == 4)
            {
                if (!limbsEstimated[3] && limbsEstimated[1])
                {
                    RunAeOnLimb(estimationData[1], limbs, estimationData[3], a0RightFootUpperLeg);
                    limbsEstimated[3] = true;
                }
            }
            else if (estimationState == 5)
            {
                if (!limbsEstimated[4] && limbsEstimated[0])
                {
                    RunAeOnLimb(estimationData[0], limbs, estimationData[4], a0LeftFootLowerLeg);
                    limbsEstimated[4] = true;
                }

            }
            else if ((estimationState == 6) && !limbsEstimated[5] && limbsEstimated[1])
            {
                RunAeOnLimb(estimationData[1], limbs, estimationData[5], a0RightFootLowerLeg);
                limbsEstimated[5] = true;
            }
            return limbsEstimated;
        }
        /// <summary>
        /// Derives an axis perpendicular both to the foot's a0 vector and to that vector with its y
        /// part removed, normalizes it, then fixes its sign by the code's first letter. For a0Foot
        /// (0, 9.8, 1), the horizontal copy is (0, 0, 1), the cross product is (9.8, 0, 0) and the
        /// normalized axis is (1, 0, 0); with 'l' it stays, and with 'r' it becomes (-1, 0, 0). If
        /// a0Foot has no y part, the two vectors coincide, the cross product is zero, and
        /// Vector3.Normalize returns a zero vector.
        /// </summary>
        public double[] getFootAxis(double[] a0Foot, char[] thisLimb)
        {
            Vector3 v1 = new Vector3((float)a0Foot[0], (float)a0Foot[1], (float)a0Foot[2]);
            Vector3 vertical = new Vector3((float)a0Foot[0], 0.0f, (float)a0Foot[2]);
            Vector3 j2 = Vector3.Normalize(Vector3.Cross(v1, vertical));

            double[] j2d = new double[3] { j2[0], j2[1], j2[2] };
            ApplyAxisDirections(ref j2d, thisLimb);
            return j2d;
        }
    }
}
