/*
 * Tells primary and backup email apart. Primary is the zero default.
 */
namespace Meldaza.ViewModels
{
    public enum EmailType
    {
        Primary,
        Backup
    }

}
