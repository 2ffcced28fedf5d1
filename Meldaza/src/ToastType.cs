/*
 * Toast kinds. Success is zero, so an unset ToastType reads as Success.
 */
namespace Meldaza
{
    public enum ToastType
    {
        Success,
        Notification,
        Error
    }
}
