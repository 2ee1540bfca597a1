/*
 * Clears the EventSystem's current selection, but only when the selected object is the one given,
 * so other selections are left alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DeselectableBehaviour : MonoBehaviour
{
    public void DeselectIfSelected()
    {
        DeselectObjectIfSelected(this.gameObject);
    }

    public void DeselectIfSelectedWaitOneFrame()
    {
        StartCoroutine(DeselectInOneFrame());
    }

    /// <summary>
    /// yield return null resumes on the next frame, so selection changes made later in this frame
    /// are in place before the check.
    /// </summary>
    private IEnumerator DeselectInOneFrame()
    {
        yield return null;
        DeselectObjectIfSelected(this.gameObject);
    }

    public void DeselectObjectIfSelected(GameObject obj)
    {
        if (EventSystem.current.currentSelectedGameObject == obj)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
}
