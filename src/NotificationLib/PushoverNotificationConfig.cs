/*
 * Settings read by PushoverNotification.Send; ApiUrl has a default endpoint, and Device and Sound
 * are sent only when non-null.
 */
namespace NotificationLib
{
    public class PushoverNotificationConfig : NotificationConfig
    {
        public string ApiUrl { get; set; } = "https://api.pushover.net/1/messages.json";
        public string ApiKey { get; set; }
        public NotificationPriority Priority { get; set; }
        public string Device { get; set; }
        public string Sound { get; set; }
    }
}
