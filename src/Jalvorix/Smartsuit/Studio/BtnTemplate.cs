/*
 * A minimal StudioButton subclass that only logs its name when pressed. Its log text marks it as a
 * reference for new buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
    [RequireComponent(typeof(Button))]
    public class BtnTemplate : StudioButton {
        public override void OnClick(Button clicker) {
            Debug.Log(name + " button pressed, please use this class as reference only");
        }
    }
}
