/*
 * Declares the modal panel kinds, the modal identities and an interface with a single
 * DontShowAgain method.
 */
namespace Studio.Scripts.Modal
{
    public enum ModalPanelType
    {
        DIALOG,
        CONFIRMATION,
        QUESTION
    }

    /// <summary>
    /// Rules are matched by member name, so renaming a member breaks its rule lookup.
    /// </summary>
    public enum ModalIdentity
    {
        FORWARD_SINGLE_RECIPIENT_RESTRICTION,
        FORWARD_SINGLE_INTEGRATION_RESTRICTION,
        AlertModal,
        OkayCancel
    }
    public interface IModalManager {
        void DontShowAgain ();
    }
}
