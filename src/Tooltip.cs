using System.Text;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Per-element hover source: counts hover time and asks SingleTip to show this element's text once
/// timeToAppear has passed.
/// </summary>
public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RectTransform myTrans;
    public StudioKey specialKey;

    /// <summary>
    /// Delay before the tip shows
    /// </summary>
    [Tooltip("Delay before the tip shows")]
    public float timeToAppear = 0.5f;

    /// <summary>
    /// The message to appear
    /// </summary>
    [Tooltip("The message to appear")]
    [TextArea(3, 10)]
    public string tip;

    bool entered;
    float passedTime;

    /// <summary>
    /// Tooltip will be locked when hovering out of the area and will not allow other tips to open
    /// </summary>
    [Tooltip("Tooltip will be locked when hovering out of the area and will not allow other tips to open")]
    public bool lockOn;

    /// <summary>
    /// Applicable when the behavior is to follow a target
    /// </summary>
    [Tooltip("Applicable when the behavior is to follow a target")]
    public RectTransform followTarget = null;

    /// <summary>
    /// Defines the behavior of the tooltip.
    /// MOUSE.- Will always appear under the mouse, doesnt matter how big your element is
    /// MOUSE_X_TARGET_Y.- The horizontal position will follow the mouse and the verical one will be fixed to the item.
    ///  Use like drop down and properties panel of character window.
    /// FOLLOW_TARGET.- Fix tooltip position to this UI element
    /// CONFORM_TO_TARGET.- Will change tooltipt position and size to perfectly fit this RectTransform
    /// </summary>
    [Tooltip("Defines the behavior of the tooltip.")]
    public SingleTip.TipMode mode = SingleTip.TipMode.MOUSE;

    /// <summary>
    /// Adds an offset to the tips position calculation
    /// </summary>
    [Tooltip("Adds an offset to the tips position calculation")]
    public Vector2 customOffset;

    private ITooltipActor tooltipMaster;

    #region properties

    public string TipValue
    {
        get => tip;
        set => tip = value;
    }

    #endregion


    #region friend methods

    /// <summary>
    /// Replaces the first space after more than 30 characters on the current line with a newline;
    /// words are never split, so a long word can stay over the limit.
    /// </summary>
    public void WrapTip()
    {
        int charCount = 0;
        int index = 0;
        StringBuilder sb = new StringBuilder();
        sb.Append(TipValue);
        foreach (char letter in TipValue)
        {
            charCount++;
            if (charCount > 30 && letter == ' ')
            {
                charCount = 0;
                sb[index] = '\n';
            }

            index++;
        }

        TipValue = sb.ToString();
    }

    #endregion


    public Tooltip childEntered { get; set; }


    protected virtual void Start()
    {
        myTrans = this.GetComponentPerformance<RectTransform>();
        tooltipMaster = this.GetComponentPerformance<ITooltipActor>();
    }

    protected void Update()
    {
        if (SingleTip.I == null) return;

        // Holding the special key drops the lock and suppresses the tip for this frame.
        if (StudioInput.GetKey(specialKey))
        {
            lockOn = false;
            if (!entered)
            {
                SingleTip.I.HideTip(myTrans);
            }

            return;
        }

        // Any left-button release ends a lock; the tip hides only when the pointer is no longer
        // over this element.
        if (Input.GetMouseButtonUp(0))
        {
            lockOn = false;
            if (!entered)
            {
                SingleTip.I.HideTip(myTrans);
            }
        }


        // A hovered child with its own Tooltip takes priority; a locked tip keeps showing after
        // the pointer leaves.
        if ((entered && !childEntered) || lockOn)
        {
            passedTime += Time.deltaTime;
            if (passedTime > timeToAppear) SingleTip.I.ShowTip(tip, myTrans, customOffset, mode);
        }

        // Only the current owner pushes its followTarget and lock state to the shared bubble.
        if (SingleTip.I.MyTip(myTrans))
        {
            SingleTip.I.followTarget = followTarget;
            if (lockOn)
                SingleTip.I.LockOwner(myTrans);
            else
                SingleTip.I.UnlockOwner(myTrans);
        }

        if (tooltipMaster != null)
            tip = tooltipMaster.GetTooltip();
    }

    /// <summary>
    /// Disabling or losing focus may skip the pointer exit event, so exit is simulated to clear
    /// hover and child state.
    /// </summary>
    void OnDisable()
    {
        if (entered)
            OnPointerExit(null);
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            if (entered)
                OnPointerExit(null);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("Tooltip: Click");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("Tooltip: Down");
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        passedTime = 0;
        entered = true;
        // Searches from the parent because GetComponentInParent would also find this component.
        var parentTip = transform.parent.GetComponentInParentPerformance<Tooltip>();
        if (parentTip)
        {
            parentTip.childEntered = this;
        }

        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Enter " + this.name + "</color>");
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        entered = false;
        passedTime = 0;
        var parentTip = transform.parent.GetComponentInParentPerformance<Tooltip>();
        if (parentTip)
        {
            parentTip.childEntered = null;
        }

        if (!lockOn)
            SingleTip.I.HideTip(myTrans);
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Exits " + this.name + "</color>");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Up " + this.name + "</color>");
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (SingleTip.I.DebugVerbose)
            Debug.Log("<color=yellow>Tooltip: Select " + this.name + "</color>");
    }
}
