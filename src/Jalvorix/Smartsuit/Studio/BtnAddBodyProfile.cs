/*
 * A button that, when clicked, writes a log line and then opens the body dimensions panel through
 * its shared instance with a null argument and false.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio {
    [RequireComponent(typeof(Button))]
    public class BtnAddBodyProfile : StudioButton {
        public bool openNewProfile = true;

        public override void OnClick(Button clicker) {
            Debug.Log("Body profile button clicked! but guy did not finish this");

            BodyDimensionsPanel.I.ShowPanel(null, false);
        }
    }
}
