/*
 * Drives a calibration countdown label by polling ActorTPoser.I every frame. While countDown minus
 * one is positive, it centres and resets the label and shows the whole-number count. While
 * counting continues past that, it shows "Stand still". Once counting stops, it shows "Ready" and
 * starts a fade-out coroutine. The fadedOut flag lets the fade start only once per countdown and
 * is cleared whenever a countdown number is shown again. The title text always mirrors
 * ActorTPoser.I.Step when a poser exists.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class CalibCounter : MonoBehaviour
{
    public float fadeOutTime = 1.0f;
    [SerializeField] private Text _calibrationTitle;
    private Text txt;
    /// <summary>
    /// Set when the fade has started, so the fade is not restarted and the hide branch below is
    /// skipped until a countdown number shows again.
    /// </summary>
    bool fadedOut = false;
    public float scaleOutY;
    public float scaleOutX;
    public iTween.EaseType fadeOutScaleEase;
    public iTween.EaseType fadeOutOpacityEase;
    public Color textColor;
    // Start is called before the first frame update
    void Start() {
        txt = this.GetComponentPerformance<Text>();
        txt.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The title is hidden by default each frame, and only the countdown branch turns it back
        // on.
        _calibrationTitle.enabled = false;
        // With countDown 3.7, 3.7 - 1 = 2.7 > 0, so "3" is shown. Once countDown is 1 or less,
        // this branch stops and the next one shows "Stand still" for the rest of the count.
        if (ActorTPoser.I && ActorTPoser.I.countDown - 1 > 0) {
            this.transform.position = new Vector3(Screen.width/2, Screen.height / 2, 0);
            this.transform.localScale = Vector3.one;
            txt.color = new Color32(255, 255, 255, 255);
            txt.enabled = true;
            _calibrationTitle.enabled = true;
            fadedOut = false;
            // The cast truncates, so 2.99 shows as "2".
            txt.text = ((int)ActorTPoser.I.countDown) + "";
        } else if (ActorTPoser.I && ActorTPoser.I.countingDown) {
            txt.text = "Stand still";
        }
        else if (ActorTPoser.I && !ActorTPoser.I.countingDown && !fadedOut) {
            txt.text = "Ready";
            fadedOut = true;

            StartCoroutine(FadeOutEnum());
        }
        // This runs in a frame where the first branch reset fadedOut while countingDown is false,
        // so a leftover countDown above 1 hides the label instead of showing a number.
        if (ActorTPoser.I && !ActorTPoser.I.countingDown && !fadedOut) {
            txt.enabled = false;
            _calibrationTitle.enabled = false;
            txt.text = "0";
        }
        if (ActorTPoser.I) _calibrationTitle.text = ActorTPoser.I.Step;
    }

 
    private IEnumerator FadeOutEnum() {
        // Tweens a value from 1 to 0 over fadeOutTime and calls tweenOnUpdateCallBack by name on
        // this object with each step's value.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", fadeOutTime,"onupdatetarget", this.gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", fadeOutOpacityEase));
        // The extra 0.01 s lets the final tween step land before the text is disabled.
        yield return new WaitForSeconds(fadeOutTime + 0.01f);
        txt.enabled = false;
    }

    private void tweenOnUpdateCallBack(float newValue) {
        // The RGB comes from textColor, not the white set when counting, so the fade switches the
        // label to textColor with a falling alpha.
        Color c = new Color(textColor.r, textColor.g, textColor.b, newValue);//fades the text according to the provided time value
        txt.color = c;
    }
}
