/*
 * Debug-line drawing helpers: circles and arcs built from short segments around an axis, axis
 * tripods, closed polygons, and a dashed line whose dashes crawl over time. Every shape goes
 * through Debug.DrawLine, so it is visible only where debug lines are shown. Calls without a
 * duration last a single frame, so callers redraw each frame.
 */
using UnityEngine;

namespace Jalvorix {
    public static class Draw {

        /// <summary>
        /// Draws a ring of radius around pos, in the plane perpendicular to axis.
        /// LookRotation(axis) turns Vector3.up into a starting spoke on that plane, and the spoke
        /// is then rotated about axis.
        /// </summary>
        public static void Circle(Vector3 pos, Vector3 axis, float radius, Color color, int count = 24) {
            if (radius == 0 || float.IsNaN(pos.x) || float.IsNaN(axis.x))
                return;

            axis.Normalize();

            Vector3 prevpos = pos + Quaternion.LookRotation(axis) * Vector3.up * radius;
            if (count < 3) count = 3;
            for (int i = 0; i < count; i++) {
                // The angle step is 360/(count-1), so i = count-1 reaches 360 and closes the ring.
                // With count 24 that gives 23 segments of about 15.65 degrees, and the i = 0
                // segment has zero length.
                Vector3 pos2 = pos + Quaternion.LookRotation(axis) * Quaternion.Euler(0f, 0f, 360f / (count - 1) * i) * Vector3.up * radius;
                Debug.DrawLine(prevpos, pos2, color);
                prevpos = pos2;
            }
        }

        /// <summary>
        /// Same stepping as Circle, but it sweeps arc degrees instead of 360. secondaxis is the
        /// LookRotation up hint that fixes where the sweep starts. There is no zero-radius or NaN
        /// guard here.
        /// </summary>
        public static void Arc(Vector3 pos, Vector3 axis, Vector3 secondaxis, float radius, float arc, Color color, int count = 12) {
            Vector3 prevpos = pos + Quaternion.LookRotation(axis, secondaxis) * Vector3.up * radius;
            if (count < 3) count = 3;
            for (int i = 0; i < count; i++) {
                Vector3 pos2 = pos + Quaternion.LookRotation(axis, secondaxis) * Quaternion.Euler(0f, 0f, arc / (count - 1) * i) * Vector3.up * radius;
                Debug.DrawLine(prevpos, pos2, color);
                prevpos = pos2;
            }
        }

        public static void AxisOnTransform(Transform trans, Color color, float duration) {
            Debug.DrawLine(trans.position, trans.position + trans.forward * .1f, color, duration);
            Debug.DrawLine(trans.position, trans.position + trans.up * .05f, color, duration);
        }

        public static void Axis(Vector3 pos, Quaternion rot, float size) {
            Debug.DrawLine(pos, pos + rot * Vector3.forward * size, Color.blue);
            Debug.DrawLine(pos, pos + rot * Vector3.up * size, Color.green);
            Debug.DrawLine(pos, pos + rot * Vector3.right * size, Color.red);
        }

        /// <summary>
        /// The fixed lengths 0.2, 0.15 and 0.1 make forward, up and right distinguishable by length
        /// as well as by their blue, green and red colours. duration keeps the lines visible for
        /// that long.
        /// </summary>
        public static void Axis(Vector3 pos, Quaternion rot, Color colorNotUsed, float duration = 0) {
            Debug.DrawLine(pos, pos + rot * Vector3.forward * .2f, Color.blue, duration);
            Debug.DrawLine(pos, pos + rot * Vector3.up * .15f, Color.green, duration);
            Debug.DrawLine(pos, pos + rot * Vector3.right * .1f, Color.red, duration);
        }

        public static void Polygon(Vector3[] points, Color color) {
            if (points.Length < 2) {
                return;
            }

            // The closing edge from the last point to the first is drawn first; with exactly two
            // points the same segment is drawn twice.
            Debug.DrawLine(points[points.Length - 1], points[0], color);
            for (int i = 0; i < points.Length - 1; i++) {
                Debug.DrawLine(points[i], points[i + 1], color);
            }
        }

        public static void LineWithAnts(Vector3 p1, Vector3 p2, Color color, float space = 0.04f, float speed = 1f) {
            // One dash per space along the line, with the length capped at 2 units. A 1-unit line
            // with space 0.04 gives 25 dashes, and any line of 2 units or more gives 50.
            // Coincident points give 0 dashes and draw nothing.
            int amount = Mathf.CeilToInt(Mathf.Min(Vector3.Distance(p1, p2), 2.0f) / space);

            float t = Time.time * speed;
            float dis = 1.0f / amount;

            for (int i = 0; i < amount; i++) {
                // mod and modHalf are a dash's start and end as 0..1 fractions along the line,
                // half a spacing apart. They are shifted by Time.time*speed, so positive speed
                // makes the dashes crawl from p1 toward p2.
                float mod =  Mathf.Repeat(t + dis * i,1);
                float modHalf = Mathf.Repeat(t + dis * i + dis / 2,1);

                // wrap around on this one.  if start position big than end position
                if (mod > modHalf) {
                    // Example: amount 4, t 0.9, i 0 gives mod 0.9 and modHalf 0.025. The dash is
                    // then drawn as 0..0.025 near p1 plus 0.9..1 near p2.
                    Debug.DrawLine(Vector3.Lerp(p1, p2, 0), Vector3.Lerp(p1, p2, modHalf), color);
                    Debug.DrawLine(Vector3.Lerp(p1, p2, mod), Vector3.Lerp(p1, p2, 1), color);
                } else {
                    Debug.DrawLine(Vector3.Lerp(p1, p2, mod), Vector3.Lerp(p1, p2, modHalf), color);
                }
            }
        }
    }
}
