using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// A struct sharing its array: copies of the buffer read and write the same positions.
    /// </summary>
    public struct PositionBuffer
    {
        public PositionBuffer(int frames)
        {
            positions = new Vector3[frames];
        }
        /// <summary>
        /// Replaces the value at position 'index'
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void Store(int index, Vector3 value)
        {
            // Unlike Add, an out-of-range index throws here rather than being ignored.
            positions[index] = value;
        }
        /// <summary>
        /// Adds the value to the existing value at position 'index'
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void Add(int index, Vector3 value)
        {
            if (index >= 0 && index < positions.Length)
            {
                positions[index] += value;
            }
        }
        /// <summary>
        /// Full position vector for integer frame value 'index'
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Vector3 Sample(int index)
        {
            return positions[Mathf.Clamp(index, 0, positions.Length - 1)];
        }
        /// <summary>
        /// Averages from index-feather to index+feather
        /// </summary>
        /// <param name="index"></param>
        /// <param name="feather"></param>
        /// <returns></returns>
        public Vector3 Sample(int index, int feather)
        {
            // Feather values of 0 or below return the single clamped sample.
            if (feather < 1)
            {
                return positions[Mathf.Clamp(index, 0, positions.Length - 1)];
            }
            Vector3 average = Vector3.zero;
            // Indices past either end are clamped, so edge frames are counted more than once; e.g.
            // index 0, feather 2 averages p0, p0, p0, p1, p2.
            for (int i = 0; i < feather * 2 + 1; i++)
            {
                average += positions[Mathf.Clamp(index - feather + i, 0, positions.Length - 1)];
            }
            return average / (float)(feather * 2 + 1);
        }
        /// <summary>
        /// Returns the fraction of 2*feather+1 steps, each compared with the sample before it, that
        /// moved more than changeThreshold; 0 means steady, 1 means every step moved.
        /// </summary>
        public float LockBlend(int index, int feather, float changeThreshold)
        {
            Vector3 previous = positions[Mathf.Clamp(index - feather - 1, 0, positions.Length - 1)];
            int stepCount = 0;
            for (int i = 0; i < feather * 2 + 1; i++)
            {
                Vector3 position = positions[Mathf.Clamp(index - feather + i, 0, positions.Length - 1)];
                if (Vector3.Distance(position, previous) > changeThreshold)
                {
                    stepCount++;
                }
                previous = position;
            }
            return ((float)stepCount) / (float)(feather * 2 + 1);
        }
        private Vector3[] positions;
    }
}
