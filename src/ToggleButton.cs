/*
 * A button that cycles through a list of visual states, each with an icon, a colour, a tooltip and
 * actions to run on activation. State and Toggle change the state, run its actions and raise
 * OnChange. SilentState only updates the visuals; LateUpdate uses it to follow trigger conditions
 * or an IToggleState component without firing events. Any index out of range falls back to 0, so
 * toggling past the last state wraps to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio;

[ExecuteInEditMode]
public class ToggleButton : MonoBehaviour, ITestable, IInputIntState
{
    private Tooltip tooltip;
    [System.Serializable]
    public struct ToggleState : ITestable
    {
        public string name;
        public Sprite icon;
        public Color color;
        public string tooltip;

        [Tooltip("Define a state that will force toggle to select this state")]
        public CompareState[] silentStateTrigger;
        public UnityEvent OnActivate;
        public GenericAction[] onActivateGeneric;


        /// <summary>
        /// Runs the UnityEvent first, then each generic action in list order.
        /// </summary>
        public void Activate()
        {
            if (OnActivate != null)
                OnActivate.Invoke();

            foreach (var action in onActivateGeneric)
            {
                action.Execute();
            }
        }

        /// <summary>
        /// Stops at the first failing action, while DebugUnityTest collects every action's message.
        /// </summary>
        public bool UnityTest()
        {
            foreach (var action in onActivateGeneric)
            {
                if (!action.UnityTest())
                {
                    return false;
                }
            }

            return true;
        }

        public string DebugUnityTest()
        {
            string error = "";
            foreach (var action in onActivateGeneric)
            {
                error += action.DebugUnityTest();
            }

            return error;
        }
    }
    /// <summary>
    /// State indexes: the first state is the toggled one, as the callers of SilentState set it.
    /// </summary>
    public static class ToggleButtonState
    {
        public const int Toggled = 0;
        public const int Untoggled = 1;
    }

    public List<ToggleState> _states;
    [SerializeField] int currentState;
    public Image bgImg;
    public bool setStateOnStart;

    public bool UnityTest()
    {
        foreach (var state in _states)
        {
            if (!state.UnityTest())
            {
                return false;
            }
        }

        return true;
    }

    public string DebugUnityTest()
    {       
        string error = "";
        foreach (var state in _states)
        {
            error += state.DebugUnityTest();
        }

        return error;
    }


    /// <summary>
    /// An index out of range resets to 0; Toggle on the last of three states, for example, goes
    /// from 2 to 3 and so lands on 0. The setter then applies the visuals, runs the state's actions
    /// and raises OnChange. With an empty list nothing is activated, but OnChange still fires with
    /// 0.
    /// </summary>
    public int State
    {
        get { return currentState; }
        set
        {
            currentState = value;
            if (currentState < 0)
            {
                currentState = 0;
            }
            else if (currentState >= _states.Count)
            {
                currentState = 0;
            }
            if (_states.Count > 0)
            {
                UpdateBackground();
                _states[currentState].Activate();
            }
            if (OnChange != null)
                OnChange.Invoke(currentState);
        }
    }


    /// <summary>
    /// Follows the same range rule as State, but only the visuals change: no actions run and
    /// OnChange is not raised.
    /// </summary>
    public int SilentState
    {
        get { return currentState; }
        set
        {
            currentState = value;
            if (currentState < 0)
            {
                currentState = 0;
            }
            else if (currentState >= _states.Count)
            {
                currentState = 0;
            }
            if (_states.Count > 0)
            {
                UpdateBackground();
            }
        }
    }

    public ToggleEvent OnValueChangedEvent
    {
        get { return OnChange; }
    }

    [SerializeField] public ToggleEvent OnChange;


    public void Toggle()
    {
        State++;
    }

    /// <summary>
    /// Skips the assignment when the state is already current, so its actions and OnChange do not
    /// run again.
    /// </summary>
    public void SetState(int state)
    {
        if (this.State != state)
        {
            this.State = state;
        }
    }

    void Start()
    {
        if (!tooltip)
        {
            tooltip = this.GetComponentPerformance<Tooltip>();
        }
        // Applies the serialized state at start without raising OnChange. Because of
        // ExecuteInEditMode this also runs in the editor.
        if (setStateOnStart)
        {
            UpdateBackground();
            _states[currentState].Activate();
        }
    }

    private void UpdateBackground()
    {
        bgImg.sprite = _states[currentState].icon;
        bgImg.color = _states[currentState].color;
        SetTooltip(_states[currentState].tooltip);
    }

    private void SetTooltip(string tip)
    {
        // An empty tip leaves the previous tooltip text in place.
        if (tooltip && tip != "")
        {
            tooltip.tip = tip;
        }
    }

    private void LateUpdate()
    {
        // Runs only in play mode, since ExecuteInEditMode would otherwise run this in the editor
        // too.
        if (Application.isPlaying)
        {
            bool passed = false;
            // States are checked in list order, and the first state with any passing trigger is
            // chosen.
            for (int index = 0; index < _states.Count; index++)
            {
                var state = _states[index];
                foreach (var silentCheck in state.silentStateTrigger)
                {
                    if (silentCheck.Pass())
                    {
                        SilentState = index;
                        passed = true;
                        break;
                    }
                }

                if (passed)
                {
                    break;
                }
            }


            // An IToggleState on the same object is applied after the triggers, so its state wins
            // when both apply.
            var t = this.GetComponentPerformance<IToggleState>();
            if (t != null)
            {
                SilentState = t.State;
            }
        }
    }
}

[System.Serializable]
public class ToggleEvent : UnityEvent<int> { }
