/*
 * Compares an incoming string with the target using ordinal equality and runs the match or
 * mismatch event. Two nulls count as a match.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class CompareStringBehaviour : MonoBehaviour
{
    [SerializeField]
    private string target;
    public UnityEvent _onMatch;
    public UnityEvent _onMissMatch;

    public void Compare(string value)
    {
        if(value == target)
            _onMatch.Invoke();
        else
            _onMissMatch.Invoke();
    }
}
}
