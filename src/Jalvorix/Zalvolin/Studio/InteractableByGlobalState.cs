/*
 * Copies a StudioGlobalState's Pass result onto the sibling Selectable every LateUpdate and, when
 * actOnChildren is set, onto each Selectable found in its children.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableByGlobalState : MonoBehaviour
    {
        public StudioGlobalState state;
        public bool actOnChildren = true;

        private Selectable input;
        protected void Start()
        {
            input = this.GetComponentPerformance<Selectable>();
        }

        private void LateUpdate()
        {
            // Pass is read once per frame and reused for every target, so the parent and its
            // children always receive the same value.
            var value = state.Pass();
            input.interactable = value;

            if (actOnChildren)
            {
                foreach (var i in this.GetComponentsInChildrenPerformance<Selectable>())
                {
                    i.interactable = value;
                }
            }
        }
    }
}
