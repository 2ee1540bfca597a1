/*
 * Shows the visibleOnHover objects while the pointer is over this element and requiredState
 * passes, and hides them on exit. If the state fails on entry, Update polls until it passes.
 * RefreshVisibility recomputes from hover and state for outside callers.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.UI.Effects
{
    public class HoverEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject[] visibleOnHover;
        public CompareState requiredState;

        private bool hovering;
        private bool visibility;

        private void Start()
        {
            SetObjectsVisibility(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
            SetVisibility(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
            SetVisibility(false);
        }

        bool checkRefresh;
        /// <summary>
        /// Hiding clears the pending poll. Showing with a failing state only arms checkRefresh, so
        /// the objects appear later from Update.
        /// </summary>
        void SetVisibility(bool visible)
        {
            if (!visible)
                checkRefresh = false;

            if (visible && !requiredState.Pass())
            {
                checkRefresh = true;
                return;
            }

            SetObjectsVisibility(visible && requiredState.Pass());
        }

        public void RefreshVisibility()
        {
            SetObjectsVisibility(hovering && requiredState.Pass());
        }

        public void SetObjectsVisibility(bool visible)
        {
            visibility = visible;

            foreach (var myGo in visibleOnHover)
                myGo.gameObject.SetActive(visible);
        }

        private void Update()
        {
            if (checkRefresh)
            {
                if (requiredState.Pass())
                {
                    checkRefresh = false;
                    RefreshVisibility();
                }
            }

            // Also catches a state that becomes true while hovering without the armed flag.
            // Objects already shown stay shown if the state later fails, until RefreshVisibility
            // runs.
            if(hovering && !visibility )
            {
                if (requiredState.Pass())
                {
                    RefreshVisibility();
                }
            }
        }
    }
}
