/*
 * Serializable settings whose Odin attributes keep the padding and minimum-size fields disabled
 * until adjustVertical is set.
 */
using System;
using Sirenix.OdinInspector;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    [Serializable]
    public struct ForceRectInsideScreenSettings
    {
        public bool adjustVertical;
        
        [EnableIf(nameof(adjustVertical))]
        public float verticalScreenPadding;
        
        [EnableIf(nameof(adjustVertical))]
        public bool useMinVerticalSize;
        
        /// <summary>
        /// Odin evaluates this expression string, showing the field only when both flags are true.
        /// </summary>
        [ShowIf("@adjustVertical && useMinVerticalSize")]
        public float minVerticalSize;
    }
}
