/*
 * Keeps an AnimatorCopyPoseOffset fed by a live actor. Each Update, while no actor is set or the
 * current one is not live, it scans the ActorsManager's live actors. It takes the first live one
 * and re-initializes the copier with that actor's Animator.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class HelperStartAnimatorCopy : MonoBehaviour
{
    public SmartsuitStudioActor actor;
    public AnimatorCopyPoseOffset copypose;

    void GetMySuit()
    {
        if (Jalvorix.Smartsuit.Studio.ActorsManager.I != null)
        {
            foreach (var A in Jalvorix.Smartsuit.Studio.ActorsManager.I.liveActors)
            {
                
                if (A.isLive)
                {
                    actor = A;
                    copypose.source = actor.GetComponent<Animator>();
                    copypose.Init();
                    return;
                }
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // An actor on this same object is dropped so it cannot be its own source.
        if (actor != null && actor.transform == transform)
        {
            actor = null;
            Debug.LogWarning("Do not use self as source.");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (actor == null || !actor.isLive)
        {
            GetMySuit();
        }
    }
}
