/*
 * Sends a notification as a plain-text SMTP e-mail through the server named in its config, and
 * reports success as a bool. The constructor stores the config and parses the recipient address.
 * Send maps the config's priority onto MailPriority and adds SSL, port and credentials only for
 * user-and-password authentication. It disposes the client and message whether sending succeeds or
 * fails.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace NotificationLib
{
    public class EmailNotification : Notification
    {
        public string MailServer { get; set; }
        public MailAddress To { get; set; }
        protected EmailNotificationConfig Config { get; set; }

        public EmailNotification(EmailNotificationConfig config, string title, string message, string to)
        {
            Config = config;

            // MailAddress throws here on a null or malformed address, so a bad recipient fails at
            // construction rather than at Send.
            To = new MailAddress(to);

            Title = title;
            Message = message;
        }

        public override Boolean Send()
        {
            // The sender and every setting below come from Config, not from this object's own
            // properties, so Config must be set before Send.
            MailMessage mailMessage = new MailMessage(Config.FromAddress, To);

            mailMessage.Subject = Title;
            mailMessage.Body = Message;
            mailMessage.IsBodyHtml = false;

            // MailPriority has only three levels, so Emergency collapses to High; an unlisted
            // value keeps the message's default Normal priority.
            switch(Config.Priority)
            {
                case NotificationPriority.Low:
                    mailMessage.Priority = MailPriority.Low;
                    break;
                case NotificationPriority.NormalMedium:
                    mailMessage.Priority = MailPriority.Normal;
                    break;
                case NotificationPriority.High:
                    mailMessage.Priority = MailPriority.High;
                    break;
                case NotificationPriority.Emergency:
                    mailMessage.Priority = MailPriority.High;
                    break;
            }

            SmtpClient client = new SmtpClient(Config.MailServer);

            try
            {

                // For Anonymous, the client keeps its default port and no SSL or credentials.
                if (Config.AuthenticationType == EmailNotificationAuthenticationType.UserAndPass)
                {
                    client.Port = Config.MailServerPort;
                    client.EnableSsl = true;
                    client.Credentials = new NetworkCredential(Config.Username, Config.Password);
                }

                client.Send(mailMessage);

                return true;
            }
            catch (Exception)
            {
                // Any failure, including SmtpException, becomes false, which the queue treats as a
                // reason to retry.
                return false;
            }
            finally
            {
                // The client and message are disposed on every path, including early returns.
                if (client != null)
                    client.Dispose();

                mailMessage.Dispose();
            }
        }

    }
}

/// <summary>
/// Chooses whether Send sets port, SSL and credentials; only UserAndPass does.
/// </summary>
public enum EmailNotificationAuthenticationType : short
{
    Anonymous = 0,
    UserAndPass = 1
}
