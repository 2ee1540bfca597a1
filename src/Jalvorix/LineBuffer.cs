/*
 * Holds a fixed-size point array that is drawn as one-color debug lines between neighboring
 * points.
 */
using UnityEngine;

namespace Jalvorix
{
    public class LineBuffer
    {
        public Vector3[] points;

        public Color color;

        public LineBuffer(int count, Color linecolor)
        {
            points = new Vector3[count];
            color = linecolor;
        }

        /// <summary>
        /// Segment i is drawn only when from &lt; i &lt; to, and the defaults cover every segment.
        /// A later point equal to Vector3.zero ends drawing.
        /// </summary>
        public void Draw(int from = -1, int to = 10000000)
        {
            for (var i = 0; i < points.Length - 1; i++)
                if (i > from && i < to)
                {
                    if (points[i + 1] == Vector3.zero)
                        return;

                    Debug.DrawLine(points[i], points[i + 1], color);
                }
        }
    }
}
