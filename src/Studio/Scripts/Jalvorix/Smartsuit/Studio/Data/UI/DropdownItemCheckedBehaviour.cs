/*
 * When each item starts, the item whose index equals the dropdown's current value fires
 * _onSelected and every other item fires _onNotSelected. With a value of 2, only the item at index
 * 2 gets _onSelected.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownItemCheckedBehaviour : DropdownItemExtension
    {
        [SerializeField] private UnityEvent _onSelected;
        [SerializeField] private UnityEvent _onNotSelected;

        protected override void ItemStart()
        {
            if (Dropdown.value == GetIndex())
            {
                _onSelected.Invoke();
            }
            else
            {
                _onNotSelected.Invoke();
            }
        }
    }
}
