/*
 * Runs the one shared tooltip panel that hover components drive through ShowTip and HideTip.
 * Showing a new target parks the panel offscreen and starts RefreshSize, which sets tipRefreshed
 * only after three end-of-frame waits. Until then, Update keeps the panel offscreen. After that,
 * Update places the panel each frame by TipMode, moves the triangle to the side facing the owner
 * and clamps the panel inside the screen margins. A locked owner stops other targets from showing
 * or hiding the tip.
 */
using System.Collections;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.UI;

public class SingleTip : MonoBehaviour
{
    private static SingleTip _i;
    public Text tipText;
    RectTransform target;
    bool showingTip = false;
    RectTransform tipTrans;
    public bool DebugVerbose = false;
    private bool tipRefreshed = false;
    TipMode mode = TipMode.MOUSE;
    bool sameTip;
    bool refreshPositioned;
    bool lockOwner;
    public GameObject Triangle;
    public Vector2 maxMargin;
    public Vector2 minMargin;
    /// <summary>
    /// Awake sets the instance, and a lookup in the scene is a fallback when the getter runs before
    /// that.
    /// </summary>
    public static SingleTip I
    {
        get
        {
            if (_i == null)
            {
                _i = FindObjectOfType<SingleTip>();
            }
            return _i;
        }
        set => _i = value;
    }

    private Vector3 _customOffset = Vector3.zero;

    private Vector3 customOffset
    {
        get { return _customOffset; }
        // Stored already multiplied by the UI scale, so an offset of (0,10) at scale 2 is kept as
        // (0,20) and added to screen positions as is.
        set { _customOffset = value * UIScaler.I.scaleFactor.Value; }
    }

    public RectTransform followTarget = null;

    public enum TipMode
    {
        MOUSE,
        MOUSE_X_TARGET_Y,
        MOUSE_X_TARGET_Y_LOCK_SAME,
        FOLLOW_TARGET,
        CONFORM_TO_TARGET,
    }

    #region local methods

    /**
     * Check if the Tooltip will be applied to the the requested target.
     */
    public bool MyTip(RectTransform target)
    {
        // A null argument never matches, even when no target is set.
        return target != null && this.target == target;
    }

    /**
    * Keeps the tooltip from switching owner as a target can have multiple hovering elements
    */
    public void LockOwner(RectTransform target)
    {
        // Only the current owner can lock the tip.
        if (this.target != target) return;
        lockOwner = true;
    }

    /**
    * Unlocks the tooltip
    */
    public void UnlockOwner(RectTransform target)
    {
        if (this.target != target) return;
        lockOwner = false;
    }

    void Awake()
    {
        I = this;
    }

    void Start()
    {
        tipTrans = this.GetComponentPerformance<RectTransform>();
        HideTip(null);
    }


    /**
    * Shows the tooltip
    */
    public void ShowTip(string text, RectTransform target, Vector2 offset, TipMode mode = TipMode.MOUSE)
    {
        if (lockOwner && this.target != target)
            return;

        // The hover component calls this every frame after its delay, so an unchanged request only
        // sets sameTip, which the LOCK_SAME mode uses to keep its first position.
        if (showingTip && this.target == target && text == tipText.text && this.mode == mode)
        {
            sameTip = true;
            return;
        }

        sameTip = false;
        customOffset = offset;
        // THIS IS AN INSTANT CHANGE TO TOOLTIP
        if (showingTip && this.target == target)
        {
            // The same owner with new text or mode changes at once; no size refresh runs and
            // tipRefreshed keeps its value.
            tipText.text = text;
            this.mode = mode;
            // else the tooltip is prepared to be renewed
        }
        else
        {
            showingTip = true;
            // Kept far offscreen until RefreshSize finishes, so the panel is not seen at its old
            // size.
            transform.position = new Vector3(-10000, -10000, 0);
            refreshPositioned = false;
            tipRefreshed = false;
            this.target = target;
            tipText.text = text;
            // The object must be active before StartCoroutine, because coroutines cannot start on
            // an inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(RefreshSize(text));
            this.mode = mode;
        }

        var active = mode != TipMode.CONFORM_TO_TARGET;
        // The fitters are turned off in CONFORM_TO_TARGET because Update then sets sizeDelta from
        // followTarget.
        this.GetComponentPerformance<ContentSizeFitter>().enabled = active;
        tipText.gameObject.GetComponentPerformance<ContentSizeFitter>().enabled = active;
    }

    IEnumerator RefreshSize(string txt)
    {
        if (I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Refreshing size</color>");
        // Clearing and restoring the text across frame ends lets the fitted size be worked out
        // again before Update shows the panel.
        yield return new WaitForEndOfFrame();
        tipText.text = "";
        yield return new WaitForEndOfFrame();
        tipText.text = txt;
        yield return new WaitForEndOfFrame();
        tipRefreshed = true;
        if (I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: size refreshed</color>");
    }


    public void HideTip(RectTransform target)
    {
        if (lockOwner && this.target != target)
            return;
        showingTip = false;
        tipText.text = "";
        gameObject.SetActive(false);
    }

    #endregion

    void Update()
    {
        // While this static flag is set, the panel stays active with its state but is kept
        // offscreen every frame.
        if (NoTip.noTip)
        {
            transform.position = new Vector3(-10000, -10000, 0);
            return;
        }

        if (showingTip)
        {
            // A positive y offset puts the triangle just past the bottom edge, 12 units in from
            // the right. Otherwise it goes past the top edge and is turned 180 degrees.
            if (customOffset.y > 0)
            {
                Triangle.transform.localPosition = new Vector3(tipTrans.rect.width / 2 - 12, -tipTrans.rect.height / 2 - 4, 0);
                Triangle.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else
            {
                Triangle.transform.localPosition = new Vector3(tipTrans.rect.width / 2 - 12, tipTrans.rect.height / 2 + 4, 0);
                Triangle.transform.rotation = Quaternion.Euler(0, 0, 180);
            }

            switch (mode)
            {
                case TipMode.MOUSE:
                    if (tipRefreshed)
                    {
                        // Centres the panel half its height plus 20 below the cursor, scaled. For
                        // example, height 40 at scale 1.5 gives 60 pixels below, and then the
                        // offset is added.
                        transform.position = Input.mousePosition - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) * UIScaler.I.scaleFactor.Value + customOffset;
                        TestBorders();
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                case TipMode.FOLLOW_TARGET:
                    if (tipRefreshed)
                    {
                        if (followTarget)
                        {
                            transform.position = followTarget.position - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) * UIScaler.I.scaleFactor.Value + customOffset;
                        }
                        else
                        {
                            transform.position = Input.mousePosition - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) * UIScaler.I.scaleFactor.Value + customOffset;
                        }
                        TestBorders();
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                case TipMode.CONFORM_TO_TARGET:
                    if (tipRefreshed)
                    {
                        // Takes the position and the absolute size of followTarget and skips the
                        // border clamp.
                        tipTrans.anchoredPosition = followTarget.anchoredPosition;
                        tipTrans.position = followTarget.position + customOffset;
                        tipTrans.sizeDelta = new Vector2(Mathf.Abs(followTarget.sizeDelta.x), Mathf.Abs(followTarget.sizeDelta.y));
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
                // Falls through, so both modes share the code below.
                case TipMode.MOUSE_X_TARGET_Y:

                case TipMode.MOUSE_X_TARGET_Y_LOCK_SAME:
                    // If the owner has been destroyed, the tip is released and hidden.
                    if (!target)
                    {
                        UnlockOwner(target);
                        HideTip(target);
                        return;
                    }
                    var p = new Vector3(Input.mousePosition.x, target.position.y, 0);
                    if (tipRefreshed)
                    {
                        if (followTarget)
                        {
                            // A follow target overrides the mouse-x, target-y position and is not
                            // clamped.
                            transform.position = followTarget.position - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) * UIScaler.I.scaleFactor.Value + customOffset;
                        }
                        else if (!sameTip || mode == TipMode.MOUSE_X_TARGET_Y || !refreshPositioned)
                        {
                            // MOUSE_X_TARGET_Y moves every frame. LOCK_SAME places the panel once
                            // per new tip, then stays put while the same request repeats.
                            transform.position = p - new Vector3(0, tipTrans.rect.height / 2 + 20, 0) * UIScaler.I.scaleFactor.Value + customOffset;
                            TestBorders();
                            refreshPositioned = true;
                        }
                    }
                    else
                        transform.position = new Vector3(-10000, -10000, 0);
                    break;
            }
        }
    }

    private void TestBorders()
    {
        // Converts half the panel size to screen pixels with the scale factor and pulls the centre
        // in so each edge stays inside its margin. For example, with a screen width of 1920, panel
        // width 200, scale 1 and maxMargin.x 10, any x above 1810 becomes 1810. The min checks run
        // last, so they win when the panel is wider than the space.
        var f = UIScaler.I.scaleFactor.Value;
        if (this.transform.position.x + f * tipTrans.rect.width / 2 > Screen.width - maxMargin.x)
            this.transform.position = new Vector3(Screen.width - f * tipTrans.rect.width / 2 - maxMargin.x, this.transform.position.y, this.transform.position.z);
        if (this.transform.position.x - f * tipTrans.rect.width / 2 < minMargin.x)
            this.transform.position = new Vector3(f * tipTrans.rect.width / 2 + minMargin.x, this.transform.position.y, this.transform.position.z);
        if (this.transform.position.y + f * tipTrans.rect.height / 2 > Screen.height - maxMargin.y)
            this.transform.position = new Vector3(this.transform.position.x, Screen.height - f * tipTrans.rect.height / 2 - maxMargin.y, this.transform.position.z);
        if (this.transform.position.y - f * tipTrans.rect.height / 2 < minMargin.y)
            this.transform.position = new Vector3(this.transform.position.x, f * tipTrans.rect.height / 2 + minMargin.y, this.transform.position.z);
    }
}
