using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class ClickBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _leftClickDown;
        [SerializeField]
        private UnityEvent _rightClickDown;
        [SerializeField]
        private UnityEvent _middleClickDown;

        /// <summary>
        /// OnMouseOver needs a collider on this object; each button is checked on its own, so
        /// several can fire in one frame.
        /// </summary>
        private void OnMouseOver()
        {
            if (Input.GetMouseButtonDown(0))
                _leftClickDown.Invoke();
            if (Input.GetMouseButtonDown(1))
                _rightClickDown.Invoke();
            if (Input.GetMouseButtonDown(2))
                _middleClickDown.Invoke();
        }
    }
}
