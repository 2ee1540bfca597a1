/*
 * A button that flips the shared mirror toggle on each click and logs the click.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class BtnMirrorToggle : StudioButton
    {

        public override void OnClick(UnityEngine.UI.Button clicker)
        {
            mirrorToggle.Instance.toggle();
            Debug.Log("Mirror Toggle Clicked");
        }
    }
}
