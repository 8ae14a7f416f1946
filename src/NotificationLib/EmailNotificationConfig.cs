/*
 * Settings read by EmailNotification.Send; NotificationConfig is an empty base shared with the
 * Pushover settings.
 */
using System.Net.Mail;

namespace NotificationLib
{
    public abstract class NotificationConfig
    {
    }

    public class EmailNotificationConfig : NotificationConfig
    {
        public string MailServer { get; set; }
        /// <summary>
        /// Applied only for UserAndPass authentication; as a short it can hold ports up to 32767.
        /// </summary>
        public short MailServerPort { get; set; }
        public EmailNotificationAuthenticationType AuthenticationType { get; set; }
        public NotificationPriority Priority { get; set; }
        public MailAddress FromAddress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
