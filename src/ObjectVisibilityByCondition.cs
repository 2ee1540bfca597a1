/*
 * Shows or hides a list of objects each LateUpdate by a condition that a subclass supplies through
 * GetState, which inverseLogic can invert. When a transition object is set and the condition turns
 * true, the objects keep their state for transitionTime while the transition object is shown. The
 * first frame after enabling starts no transition.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public abstract class ObjectVisibilityByCondition : MonoBehaviour
{
    public bool inverseLogic;
    public List<GameObject> objects;

    [Space(20)]
    public GameObject transition;
    public float transitionTime;

    float currentTransition;

    bool previousPass;
    bool justEnabled;
    public abstract bool GetState();

    void OnEnable()
    {
        justEnabled = true;
    }

    void LateUpdate()
    {
        Performance.Measure("ObjectVisibilityByCondition", () =>
        {
            foreach (GameObject go in objects)
            {
                // pass is GetState() XOR inverseLogic: with inverseLogic set, a false state shows
                // the objects.
                bool pass = GetState() && !inverseLogic || !GetState() && inverseLogic;
                if (transition && !justEnabled)
                {
                    if (pass && !previousPass)
                    {
                        this.currentTransition = this.transitionTime;
                    }
                }

                // The countdown runs once a frame, on the first object, so every object waits the
                // whole transitionTime.
                if (go == objects[0]) currentTransition -= Time.deltaTime;
                if (currentTransition <= 0)
                {
                    go.SetActive(pass);
                    if (transition) transition.SetActive(false);
                }
                else
                {
                    if (transition) transition.SetActive(true);
                }

                previousPass = pass;
            }

            // Cleared after the first frame, so only changes seen later start a transition.
            justEnabled = false;
        });
    }
}
