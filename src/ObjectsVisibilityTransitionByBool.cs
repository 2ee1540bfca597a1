/*
 * Runs an ordered chain of timed steps while a BoolReference passes, optionally inverted. Each
 * LateUpdate activates the first step that has not ended, counts its timer down, and hides the
 * steps that have ended. When the condition is false, or has just turned true, every step is
 * reset: objects hidden and timers restored. On the first frame after enabling, the steps before
 * the first alwaysDoIt step are skipped. Unblock ends the current step on the next frame.
 */
using System;
using NorreNix;
using UnityEngine;

[ExecuteInEditMode]
public class ObjectsVisibilityTransitionByBool : MonoBehaviour
{
    public BoolReference state;
    public bool inverseLogic;

    [Serializable]
    public class TransitionSetting
    {
        public GameObject[] objects;
        public float transitionTime;
        float currentTransitionTime;
        public bool alwaysDoIt;
        public bool blocking;

        bool currentlyBlocking = true;

        public void Init()
        {
            currentTransitionTime = transitionTime;
            currentlyBlocking = blocking;
        }

        public void EvolveTime()
        {
            currentTransitionTime -= Time.deltaTime;
        }

        public bool TransitionEnded()
        {
            // With transitionTime 2 and blocking off, the step ends once about 2 seconds of
            // EvolveTime calls bring the timer to 0 or below.
            return currentTransitionTime <= 0f && transitionTime > 0f && currentlyBlocking == false;
        }

        public void EndTransition()
        {
            currentTransitionTime = 0f;
            currentlyBlocking = false;
        }

        public void EnableObjects()
        {
            foreach (var o in objects)
            {
                o.SetActive(true);
            }
        }

        public void DisableObjects()
        {
            foreach (var o in objects)
            {
                o.SetActive(false);
            }
        }
    }

    [Space(10)] public TransitionSetting[] transitions;

    private bool previousPass;
    private bool justEnabled;
    private bool unblock;
    private int step;

    private void OnEnable()
    {
        justEnabled = true;
        previousPass = false;
        unblock = false;
        ResetTransitions();
    }

    private void ResetTransitions()
    {
        foreach (var t in transitions)
        {
            t.DisableObjects();
        }

        InitializeAllTransitions();
    }

    private void InitializeAllTransitions()
    {
        foreach (var t in transitions)
        {
            t.Init();
        }
    }

    public void Unblock()
    {
        unblock = true;
    }

    void LateUpdate()
    {
        bool pass = (state.Value && !inverseLogic) || (!state.Value && inverseLogic);

        // Resets on every non-passing frame and on the first passing frame, so each new pass
        // starts from the first step with all objects hidden.
        if (!pass || !previousPass)
        {
            ResetTransitions();
        }

        // previousPass is left unchanged here, but the resets on these frames already clear the
        // chain.
        if (!pass)
        {
            justEnabled = false;
            return;
        }

        // If the condition is false on the first frame after enabling, justEnabled is cleared
        // above and nothing is skipped later.
        if (justEnabled)
        {
            ClearUnwantedTransitions();
        }

        // An unblock takes the place of this frame's time step. The current step is hidden, and
        // the next step starts on the following frame.
        if (unblock)
        {
            UnblockLastTransition();
        }
        else
        {
            PerformCurrentTransition();
        }

        previousPass = pass;
        justEnabled = false;
        unblock = false;
    }

    private void ClearUnwantedTransitions()
    {
        foreach (var t in transitions)
        {
            if (t.alwaysDoIt)
            {
                // Stops at the first alwaysDoIt step, so that step and all later steps keep their
                // timers.
                break;
            }

            t.EndTransition();
        }
    }

    private void UnblockLastTransition()
    {
        foreach (var t in transitions)
        {
            if (!t.TransitionEnded())
            {
                t.EndTransition();
                t.DisableObjects();
                return;
            }
        }
    }

    private void PerformCurrentTransition()
    {
        foreach (var t in transitions)
        {
            // Steps that have ended are hidden again each frame. Once every step has ended, none
            // stays active until the next reset.
            if (t.TransitionEnded())
            {
                t.DisableObjects();
            }
            else
            {
                t.EnableObjects();
                t.EvolveTime();
                return;
            }
        }
    }
}
