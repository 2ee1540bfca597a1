/*
 * A button that hides the first BodyDimensionsPanel found in the scene when clicked.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class BtnBodyDimensionsHide : StudioButton {
        public override void OnClick(UnityEngine.UI.Button clicker) {
            FindObjectOfType<BodyDimensionsPanel>().HidePanel();
        }
    }
}
