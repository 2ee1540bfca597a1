/*
 * Moves the target to a given local x and keeps its local y; if no target is assigned, Start uses
 * this object's RectTransform.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class SetRectTransformX : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;

        private void Start()
        {
            if (!_target)
            {
                _target = GetComponent<RectTransform>();
            }
        }

        public void SetX(float value)
        {
            // The Vector2 converts to a Vector3 with z = 0, so any local z offset is cleared.
            _target.localPosition = new Vector2(value, _target.localPosition.y);
        }
    }
}
