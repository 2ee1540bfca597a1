/*
 * Locks a UI control while its conditions fail, and swaps listed objects, behaviours, the tooltip
 * text and the hover cover between locked and unlocked states. Each LateUpdate ANDs the Pass of
 * every IControlInteractability on the object, this one included through its StudioGlobalState,
 * then pushes the result to the Selectable and optionally to child Selectables. Start caches the
 * components and the tooltip's original text so the text can be restored on unlock.
 */
using Studio.Scripts.Definitions;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableByLicense : MonoBehaviour, IControlInteractability
    {
        public StudioGlobalState state;
        public List<GameObject> activateOnLocked;
        public List<GameObject> deactivateOnLocked;
        public List<MonoBehaviour> enableOnLocked;
        public List<MonoBehaviour> disableOnLocked;
        [TextArea(1, 10)]
        public string tooltipTextOnLocked;
        public bool actOnChildren = true;

        private Selectable input;
        private HoverCover cover;
        private string originalTooltipText;
        private Tooltip tooltip;
        protected void Start()
        {
            input = this.GetComponentPerformance<Selectable>();
            cover = this.GetComponentPerformance<HoverCover>();
            tooltip = this.GetComponentPerformance<Tooltip>();

            if (tooltip != null)
            {
                originalTooltipText = tooltip.tip;
            }
        }

        public bool Pass()
        {
            return state.Pass();
        }

        private void LateUpdate()
        {
            bool isInputInteractable = GetComponents<IControlInteractability>().All(c => c.Pass());

            // When another controller fails while this state passes, nothing is written this
            // frame, so the locked visuals follow only a failure of this component's own state;
            // for example, another controller false with state true leaves everything unchanged.
            if (!isInputInteractable && Pass())
            {
                return;
            }

            input.interactable = isInputInteractable;

            // Each toggle in these loops writes only when the current value differs, avoiding
            // repeated SetActive and enabled assignments every frame.
            foreach (var go in this.activateOnLocked)
            {
                if (go.activeSelf == isInputInteractable)
                {
                    go.SetActive(!isInputInteractable);
                }
            }
            foreach (var go in this.deactivateOnLocked)
            {
                if (go.activeSelf != isInputInteractable)
                {
                    go.SetActive(isInputInteractable);
                }
            }
            foreach (var mb in this.enableOnLocked)
            {
                if (mb.enabled == isInputInteractable)
                {
                    mb.enabled = !isInputInteractable;
                }
            }
            foreach (var mb in this.disableOnLocked)
            {
                if (mb.enabled != isInputInteractable)
                {
                    mb.enabled = isInputInteractable;
                }
            }

            // originalTooltipText is the tip captured in Start, so a tip changed by other code
            // after Start is replaced by that earlier text on unlock.
            if (!string.IsNullOrEmpty(tooltipTextOnLocked) && tooltip != null)
            {
                if (!isInputInteractable && tooltip.tip != tooltipTextOnLocked)
                {
                    tooltip.tip = tooltipTextOnLocked;
                } 
                else if (isInputInteractable && tooltip.tip != originalTooltipText)
                {
                    tooltip.tip = originalTooltipText;
                }
            }

            // The hover cover shows on hover only while the control is unlocked.
            if (cover != null && cover.showOnHover != isInputInteractable)
            {
                cover.showOnHover = isInputInteractable;
            }

            if (actOnChildren)
            {
                foreach (var i in this.GetComponentsInChildrenPerformance<Selectable>())
                {
                    i.interactable = isInputInteractable;
                }
            }
        }
    }
}
