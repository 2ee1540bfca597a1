/*
 * A tooltip for a Selectable that shows only while the Selectable is not interactable. On each
 * pointer enter, it turns another Tooltip on the same object on or off to match interactability.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class TooltipDisabledComponent : Tooltip
{
    private Selectable selectableItem;
    private Tooltip existingTooltip;

    protected override void Start()
    {
        base.Start();
        selectableItem = this.GetComponent<Selectable>();
        // This list includes this component, so it is skipped and the first other Tooltip is kept.
        foreach (Tooltip tooltip in this.GetComponents<Tooltip>())
        {
            if (tooltip != this)
            {
                existingTooltip = tooltip;
                break;
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!(selectableItem.interactable))
        {
            base.OnPointerEnter(eventData);
        }

        // Set on each enter, so the other tooltip follows the latest interactable state.
        if (existingTooltip != null)
        {
            existingTooltip.enabled = selectableItem.interactable;
        }
    }
}
