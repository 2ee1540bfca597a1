/*
 * Three buttons that store an interpolation code in the static
 * CloneExportOptions.interpolationType: constant 1, cubic 2, linear 3. Update colours the button
 * with the current code green each frame, so the highlight follows the value even when other code
 * changes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class InterpolationBtns : MonoBehaviour
    {
        public Image linearBtn;
        public Image cubicBtn;
        public Image constantBtn;

        void Start()
        {

        }

        void Update()
        {
            constantBtn.color = CloneExportOptions.interpolationType == 1 ? Colors.Green : Color.white;
            cubicBtn.color = CloneExportOptions.interpolationType == 2 ? Colors.Green : Color.white;
            linearBtn.color = CloneExportOptions.interpolationType == 3 ? Colors.Green : Color.white;
        }

        public void SetLinearInterp()
        {
            CloneExportOptions.interpolationType = 3;
        }

        public void SetCubicInterp()
        {
            CloneExportOptions.interpolationType = 2;
        }

        public void SetConstantInterpo()
        {
            CloneExportOptions.interpolationType = 1;
        }
    }
}
