/*
 * Shows an alert when the com list gains entries: a data-change handler sets a flag, Update
 * consumes it and fades the panel in, and the panel is hidden by zero scale when the list empties
 * or the USB interface panel is visible.
 */
using Jalvorix.Smartsuit.Studio;

using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class UsbAlertPanel : MonoBehaviour {
    public Jalvorix.Smartsuit.Studio.StudioStringData coms;
    public iTween.EaseType showEase;
    public float showTime;
    bool opening;
    public Image bgImg;
    public Image underline;
    public Text txt;


    bool newComs;
    private void Start() {
        coms.OnDataChange += SetNewComs;
    }

    private void Update() {
        if(newComs) {
            newComs = false;
            // Opens only if the interface panel is hidden and this panel is collapsed to zero
            // scale.
            if(!UsbInterfacePanel.IsVisible() && transform.localScale.x == 0) {
                StartCoroutine(OpenPanel());
            }
        } else {
            if(coms.Count == 0) {
                ClosePanel();
            } else if(UsbInterfacePanel.IsVisible() && transform.localScale.x > 0) {
                ClosePanel();
            }
        }
    }

    void SetNewComs() {
        newComs = coms.Count > 0;
    }

    IEnumerator OpenPanel() {
        opening = true;
        transform.localScale = Vector3.one;
        // Starts fully transparent at full scale so the tween fades it in.
        tweenOnUpdateCallBack(0);
        // iTween calls tweenOnUpdateCallBack by name with eased alphas from 0 to 1 over showTime.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", showTime, "onupdatetarget", this.gameObject, "onupdate", "tweenOnUpdateCallBack", "easetype", showEase));
        yield return new WaitForSeconds(showTime);
        opening = false;
    }

    public void OpenHubConfigPanel() {
        UsbInterfacePanel.I.ShowPanel();
    }

    void tweenOnUpdateCallBack(float alpha) {
        bgImg.color = new Color(bgImg.color.r, bgImg.color.g, bgImg.color.b, alpha);
        underline.color = new Color(underline.color.r, underline.color.g, underline.color.b, alpha);
        txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);
    }

    void ClosePanel() {
        // Closing is ignored until the fade-in wait ends.
        if(opening)
            return;
        transform.localScale = Vector3.zero;
    }


    private void OnDestroy() {
        coms.OnDataChange -= SetNewComs;
    }

}
