/*
 * Makes the sibling Selectable interactable when at least one VariableState passes, each comparing
 * a BoolVariable with the value it should hold.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Jalvorix.Zalvolin.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Selectable))]
    public class InteractableOrBoolVariable : MonoBehaviour
    {
        [Header("If any of the states is true, input will be active")]
        public VariableState[] variablesState;

        private Selectable input;
        protected void Start()
        {
            input = this.GetComponentPerformance<Selectable>();
        }

        private void LateUpdate()
        {
            bool newState = false;
            // An empty array leaves newState false and disables the control; the loop never stops
            // early, so each variable is read every frame.
            foreach (var vs in variablesState)
            {
                if (vs.Pass())
                {
                    newState = true;
                }
            }
            input.interactable = newState;
        }
    }

    [System.Serializable]
    public struct VariableState
    {
        public BoolVariable variable;
        public bool activeOnTrue;

        public bool Pass()
        {
            // Equivalent to variable.Value == activeOnTrue.
            return (activeOnTrue && variable.Value == true) || (!activeOnTrue && variable.Value == false);
        }
    }
}
