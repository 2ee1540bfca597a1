/*
 * Extends Unity's Dropdown to raise show and hide events, track the open state in isFocused, and
 * adjust the click blocker's sorting and parent; a click also scrolls the list toward the selected
 * option.
 */
using System.Collections;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.UI;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StudioDropdown : Dropdown {
    /// <summary>
    /// DestroyBlocker checks this so no second _onHide follows Hide.
    /// </summary>
    [HideInInspector] public bool isFocused;
    public Canvas blockerOrderSource;

    [SerializeField] private bool putBlockerAboveRootCanvas;
    [SerializeField] private bool overrideBlockerParentCanvas;
    [SerializeField] private Canvas blockerOverrideParentCanvas;

    [SerializeField] private UnityEvent _onShow;
    [SerializeField] private UnityEvent _onHide;


    public void Show()
    {
        base.Show();
        isFocused = true;
        _onShow.Invoke();
    }

    /// <summary>
    /// Sorting comes from blockerOrderSource, then rootCanvas.sortingOrder + 2 if
    /// putBlockerAboveRootCanvas; otherwise a CanvasOrderUp is added, and it gets a parent canvas
    /// and order 5000 only with the override flag.
    /// </summary>
    protected override GameObject CreateBlocker(Canvas rootCanvas) {
        GameObject block = base.CreateBlocker(rootCanvas);

        if( blockerOrderSource ) {
            block.GetComponentPerformance<Canvas>().sortingOrder = blockerOrderSource.sortingOrder;
        }

        block.transform.parent = rootCanvas.transform;
        block.name = "blockerStudioDropdown";
        block.AddComponent<BlockScreen>();

        if (putBlockerAboveRootCanvas)
        {
            block.GetComponentPerformance<Canvas>().sortingOrder = rootCanvas.sortingOrder + 2;
        }
        else
        {
            var order = block.AddComponent<CanvasOrderUp>();

            if (overrideBlockerParentCanvas)
            {
                if (blockerOverrideParentCanvas != null)
                {
                    order.SetParentCanvas(blockerOverrideParentCanvas);
                }
                else
                {
                    order.SetParentCanvas(transform.GetComponentInParentPerformance<Canvas>());
                }

                order.SetOrder(5000);
            }
        }

        // Replaces the base click handler with Hide, so clicking outside the list also raises
        // _onHide.
        block.GetComponentPerformance<Button>().onClick.RemoveAllListeners();
        block.GetComponentPerformance<Button>().onClick.AddListener(Hide);
        
        var canBe = rootCanvas.GetComponentPerformance<ICanBePopup>();

        // A popup root canvas moves the blocker up to the next canvas above it; a missing
        // ICanBePopup counts as not a popup.
        if( canBe?.IsPopup ?? false ) {
            var destparent = rootCanvas.transform.parent.GetComponentInParentPerformance<Canvas>().transform;
            block.transform.SetParent(destparent);
        }
        return block;

    }



    public void Hide()
    {
        isFocused = false;
        base.Hide();
        _onHide.Invoke();
    }

    /// <summary>
    /// Hide clears isFocused first, so this raises _onHide only when the list closes another way.
    /// </summary>
    protected override void DestroyBlocker(GameObject blocker)
    {
        base.DestroyBlocker(blocker);
        if (isFocused)
        {
            isFocused = false;
            _onHide.Invoke();
        }
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        Show();
        StartCoroutine(CheckOpen());
    }

    public override void OnCancel(UnityEngine.EventSystems.BaseEventData eventData) {
        Hide();
    }

    /// <summary>
    /// Waits one frame for the list's ScrollRect, then scrolls. With 10 options, value 2 gives 1 -
    /// 2/10 = 0.8; value 6, above the integer half 5, gives 1 - 9/10 = 0.1.
    /// </summary>
    IEnumerator CheckOpen ( ) {
        yield return null;
        var scroll = this.GetComponentInChildrenPerformance<ScrollRect>();

        if( !scroll ) yield break;
        if( value > options.Count / 2 ) {
            scroll.verticalNormalizedPosition = 1 - ( value + 3 ) * 1f / options.Count;
        } else {
            scroll.verticalNormalizedPosition = 1 - value * 1f / options.Count;
        }
    }
}
