/*
 * Mirrors a BoolVariable in an IInputIntState control, where state 0 means true and any other
 * state means false. User changes write the variable through ChangeState. Update polls every frame
 * and pushes variable changes back into the control through SilentState.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class VariableBoolField : MonoBehaviour
    {
        public BoolVariable variable;
        IInputIntState toggle;

        // Start is called before the first frame update
        void Start()
        {
            toggle = this.GetComponentPerformance<IInputIntState>();
            toggle.OnValueChangedEvent.AddListener(ChangeState);
        }

        // Update is called once per frame
        void Update()
        {
            if (NeedsSilentUpdate())
            {
                toggle.SilentState = variable.Value ? 0 : 1;
            }
        }

        bool NeedsSilentUpdate()
        {
            // Only states 0 and 1 are compared, so any other state never triggers a resync.
            return (toggle.State == 1 && variable.Value) || (toggle.State == 0 && !variable.Value);
        }

        public void ChangeState(int state)
        {
            Debug.Log("Changing state!! " + state);
            variable.Value = state == 0;
        }
    }
}
