/*
 * Fires onStart once, in Unity's Start, before this object's first Update.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class StartBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent onStart;

        private void Start()
        {
            onStart.Invoke();
        }
    }
}
