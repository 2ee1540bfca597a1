/*
 * Drives the sibling Selectable's interactable flag every LateUpdate from the AND of every
 * IControlInteractability on the same GameObject, this one included; subclasses provide only their
 * own condition through Pass.
 */
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Zalvolin.Studio
{
    internal interface IControlInteractability
    {
        bool Pass();
    }

    public abstract class InteractabilityController : MonoBehaviour, IControlInteractability
    {
        private Selectable _selectable;

        protected void Start()
        {
            _selectable = this.GetComponentPerformance<Selectable>();
        }

        protected void LateUpdate()
        {
            Performance.Measure("InteractabilityController.LateUpdate", () =>
            {
                // Several controllers on one object each write this same combined value, so a
                // single failing Pass keeps the control disabled.
                _selectable.interactable = this.GetComponents<IControlInteractability>().All(c => c.Pass());
            });
        }

        public abstract bool Pass();
    }
}
