/*
 * Replaces a Selectable's whole ColorBlock with the struct passed in. If no target is assigned,
 * Start uses this object's Selectable, so calls must come after Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class SetSelectableColorBlock : MonoBehaviour
    {
        [SerializeField] private Selectable _target;

        private void Start()
        {
            if (!_target)
            {
                _target = GetComponent<Selectable>();
            }
        }

        public void SetColorBlock(ColorBlock value)
        {
            _target.colors = value;
        }
    }
}
