/*
 * Declares the notification kinds and the visual themes as plain enum values.
 */
namespace Draderex
{
    public enum NotificationType
    {
        Confirmation,
        Notification,
        Success,
        Error,
        Warning
    }

    public enum Theme
    {
        Light,
        Dark,
        Enterprise,
        Custom
    }
}
