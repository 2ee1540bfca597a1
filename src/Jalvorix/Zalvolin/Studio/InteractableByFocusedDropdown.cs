/*
 * Gates the sibling Selectable on the focus state of a StudioDropdown, passing while isFocused
 * equals the _activeOnTrue reference, combined by the base controller with sibling conditions.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableByFocusedDropdown : InteractabilityController
    {
        [SerializeField] private StudioDropdown _input;
        [SerializeField] private BoolReference _activeOnTrue = new BoolReference()
        {
            constantValue = true
        };
        public override bool Pass()
        {
            return _input.isFocused == _activeOnTrue;
        }
    }
}
