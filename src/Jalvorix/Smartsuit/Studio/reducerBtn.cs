/*
 * Toggles the static CloneExportOptions.useKeyReducer flag and each frame tints the background
 * green while it is on and Color.white while it is off, so every button of this kind stays in
 * step.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix;

namespace Jalvorix.Smartsuit.Studio
{
    public class reducerBtn : MonoBehaviour
    {
        public Image bgImg;
        void Start()
        {

        }

         void Update()
        {
            bgImg.color = CloneExportOptions.useKeyReducer ? Colors.Green : Color.white;
        }

        public void ToggleClone()
        {
            CloneExportOptions.useKeyReducer = !CloneExportOptions.useKeyReducer;
        }
    }
 
}
