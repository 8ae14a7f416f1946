/*
 * Drives NotificationQueue with TestNotification, which records each Send call's title in a shared
 * list and fails a set number of times, either by returning false or by throwing. The one test
 * checks the send order across ticks about 8 s apart and that failures go to the back and are
 * retried. It also checks that LastSendAttempt is set after a failure but not after a success, and
 * that Stop ends sending. The test runs for about 54 s.
 */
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
            public Boolean Throws { get; set; }
            public List<string> Sent { get; set; }

            public override Boolean Send()
            {
                lock (Sent)
                {
                    Sent.Add(Title);
                }

                // The post-decrement compares the old count: with Failures = 1, the first call
                // fails and leaves 0, and the second call succeeds.
                Boolean failed = Failures-- > 0;
                if (failed && Throws)
                    throw new InvalidOperationException(Title);

                return !failed;
            }
        }

        [Fact]
        public void FailedOrThrowingSendGoesToTheBackAndIsSentOnALaterTickUntilStop()
        {
            List<string> sent = new List<string>();
            TestNotification flaky = new TestNotification { Title = "flaky", Failures = 1, Sent = sent };
            TestNotification broken = new TestNotification { Title = "broken", Failures = 1, Throws = true, Sent = sent };
            TestNotification steady = new TestNotification { Title = "steady", Sent = sent };
            NotificationQueue queue = new NotificationQueue();

            queue.Add(flaky);
            queue.Add(broken);
            queue.Add(steady);
            queue.Start();

            // Ticks come about every 8 s: the failure at 8 s, the throw at 16 s, steady at 24 s, the
            // retries at 32 s and 40 s.
            Thread.Sleep(12000);
            Assert.Equal(new[] { "flaky" }, sent);
            Assert.NotEqual(default(DateTime), flaky.LastSendAttempt);

            Thread.Sleep(32000);
            Assert.Equal(new[] { "flaky", "broken", "steady", "flaky", "broken" }, sent);
            Assert.Equal(default(DateTime), steady.LastSendAttempt);

            queue.Stop();
            queue.Add(new TestNotification { Title = "late", Sent = sent });
            Thread.Sleep(10000);
            // After Stop, ten more seconds pass and the late item is never sent.
            Assert.Equal(5, sent.Count);
        }
    }
}
