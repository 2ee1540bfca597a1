/*
 * Maps one tracked face action to a blend shape: it smooths the incoming value, remaps, weights
 * and clamps it, and applies a sign rule that decides when the mapping applies. The asset class
 * holds a list of these mappings.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Face
{
    [System.Serializable]
    public class FaceActionUnit : IValuable
    {
        public string actionId;
        public string blendShape;
        public float valueWeight;

        public float pureValue;

        public float maximum;
        public float minimum;

        public float remapMin;
        public float remapMax = 1.0f;


        public BlendRule rule;

        private List<float> values = new List<float>();

        /// <summary>
        /// Values within 0.2 of zero count as 0, and the stored value is the mean of the last four
        /// inputs; e.g. inputs 0.1, 0.6, 0.6 become 0, 0.6, 0.6, giving 0.4.
        /// </summary>
        public void SetPureValue(float pureValue)
        {
            if (Mathf.Abs(pureValue) < 0.2f)
            {
                pureValue = 0.0f;
            }
            values.Add(pureValue);
            while (values.Count > 4)
            {
                values.RemoveAt(0);
            }

            this.pureValue = values.Sum() / values.Count;
        }

        public float weightedValue
        {
            // Remaps to 0..1, scales, takes the magnitude, then clamps: pure 0.3 with range 0..1
            // and weight 100 gives 30; with minimum and maximum both 0 the result is always 0.
            get => Normalized(Mathf.Abs(valueWeight * RemapedPureValue));
        }

        private float Normalized(float value)
        {
            return Mathf.Clamp(value, minimum, maximum);
        }


        private float RemapedPureValue
        {
            get => pureValue.Remap(remapMin, remapMax, 0.0f, 1.0f);
        }

        public bool Valid()
        {
            switch (rule)
            {
                case BlendRule.ALL:
                    return true;
                case BlendRule.POSITIVE:
                    return pureValue > 0.0f;
                case BlendRule.NEGATIVE:
                    return pureValue < 0.0f;
            }

            return true;
        }

        public string AsValue()
        {
            return actionId + ":" + blendShape;
        }
    }

    public enum BlendRule
    {
        ALL = 0,
        POSITIVE,
        NEGATIVE,
    }

    [CreateAssetMenu(fileName = "FaceActionUnits.Asset", menuName = "Studio/Sources/Face/Action Units", order = 10)]
    public class FaceActionUnitsDataSource : StudioDataSource<FaceActionUnit>
    {
    }
}
