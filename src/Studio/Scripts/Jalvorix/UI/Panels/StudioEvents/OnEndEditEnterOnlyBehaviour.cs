/*
 * Passes an end-of-edit call on to OnEndEditEnterOnly only when Return or keypad Enter went down
 * in that same frame, so an edit ended by clicking away or by another key raises nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class OnEndEditEnterOnlyBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent OnEndEditEnterOnly;

        public void OnEndEdit()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (OnEndEditEnterOnly != null)
                {
                    OnEndEditEnterOnly.Invoke();
                }
            }
        }
    }
}
