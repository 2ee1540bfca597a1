/*
 * Sets the target's sizeDelta.x to a given value and keeps sizeDelta.y; if no target is assigned,
 * Start uses this object's RectTransform.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class SetRectTransformWidth : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;

        private void Start()
        {
            if (!_target)
            {
                _target = GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// sizeDelta is the size beyond the anchors, so this equals the width only when both
        /// horizontal anchors coincide.
        /// </summary>
        public void SetWidth(float value)
        {
            _target.sizeDelta = new Vector2(value, _target.sizeDelta.y);
        }
    }
}
