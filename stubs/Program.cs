using System;
using System.Threading;

namespace NotificationLib.Stubs
{
    /// <summary>
    /// Starts both stand-ins with the settings the README gives and prints what they take until stopped.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            SmtpStandIn mail = new SmtpStandIn(2587, 25, "notifier", "secret");
            PushoverStandIn push = new PushoverStandIn("http://127.0.0.1:8089/", "app-token", "user-key");

            Console.WriteLine("Mail on 127.0.0.1:2587 (STARTTLS, AUTH notifier/secret) and 127.0.0.1:25; push at http://127.0.0.1:8089/1/messages.json (token app-token, user user-key). Ctrl+C stops.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
