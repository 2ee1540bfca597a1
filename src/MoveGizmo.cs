/*
 * Shows the gizmo at unit scale while an actor is assigned and collapses it to zero scale
 * otherwise.
 */
using UnityEngine;

public class MoveGizmo : MonoBehaviour
{
    public static MoveGizmo I;
    public Jalvorix.Smartsuit.SmartsuitActor actor;

    private void Awake()
    {
        I = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (actor)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = Vector3.zero;
        }
    }
}
