/*
 * Sets a FloatVariable passed in by the caller to 0 or 1, or steps it by 0.1.
 */
using UnityEngine;

namespace Studio.Scripts.Backend
{
    public class BoolVariableFunctions
    {  
    }
    
    [CreateAssetMenu(order = 100,fileName = "FloatVariableFunctions.asset", menuName = "Studio/Backend/Variables/Float Functions")]
    public class FloatVariableFunctions : ScriptableObject
    {
        public void SetToOne(FloatVariable variable) => variable.Value = 1.0f;
        public void SetToZero(FloatVariable variable) => variable.Value = 0.0f;
        /// <summary>
        /// Steps are not clamped: three increments from 1.0 give about 1.3.
        /// </summary>
        public void IncrementZeroPointOne(FloatVariable variable) => variable.Value += 0.1f;
        public void DecrementZeroPointOne(FloatVariable variable) => variable.Value -= 0.1f;
    }
}
