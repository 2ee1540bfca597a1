/*
 * Stretches this transform along x to the float property each LateUpdate, clamped to the
 * serialized range.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Properties
{
    public class PropertyScale : PropertyBehaviour
    {
        protected override PropertyType Conversion { get; } = PropertyType.Float;
        [SerializeField] 
        private float rangeMax = 9999;
        [SerializeField] 
        private float rangeMin = -9999;

        private Transform _trans;

        private void Start()
        {
            _trans = this.GetComponentPerformance<Transform>();
        }

        private void LateUpdate()
        {
            var norm = float.Parse(GetProperty());

            // For example 12000 clamps to 9999, giving localScale (9999, 1, 1); y and z stay at 1.
            norm = Mathf.Clamp(norm, rangeMin, rangeMax);

            _trans.localScale = new Vector3(norm, 1, 1);
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
