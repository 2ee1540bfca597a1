/*
 * Raises _onItemStart with this item's index when the item starts, so inspector handlers receive
 * each entry's position.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownItemBehaviour : DropdownItemExtension
    {
        [UnityEngine.SerializeField] UnityEventInt _onItemStart;

        protected override void ItemStart()
        {
            _onItemStart.Invoke(GetIndex());
        }
    }
}
