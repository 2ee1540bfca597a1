/*
 * Extension methods that delete keys from a StudioCurve in place, walking from the last key down
 * so that removals never shift keys not yet visited.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
 public static class FilterTools
  {
    public static void Clean(this StudioCurve curve, float minimumspace)
    {
      for (int i = curve.length - 1; i > 2; i--)
      {
        // The length check is needed because a match removes two keys while i only drops by one:
        // with 6 keys, a match at i=5 leaves 4, so i=4 fails the check and is skipped.
        if (i < curve.length && (curve.keys[i].time - curve.keys[i - 1].time < minimumspace &&
                                 curve.keys[i].value > curve.keys[i - 1].value))
        {
          curve.RemoveKey(i);
          curve.RemoveKey(i - 1);
        }
      }
    }
    public static void RemoveRepeatedKeys(this StudioCurve curve)
    {
      int i = 0;
      for (int pos = curve.length - 1; pos > 1; pos--)
      {
        if (pos < curve.length && Mathf.RoundToInt(curve.keys[pos - 1].value) == Mathf.RoundToInt(curve.keys[pos].value))
        {
          curve.RemoveKey(pos);
          i++;
        }
      }

      Debug.Log($"Removed keys {i}, {curve.length} remains.");
    }
  }
}
