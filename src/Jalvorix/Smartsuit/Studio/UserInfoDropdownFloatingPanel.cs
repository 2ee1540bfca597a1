/*
 * Floating panel whose identity is fixed to the user-info dropdown value.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class UserInfoDropdownFloatingPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.USER_INFO_DROPDOWN;
    }
}
