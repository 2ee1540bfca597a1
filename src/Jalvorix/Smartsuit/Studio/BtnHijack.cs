/*
 * A button that, when clicked, has the shared CommandSender run CommandSuitsBroadcast.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio {

    [RequireComponent(typeof(Button))]
    public class BtnHijack : StudioButton {

        public override void OnClick(Button clicker) {
            CommandSender.I.CommandSuitsBroadcast();
        }

    }

}
