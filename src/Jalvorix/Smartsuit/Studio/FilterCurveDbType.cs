/*
 * Turns a studio curve into a database row and back. The curve's keys are flattened into float
 * pairs of time then value, and its colour into four RGBA floats; each list is packed into a byte
 * array in the machine's native float layout. ToStudioCurve unpacks the same layout.
 */
using System;
using System.Collections.Generic;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// One curve of a filter: its keys as (time, value) float pairs, its mode and colour.
    /// </summary>
    public class FilterCurveDbType : DatabaseType
    {
        public Guid FilterGuid { get; set; }
        public int CurveIndex { get; set; }
        public bool WholeKeys { get; set; }
        public byte[] Keys { get; set; }
        public byte[] Color { get; set; }

        public FilterCurveDbType() { }

        public FilterCurveDbType(Guid filterGuid, int index, StudioCurve curve)
        {
            FilterGuid = filterGuid;
            CurveIndex = index;
            WholeKeys = curve.wholeKeys;
            var keys = new List<float>();
            // A null key list is stored as zero keys, so Keys becomes an empty array rather than
            // null.
            foreach (var key in curve.keys ?? new List<BezierFrame>())
            {
                keys.Add(key.time);
                keys.Add(key.value);
            }
            // Example: keys (0, 1) and (0.5, 2) give the floats 0, 1, 0.5, 2, which is 16 bytes.
            Keys = ToBytes(keys.ToArray());
            Color = ToBytes(new[] { curve.color.r, curve.color.g, curve.color.b, curve.color.a });
        }

        public StudioCurve ToStudioCurve()
        {
            // Colour must be exactly 16 bytes, four floats. Null or any other length reads back as
            // opaque white.
            var c = Color != null && Color.Length == 16 ? ToFloats(Color) : new[] { 1f, 1f, 1f, 1f };
            var curve = new StudioCurve(WholeKeys, new UnityEngine.Color(c[0], c[1], c[2], c[3]));
            var keys = ToFloats(Keys ?? new byte[0]);
            // The i + 1 bound drops a trailing float that has no partner, as when Keys holds 12
            // bytes (three floats, so one pair).
            for (int i = 0; i + 1 < keys.Length; i += 2)
            {
                curve.keys.Add(new BezierFrame { time = keys[i], value = keys[i + 1] });
            }
            return curve;
        }

        static byte[] ToBytes(float[] values)
        {
            var bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        static float[] ToFloats(byte[] bytes)
        {
            // Integer division ignores trailing bytes that do not make a whole float. For example,
            // 10 bytes give 2 floats.
            var values = new float[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * 4);
            return values;
        }
    }
}
