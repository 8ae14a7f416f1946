/// <summary>
/// Pushover sends these numbers unchanged; e-mail maps Emergency to High.
/// </summary>
public enum NotificationPriority : short
{
    Low = -1,
    NormalMedium = 0,
    High = 1,
    Emergency = 2
}
