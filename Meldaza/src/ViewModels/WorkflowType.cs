/*
 * Kinds of account workflow. Activation, at value zero, is the unset default.
 */
namespace Meldaza.ViewModels
{
    public enum WorkflowType
    {
        Activation,
        Recovery,
        BackupEmail,
        DeleteAccount,
        ChangePassword
    }
}
