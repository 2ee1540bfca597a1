/*
 * Records per-sensor gyro products during preprocessing into a 23-curve table and shows them as
 * filled columns. StartPreprocessing sizes the table to one column per frame. AfterFrame then
 * fills column currentFrame while Preprocessing is set, and EndProprocessing unlocks reading;
 * until then GetColumnHeight reports 0. Curves 0–18 each hold one sensor's gyro x*y*z. Curve 19 is
 * a product of gyro z over sensors 0, 5, 9 and 10, curves 20 and 21 are a three-level step state
 * per leg, and curve 22 is a product of gyro z over up to thirteen sensors.
 */
using System;
using System.Linq;
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class MotionGraphFilter : Filter
    {
        private float[,] values;
        /// <summary>
        /// Blend factor toward red per curve and frame. Only rows 19–22 are written, so the others
        /// keep the zero every new float array starts with.
        /// </summary>
        private float[,] colors;
        [FilterParam(Title = "Multiplier")]
        public float multiplier = 1f;
        private bool processed = false;

        private Frame oldframe;
        public override void Awake()
        {
            // One-column placeholders until StartPreprocessing reallocates them with TotalFrames
            // columns.
            values = new float[23, 1];
            colors = new float[23, 1];
        }

        public override int CurveCount => 23;

        public override void StartPreprocessing()
        {
            base.StartPreprocessing();
            values = new float[23, TotalFrames];
            colors = new float[23, TotalFrames];
        }
        public override void EndProprocessing()
        {
            base.EndProprocessing();
            processed = true;
        }

        public override string GetCurveName(int i) => new string[] { "00", "01", "02", "03", "40", "80", "81", "82", "83", "20", "21", "22", "23", "24", "60", "61", "62", "63", "64", "Torso", "LeftLeg", "RightLeg", "AllZ" }[i];
        public override bool UseFilling() => true;

        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            if (processed == false)
                return 0;
            return values[index, GetFrameByRelativeTime(relativeColumn)];
        }


        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            var c = new Color(1, 1, 1, 0.5f);
            if (index == 4)c = Color.black;
            // Curves 0–3 and 20 get the left-foot colour and curves 5–8 and 21 the right; curve 4
            // is black and the rest stay translucent white.
            if (index == 20 || index < 4) c= Colors.Filter.Walk_LeftFootTrack;
            if (index == 21 || (index > 4 && index < 9)) c = Colors.Filter.Walk_RightFootTrack;

            if(processed)
                c = Color.Lerp(c, Color.red, colors[index, GetFrameByRelativeTime(relativeColumn)]);
            return c;
        }

        public override bool IsPreprocessable => true;

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);
            if (Preprocessing)
            {
                var toe = 1f;
                var heel = 1f;
                var footvalues = new float[19];
                // Sensors past frame.Size are skipped, leaving their footvalues entries and table
                // cells at 0.
                for (int i = 0; i < Mathf.Min(19, frame.Size); i++)
                {
                    var g = frame.sensors[i].gyro;
                    var combo = g.y * g.x * g.z;
                    values[i, currentFrame] = combo;

                    if (i < 11 || i == 14 || i == 15)
                        toe *= g.z;

                    footvalues[i] = combo;

                    switch (i)
                    {
                        case 0:
                        case 5:
                        case 9:
                        case 10:
                            heel *= g.z;
                            break;
                    }
                }

                values[19, currentFrame] = heel;
                colors[19, currentFrame] = 0;

                // Left leg from sensors 1–3: the result is 1 when value 3 tops value 2 and value 2
                // tops value 1, with both 2 and 3 above 0.5. It is 0.5 when only value 3 passes
                // its test, and 0 otherwise. For example 0.2, 0.6, 0.9 gives 1, and 0.7, 0.4, 0.9
                // gives 0.5.
                values[20, currentFrame] = footvalues[3] > footvalues[2] && footvalues[3] > 0.5f ? (footvalues[2] > footvalues[1] && footvalues[2] > 0.5f ? 1f : 0.5f) : 0f;
                colors[20, currentFrame] = 0;
                // The same rule for the right leg, using sensors 6–8.
                values[21, currentFrame] = footvalues[8] > footvalues[7] && footvalues[8] > 0.5f ? (footvalues[7] > footvalues[6] && footvalues[7] > 0.5f ? 1f : 0.5f) : 0f;
                colors[21, currentFrame] = 0;

                values[22, currentFrame] = toe;
                // AllZ is tinted a quarter of the way to red.
                colors[22, currentFrame] = 0.25f;
            }

            oldframe = frame;
        }
    }
}
