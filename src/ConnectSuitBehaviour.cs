using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

public class ConnectSuitBehaviour : MonoBehaviour
{
    [Tooltip("Color when there are no suits with usb")]
    public Color noSuitsColor;
    [Tooltip("Color when there is at least one suit with usb")]
    public Color yesSuitsColor;
    public Image bgImg, plusImg;
    public Text txt;
    public StudioStringData coms;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The same count check drives all three colours, so background, plus sign and text always
        // switch together each frame.
        bgImg.color = coms.Count > 0 ? yesSuitsColor : noSuitsColor;
        plusImg.color = coms.Count > 0 ? yesSuitsColor : noSuitsColor;
        txt.color = coms.Count > 0 ? yesSuitsColor : noSuitsColor;
    }
}
