/*
 * Slides this object to local y 0 and fades the optional Image and Text in while a recording is
 * loaded, and slides it to moveLength and fades to transparent otherwise. showTime and hideTime
 * mark the last change of state. The interpolation factor is the time since that change divided by
 * moveSpeed or fadeSpeed, so each transition speeds up and reaches its target once that many
 * seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ShowHideOnPlayback : MonoBehaviour
    {
        public Image bgImg;
        public Text txt;


        public float fadeSpeed = 2f;
        public float moveSpeed = 2f;
        public int moveLength = -30;
        Vector3 curPos = Vector3.zero;
        float showTime = 0.0f;
        float hideTime = 0.0f;
        // Use this for initialization
        void Start()
        {
            curPos = transform.localPosition;
            showTime = Time.time;
            hideTime = Time.time;
        }

        // Update is called once per frame
        void Update()
        {
            bool show = RawPlayback.currentRecording != null;

            // hideTime >= showTime holds only while the last recorded change was a hide, so
            // showTime is stamped once per transition, not every frame.
            if (show && hideTime >= showTime)
            {
                showTime = Time.time;
            }

            if (!show && showTime >= hideTime)
            {
                hideTime = Time.time;
            }

            // Only the y of curPos is used; e.g. with moveSpeed 2, one second after a hide the
            // factor is 0.5, so curPos moves half of the way to moveLength that frame.
            curPos = Vector3.Lerp(curPos, show ? new Vector3(0, 0, 0) : new Vector3(0, moveLength, 0), ((show ? Time.time - showTime : Time.time - hideTime) / moveSpeed));

            // Position is written only when the whole-number y changes, which keeps the object on
            // whole units.
            if (Mathf.Abs((int)curPos.y - (int)transform.localPosition.y) >= 1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, (int)curPos.y, transform.localPosition.z);

            }

            if (bgImg)
            {
                bgImg.color = Color.Lerp(bgImg.color, show ? new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, 1f) : new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, 0), (show ? Time.time - showTime : Time.time - hideTime) / fadeSpeed);
            }

            if (txt)
            {
                txt.color = Color.Lerp(txt.color, show ? new Color(txt.color.r, txt.color.g, txt.color.b, 1f) : new Color(txt.color.r, txt.color.g, txt.color.b, 0), (show ? Time.time - showTime : Time.time - hideTime) / fadeSpeed);

            }

        }
    }
}
