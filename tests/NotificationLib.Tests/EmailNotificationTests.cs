using System.Net;
using System.Net.Mail;
using NotificationLib.Stubs;
using Xunit;

namespace NotificationLib.Tests
{
    public class MailServerFixture
    {
        public SmtpStandIn Server { get; private set; }

        public MailServerFixture()
        {
            Server = new SmtpStandIn(2588, 25, "notifier", "secret");
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
        }
    }

    public class EmailNotificationTests : IClassFixture<MailServerFixture>
    {
        private SmtpStandIn Server;

        public EmailNotificationTests(MailServerFixture fixture)
        {
            Server = fixture.Server;
            // This runs before each test, so Assert.Single and Assert.Empty below see only that
            // test's messages.
            Server.Messages.Clear();
        }

        private static EmailNotificationConfig Config(EmailNotificationAuthenticationType type, string password, short port)
        {
            return new EmailNotificationConfig
            {
                MailServer = "127.0.0.1",
                MailServerPort = port,
                AuthenticationType = type,
                FromAddress = new MailAddress("notifier@example.com"),
                Username = "notifier",
                Password = password
            };
        }

        [Fact]
        public void UserAndPassDeliversThroughStartTls()
        {
            EmailNotification email = new EmailNotification(Config(EmailNotificationAuthenticationType.UserAndPass, "secret", 2588), "Disk full", "Volume D is at 99%.", "ops@example.com");

            Assert.True(email.Send());

            string raw = Assert.Single(Server.Messages);
            Assert.Contains("From: notifier@example.com", raw);
            Assert.Contains("To: ops@example.com", raw);
            Assert.Contains("Subject: Disk full", raw);
            Assert.Contains("Volume D is at 99%.", raw);
        }

        /// <summary>
        /// Low should give X-Priority 5, and High and Emergency should both give 1. NormalMedium
        /// must leave the header out entirely.
        /// </summary>
        [Theory]
        [InlineData(NotificationPriority.Low, "X-Priority: 5")]
        [InlineData(NotificationPriority.NormalMedium, null)]
        [InlineData(NotificationPriority.High, "X-Priority: 1")]
        [InlineData(NotificationPriority.Emergency, "X-Priority: 1")]
        public void ConfigPrioritySetsMailPriority(NotificationPriority priority, string header)
        {
            EmailNotificationConfig config = Config(EmailNotificationAuthenticationType.UserAndPass, "secret", 2588);
            config.Priority = priority;

            Assert.True(new EmailNotification(config, "t", "m", "ops@example.com").Send());

            string raw = Assert.Single(Server.Messages);
            if (header == null)
                Assert.DoesNotContain("X-Priority", raw);
            else
                Assert.Contains(header, raw);
        }

        [Fact]
        public void WrongPasswordReturnsFalseAndDeliversNothing()
        {
            // The AUTH-required endpoint refuses the wrong password, so Send must report false
            // without throwing, and the store stays empty.
            EmailNotification email = new EmailNotification(Config(EmailNotificationAuthenticationType.UserAndPass, "wrong", 2588), "t", "m", "ops@example.com");

            Assert.False(email.Send());
            Assert.Empty(Server.Messages);
        }

        [Fact]
        public void AnonymousDeliversThroughPort25()
        {
            // This passes port 0 and a null password, yet the test still expects the message to
            // arrive through the auth-free port-25 endpoint.
            EmailNotification email = new EmailNotification(Config(EmailNotificationAuthenticationType.Anonymous, null, 0), "Anonymous", "m", "ops@example.com");

            Assert.True(email.Send());
            Assert.Contains("Subject: Anonymous", Assert.Single(Server.Messages));
        }

        [Fact]
        public void UnreachableServerReturnsFalse()
        {
            // Nothing listens on 2599, so the connection fails and Send must report false rather
            // than throw.
            EmailNotification email = new EmailNotification(Config(EmailNotificationAuthenticationType.UserAndPass, "secret", 2599), "t", "m", "ops@example.com");

            Assert.False(email.Send());
        }
    }
}
