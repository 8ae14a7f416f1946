/*
 * Checks PushoverNotification.Send against three endpoints: a PushoverStandIn on port 8090 shared
 * through the class fixture, a bare HttpListener on 8091 that answers one request with 503, and
 * port 8092, where nothing listens. Send is expected to return true once the service has answered,
 * even with a 400 rejection. It is expected to return false after a server error or a failed
 * connection, so that only those cases are retried.
 */
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;
using NotificationLib.Stubs;
using Xunit;

namespace NotificationLib.Tests
{
    public class PushServiceFixture
    {
        public PushoverStandIn Service { get; private set; }

        public PushServiceFixture()
        {
            Service = new PushoverStandIn("http://127.0.0.1:8090/", "app-token", "user-key");
        }
    }

    public class PushoverNotificationTests : IClassFixture<PushServiceFixture>
    {
        private PushoverStandIn Service;

        public PushoverNotificationTests(PushServiceFixture fixture)
        {
            Service = fixture.Service;
            Service.Messages.Clear();
        }

        private static PushoverNotificationConfig Config(string url, string token)
        {
            return new PushoverNotificationConfig { ApiUrl = url + "1/messages.json", ApiKey = token };
        }

        [Theory]
        [InlineData(NotificationPriority.Emergency, "2", null, null)]
        [InlineData(NotificationPriority.Low, "-1", "phone", "siren")]
        public void SendPostsTheForm(NotificationPriority priority, string number, string device, string sound)
        {
            PushoverNotificationConfig config = Config("http://127.0.0.1:8090/", "app-token");
            config.Priority = priority;
            config.Device = device;
            config.Sound = sound;

            Assert.True(new PushoverNotification(config, "user-key", "Disk full", "Volume D is at 99%.").Send());

            NameValueCollection form = Assert.Single(Service.Messages);
            Assert.Equal("app-token", form["token"]);
            Assert.Equal("user-key", form["user"]);
            Assert.Equal("Disk full", form["title"]);
            Assert.Equal("Volume D is at 99%.", form["message"]);
            // NameValueCollection gives null for keys that were not posted, so the null device and
            // sound in the first case assert that those fields are left out.
            Assert.Equal(number, form["priority"]);
            Assert.Equal(device, form["device"]);
            Assert.Equal(sound, form["sound"]);
        }

        [Fact]
        public void RejectedRequestCountsAsDone()
        {
            PushoverNotification push = new PushoverNotification(Config("http://127.0.0.1:8090/", "wrong-token"), "user-key", "t", "m");

            Assert.True(push.Send());
            Assert.Empty(Service.Messages);
        }

        [Fact]
        public void ServerErrorIsRetried()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8091/");
            listener.Start();
            // Answers exactly one request with 503 and then closes it.
            Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.StatusCode = 503;
                context.Response.Close();
            });

            PushoverNotification push = new PushoverNotification(Config("http://127.0.0.1:8091/", "app-token"), "user-key", "t", "m");

            Assert.False(push.Send());
            listener.Stop();
        }

        [Fact]
        public void NoResponseIsRetried()
        {
            // Nothing listens on 8092, so the connection is refused.
            PushoverNotification push = new PushoverNotification(Config("http://127.0.0.1:8092/", "app-token"), "user-key", "t", "m");

            Assert.False(push.Send());
        }
    }
}
