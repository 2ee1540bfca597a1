/*
 * Records sensor overload during preprocessing only: each frame's overflow flags and largest
 * per-axis gyro and acceleration readings become two timeline curves. StartPreprocessing opens
 * collection and clears the 2G flag, EndProprocessing closes it, and Start must first size both
 * caches to TotalFrames. Any frame where peak acceleration exceeds 2.5 latches
 * detectedAbove2GAccel.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class GyroPeakFindFilter : Filter
    {
        private Vector3[] gyroCache;
        private Vector3[] accelCache;
        /// <summary>
        /// Running maximum over collected frames. No shown member resets it.
        /// </summary>
        private float peakGyro;
        private float peakAccel;

        private bool dataCollection;

        /// <summary>
        /// Latched true by AfterFrame. It is cleared in Start and at each preprocessing start.
        /// </summary>
        [FilterParam(Title ="2G+")]
        public bool detectedAbove2GAccel = false;

        protected override void Start()
        {
            base.Start();
            gyroCache = new Vector3[TotalFrames];
            accelCache = new Vector3[TotalFrames];
            detectedAbove2GAccel = false;
        }
        public override bool IsPreprocessable => true;

        public override void StartPreprocessing()
        {
            base.StartPreprocessing();
            detectedAbove2GAccel = false;
            dataCollection = true;
        }
        public override void EndProprocessing()
        {
            base.EndProprocessing();
            dataCollection = false;
            Debug.Log("Gyro peak EndProprocessing");
        }


        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            return 1f;
        }

        /// <summary>
        /// Curve 0 is gyro. Every other index maps to accel in both GetCurveName and
        /// GetColumnColor.
        /// </summary>
        public override int CurveCount => 2;
        public override bool UseFilling()
        {
            return true;
        }
        public override string GetCurveName(int i)
        {
            if (i == 0) return "Gyro";
            return "Accel";
        }

        public override Color GetCurveColor(int i)
        {
            return Color.clear;
        }
        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            if (index == 0)
            {
                Vector3 val = gyroCache[GetFrameByRelativeTime(relativeColumn)];
                return new Color(val.x, val.y, val.z, val.magnitude);
            }
            else
            {
                Vector3 val = accelCache[GetFrameByRelativeTime(relativeColumn)];
                return new Color(val.x, val.y, val.z);
            }

        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            // Outside preprocessing nothing is written, so those frames keep zero vectors.
            if (!dataCollection) { return; }

            int gcount = 0;
            int acount = 0;
            int mcount = 0;
            float gmag = 0;
            float amag = 0;
            for (var i = 0; i < frame.Size; i++)
            {
                if (frame.sensors[i].GyroOverflow)
                {
                    gcount++;
                }
                if (frame.sensors[i].AccelOverflow)
                {
                    acount++;
                }
                if (frame.sensors[i].MagneticInterference)
                {
                    mcount++;
                }


                // The largest absolute axis is used rather than the vector length.
                float gn = maxtensor(frame.sensors[i].gyro);
                float an = maxtensor(frame.sensors[i].acceleration);
                if (gn > gmag)
                {
                    gmag = gn;
                }
                if (an > amag)
                {
                    amag = an;
                }

            }

            if (gmag > peakGyro) { peakGyro = gmag; }

            bool canDetectPositon2G = amag > 2.5f;

            gyroCache[currentFrame] = new Vector3(gcount > 0 ? 1 : 0, gmag * Mathf.Rad2Deg / 2000.0f, 0);
            // y is peak acceleration minus 1 and z flags the over-2.5 condition. For example, amag
            // 3 gives (flag, 2, 1).
            accelCache[currentFrame] = new Vector3(acount > 0 ? 1 : 0, amag - 1, canDetectPositon2G ? 1 : 0);




            if (!detectedAbove2GAccel & canDetectPositon2G)
            {
                detectedAbove2GAccel = true;
            }
        }
        /// <summary>
        /// vec is a struct copy, so taking absolute values does not change the sensor data. For
        /// example, (−3,1,2) returns 3.
        /// </summary>
        private float maxtensor(Vector3 vec)
        {
            for (int i = 0; i < 3; i++)
            {
                vec[i] = Mathf.Abs(vec[i]);
            }
            if (vec.x > vec.y)
            {
                return vec.x > vec.z ? vec.x : vec.z;
            }
            else
            {
                return vec.y > vec.z ? vec.y : vec.z;
            }
        }
    }
}
