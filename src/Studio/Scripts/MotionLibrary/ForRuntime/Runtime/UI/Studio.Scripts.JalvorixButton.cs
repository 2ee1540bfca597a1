/*
 * Button that, besides the usual Selectable transition, tints a list of extra graphics and raises
 * one UnityEvent for each selection state. Every state change goes through DoStateTransition,
 * which lets the base class handle its own target graphic, then in play mode recolors each mapped
 * graphic from its stored base color and fires the event for the new state.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class JalvorixButton : Button
    {
        public List<GraphicToColorBlock> ColorMap = new List<GraphicToColorBlock>();

        /// <summary>
        /// Pairs one graphic with its untinted color and the tint set to apply; colors are always
        /// recomputed from baseColor, so repeated transitions never compound.
        /// </summary>
        [System.Serializable]
        public struct GraphicToColorBlock
        {
            public MaskableGraphic graphic;
            public Color baseColor;
            public ColorBlock colorBlock;
        }

        public UnityEvent OnNormalEvent;
        public UnityEvent OnHighlightedEvent;
        public UnityEvent OnPressedEvent;
        public UnityEvent OnSelectedEvent;
        public UnityEvent OnDisabledEvent;

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            // When not playing, only the base transition runs; mapped graphic colors and state
            // listeners are left untouched.
            if (Application.isPlaying)
            {
                PropagateStateColor();
                PropagateStateEvents();
            }
        }

        private void PropagateStateColor()
        {
            foreach (var map in ColorMap)
            {
                // Entries without an assigned graphic are skipped.
                if (map.graphic)
                {
                    // Switches on currentSelectionState; any state outside the five listed leaves
                    // the graphic's color unchanged.
                    switch (currentSelectionState)
                    {
                        case SelectionState.Normal:
                            map.graphic.color = GetMultipliedColor(map.baseColor, map.colorBlock.normalColor, map.colorBlock.colorMultiplier);
                            break;
                        case SelectionState.Highlighted:
                            map.graphic.color = GetMultipliedColor(map.baseColor, map.colorBlock.highlightedColor, map.colorBlock.colorMultiplier);
                            break;
                        case SelectionState.Pressed:
                            map.graphic.color = GetMultipliedColor(map.baseColor, map.colorBlock.pressedColor, map.colorBlock.colorMultiplier);
                            break;
                        case SelectionState.Selected:
                            map.graphic.color = GetMultipliedColor(map.baseColor, map.colorBlock.selectedColor, map.colorBlock.colorMultiplier);
                            break;
                        case SelectionState.Disabled:
                            map.graphic.color = GetMultipliedColor(map.baseColor, map.colorBlock.disabledColor, map.colorBlock.colorMultiplier);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies channel by channel, alpha included, then scales all four channels: base
        /// (1,1,1,1), highlighted (0.9,0.9,0.9,1) and multiplier 1 give (0.9,0.9,0.9,1); multiplier
        /// 2 would give (1.8,1.8,1.8,2).
        /// </summary>
        private Color GetMultipliedColor(Color baseColor, Color colorWeight, float colorMultiplier)
        {
            return baseColor * colorWeight * colorMultiplier;
        }

        /// <summary>
        /// Raises at most one event per transition, picked from the same state as the colors.
        /// </summary>
        private void PropagateStateEvents()
        {
            switch (currentSelectionState)
            {
                case SelectionState.Normal:
                    TryInvokeEvent(OnNormalEvent);
                    break;
                case SelectionState.Highlighted:
                    TryInvokeEvent(OnHighlightedEvent);
                    break;
                case SelectionState.Pressed:
                    TryInvokeEvent(OnPressedEvent);
                    break;
                case SelectionState.Selected:
                    TryInvokeEvent(OnSelectedEvent);
                    break;
                case SelectionState.Disabled:
                    TryInvokeEvent(OnDisabledEvent);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unassigned state events are skipped instead of throwing.
        /// </summary>
        private void TryInvokeEvent(UnityEvent stateEvent)
        {
            if (stateEvent != null)
            {
                stateEvent.Invoke();
            }
        }
    }
}
