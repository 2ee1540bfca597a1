/*
 * Maps a bool to one of two configured colors and passes the chosen color on through its event.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class BoolToColorBehaviour : MonoBehaviour
{
    [SerializeField]
    private Color _trueColor;
    [SerializeField]
    private Color _falseColor;

    [SerializeField]
    private UnityEventColor _onTrigger;

    public void Trigger(bool state)
    {
        _onTrigger.Invoke(state ? _trueColor : _falseColor);
    }
}
}
