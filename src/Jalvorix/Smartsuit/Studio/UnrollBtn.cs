/*
 * Toggles the static CloneExportOptions.useUnroll flag and each frame tints the background green
 * while it is on and white while it is off, so every button of this kind shows the same state.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class UnrollBtn : MonoBehaviour
    {
        public Image bgImg;
        void Start()
        {

        }

         void Update()
        {
            bgImg.color = CloneExportOptions.useUnroll ? Colors.Green : Colors.White;
        }

        public void ToggleClone()
        {
            CloneExportOptions.useUnroll = !CloneExportOptions.useUnroll;
        }
    }
}
