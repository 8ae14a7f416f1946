using System.Net;
using System.Net.Mail;
using System.Threading;

namespace NotificationLib.Example
{
    /// <summary>
    /// Queues one mail and one push made from its two arguments, title and message, for the stand-ins
    /// that `dotnet run --project stubs` starts.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The mail stand-in's certificate is self-signed.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;

            EmailNotificationConfig mail = new EmailNotificationConfig
            {
                MailServer = "127.0.0.1",
                MailServerPort = 2587,
                AuthenticationType = EmailNotificationAuthenticationType.UserAndPass,
                FromAddress = new MailAddress("notifier@example.com"),
                Username = "notifier",
                Password = "secret"
            };

            PushoverNotificationConfig push = new PushoverNotificationConfig
            {
                ApiUrl = "http://127.0.0.1:8089/1/messages.json",
                ApiKey = "app-token"
            };

            NotificationQueue queue = new NotificationQueue();
            queue.Add(new EmailNotification(mail, args[0], args[1], "ops@example.com"));
            queue.Add(new PushoverNotification(push, "user-key", args[0], args[1]));

            queue.Start();
            Thread.Sleep(24000);
            queue.Stop();
        }
    }
}
