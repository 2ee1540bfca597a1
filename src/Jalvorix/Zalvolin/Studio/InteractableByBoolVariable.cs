/*
 * Lets the sibling Selectable be interactable only while the BoolVariable's value equals
 * activeOnTrue; the base controller ANDs this with other conditions on the object.
 */
using Jalvorix.Zalvolin.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableByBoolVariable : InteractabilityController
    {
        public BoolVariable variable;
        public bool activeOnTrue;

        public override bool Pass()
        {
            return this.activeOnTrue == variable.Value;
        }
    }
}
