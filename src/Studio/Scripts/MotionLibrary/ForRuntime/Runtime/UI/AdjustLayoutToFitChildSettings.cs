/*
 * Inspector settings for fitting a layout to its children, one axis at a time, each with an
 * optional maximum size. Odin greys out each "use max" toggle until its axis is on, and shows the
 * max value only when both the axis and its toggle are set. AdjustAll is true only when both axes
 * are enabled.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    [Serializable]
    public struct AdjustLayoutToFitChildSettings {
        public bool AdjustAll => adjustHorizontal && adjustVertical;
        public bool adjustHorizontal;
        [EnableIf(nameof(adjustHorizontal))]
        public bool useMaxHorizontalSize;

        [ShowIf(
            "@adjustHorizontal && useMaxHorizontalSize",
            true
        )]
        public float maxHorizontalSize;

        public bool adjustVertical;
        [EnableIf(nameof(adjustVertical))]
        public bool useMaxVerticalSize;

        [ShowIf(
            "@adjustVertical && useMaxVerticalSize",
            true
        )]
        public float maxVerticalSize;
    }
}
