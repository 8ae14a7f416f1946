using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace NotificationLib.Tests
{
    public class NotificationQueueTests
    {
        private class TestNotification : Notification
        {
            public int Failures { get; set; }
            public List<string> Sent { get; set; }

            public override Boolean Send()
            {
                lock (Sent)
                {
                    Sent.Add(Title);
                }

                return Failures-- <= 0;
            }
        }

        [Fact]
        public void FailedSendGoesToTheBackAndIsSentOnALaterTickUntilStop()
        {
            List<string> sent = new List<string>();
            TestNotification flaky = new TestNotification { Title = "flaky", Failures = 1, Sent = sent };
            TestNotification steady = new TestNotification { Title = "steady", Sent = sent };
            NotificationQueue queue = new NotificationQueue();

            queue.Add(flaky);
            queue.Add(steady);
            queue.Start();

            // Ticks come about every 8 s: the failure at 8 s, steady at 16 s, the retry at 24 s.
            Thread.Sleep(12000);
            Assert.Equal(new[] { "flaky" }, sent);
            Assert.NotEqual(default(DateTime), flaky.LastSendAttempt);

            Thread.Sleep(16000);
            Assert.Equal(new[] { "flaky", "steady", "flaky" }, sent);
            Assert.Equal(default(DateTime), steady.LastSendAttempt);

            queue.Stop();
            queue.Add(new TestNotification { Title = "late", Sent = sent });
            Thread.Sleep(10000);
            Assert.Equal(3, sent.Count);
        }
    }
}
