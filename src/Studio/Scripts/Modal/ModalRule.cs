/*
 * Per-modal settings: whether the user has disabled it, whether its action still runs while
 * disabled, and whether it can be disabled.
 */
using System;

namespace Studio.Scripts.Modal
{
    [Serializable]
    public class ModalRule : global::Jalvorix.Smartsuit.IValuable
    {
        public ModalIdentity identity;
        public BoolReference userDisabled;
        public BoolReference doActionIfUserDisabled;
        public BoolReference canUserDisable;

        /// <summary>
        /// Gives the same identity.ToString() key that ModalFactory passes to FindByStringValue.
        /// </summary>
        public string AsValue() => identity.ToString();
    }
}
