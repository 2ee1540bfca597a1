/*
 * Runs the configured GenericAction when the attached Button is clicked, but only while the
 * optional state check in its settings passes. When the settings ask for it, Update makes the
 * button's interactable flag follow that same check every frame. Test calls are passed on to the
 * action.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class ButtonGeneric : MonoBehaviour, ITestable
    {
        public GenericAction action;
        public ButtonGenericSettings settings;
        Button btn;

        public void Start()
        {
            btn = this.GetComponentPerformance<Button>();
            btn.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            Debug.Log("Button clicked!!");
            if (AllowExecution())
                action.Execute();
        }

        void Update()
        {
            if (settings.updateButtonState)
            {
                btn.interactable = AllowExecution();
            }
        }

        private bool AllowExecution()
        {
            // With no state set, execution is allowed; otherwise the state's Pass result decides.
            return !settings.state || settings.state.Pass();
        }

        public bool UnityTest()
        {
            return action.UnityTest();
        }

        public string DebugUnityTest()
        {
            return "Button:" + action.DebugUnityTest();
        }
    }
}
