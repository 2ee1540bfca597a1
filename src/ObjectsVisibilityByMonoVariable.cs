/*
 * Shows or hides the listed objects from a MonoVariable, optionally inverted. When the condition
 * turns true, an optional transition object is shown for transitionTime seconds. While that
 * countdown runs, the objects keep their state. Once it reaches zero, the objects take the pass
 * state and the transition object hides. The frame right after OnEnable never starts a transition.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

[ExecuteInEditMode]
public class ObjectsVisibilityByMonoVariable : MonoBehaviour
{
    public MonoVariable state;
    public bool inverseLogic;
    public List<GameObject> objects;

    [Space(20)] public GameObject transition;

    public float transitionTime;
    private float currentTransition;
    private bool previousPass;
    private bool justEnabled;

    void OnEnable()
    {
        justEnabled = true;
    }

    void LateUpdate()
    {
        foreach (var o in objects)
        {
            var pass = (state.Value && !inverseLogic) || (!state.Value && inverseLogic);

            if (transition && !justEnabled)
            {
                // previousPass is reassigned by each object in this loop, so only the first
                // object's iteration can see the false-to-true change.
                if (pass && !previousPass)
                {
                    currentTransition = transitionTime;
                }
            }

            // The timer counts down once a frame, on the first object; previousPass is shared
            // across objects.
            if (o == objects[0]) currentTransition -= Time.deltaTime;

            // With transitionTime 0.5, the objects switch about half a second after the rising
            // edge.
            if (currentTransition <= 0)
            {
                o.SetActive(pass);
                if (transition)
                {
                    transition.SetActive(false);
                }
            }
            else if (transition)
            {
                transition.SetActive(true);
            }

            previousPass = pass;
        }
        justEnabled = false;
    }
}
