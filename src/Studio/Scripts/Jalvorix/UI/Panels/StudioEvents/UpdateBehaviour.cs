/*
 * Fires onUpdate every frame while this component is enabled and active.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class UpdateBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent onUpdate;

        private void Update()
        {
            onUpdate.Invoke();
        }
    }
}
