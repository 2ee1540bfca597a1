/*
 * Wraps a Monkey built from this transform: Start creates it, LateUpdate advances it every frame
 * and zeroes it on zeroKey, and the editor draws its gizmos when not playing.
 */
using UnityEngine;
using Jalvorix.Smartsuit;

public class MonkeyCollider : MonoBehaviour
{

    public KeyCode zeroKey;

    Monkey monkey;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        monkey = new Monkey(transform);
    }

    public void ZeroPosition()
    {
        if (enabled == false)
        {
            return;
        }

        monkey.ZeroPosition();
    }
    public void MonkeyThisPosition()
    {
        monkey.MonkeyThisPosition();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(zeroKey))
        {
            ZeroPosition();
        }
        monkey.Update();
    }


    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            return;
        }
        // monkey is only set by Init, so in edit mode gizmos appear only after Init has run.
        if (monkey != null)
        {
            monkey.DrawGizmos();
        }
    }
}
