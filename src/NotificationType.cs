/// <summary>
/// Kind of a notification; picks its colour.
/// </summary>
public enum NotificationType
{
    INFO,
    ALERT,
    ERROR
}
