/*
 * Overlay panel that exposes its last awakened instance through a static field and starts hidden.
 */
using UnityEngine;
using TMPro;
using Studio.Scripts.Definitions.Performance;
using NorreNix;
using static Jalvorix.Units;
using Jalvorix.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class CheatSheetOverlay : StudioPanel
    {
        public static CheatSheetOverlay I;

        private void Awake()
        {
            // Set in Awake so other code can reach the overlay before any Start runs.
            I = this;
        }

        new void Start()
        {
            // Base setup runs first, then the panel is hidden, so it only appears when shown
            // explicitly.
            base.Start();
            HidePanel();
        }
    }
}
