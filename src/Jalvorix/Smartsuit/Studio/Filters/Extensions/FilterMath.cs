/*
 * Measures, on one keyed curve, the time from a given moment until a key with value zero,
 * returning 1.0 whenever no such span is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters.Extensions
{
    public static class FilterMath
    {
        public static float TimeToNextKeyChanged(this List<StudioCurve> curves, int curve, float time)
        {
            var keys = curves[curve].keys;
            if (keys.Count == 0)
            {
                return 1.0f;
            }

            if (keys.Count == 1)
            {
                return 1.0f;
            }

            // Only the latest key before time is used: the loop returns on the first match and
            // falls through to 1.0 if none exists.
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                var frame = keys[i];

                if (frame.time < time)
                {
                    // Needs at least two keys after it; a match among the last two yields 1.0.
                    if (i < keys.Count - 2)
                    {
                        if (frame.value == 0.0f)
                            return 0.0f;
                        
                        // Returns the gap to the first later zero key, which can exceed 1.0: keys
                        // at 0, 1, 2, 3 with values 1, 1, 0, 1 and time 0.5 give 2 − 0.5 = 1.5.
                        for (int backIndex = i + 1; backIndex < keys.Count; backIndex++)
                        {
                            var nextFrame = keys[backIndex];
                            if (nextFrame.value == 0.0f)
                                return nextFrame.time - time;
                        }
                        return 1.0f;
                    }
                    else
                    {
                        return 1.0f;
                    }
                }
            }

            return 1.0f;
        }
    }
}
