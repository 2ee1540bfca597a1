using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Studio-wide key reading. The special key is Control, or Command on a Mac. A key locked with
/// LockKey reads as not held for the rest of that frame.
/// </summary>
public static class StudioInput
{
    static readonly Dictionary<StudioKey, int> lockedFrame = new Dictionary<StudioKey, int>();

    public static bool SpecialControl()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
            || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
    }

    public static bool GetKey(StudioKey key)
    {
        if (lockedFrame.TryGetValue(key, out var frame) && frame == Time.frameCount)
            return false;

        switch (key)
        {
            case StudioKey.SPECIAL_KEY:
                return SpecialControl();
            case StudioKey.MouseLeftClick:
                return Input.GetMouseButton(0);
        }
        return false;
    }

    public static void LockKey(StudioKey key)
    {
        lockedFrame[key] = Time.frameCount;
    }

    public static bool RightMouseButton()
    {
        return Input.GetMouseButton(1);
    }

    public static bool RightMouseButtonDown()
    {
        return Input.GetMouseButtonDown(1);
    }

    public static bool RightMouseButtonUp()
    {
        return Input.GetMouseButtonUp(1);
    }
}
