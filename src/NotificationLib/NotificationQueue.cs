/*
 * Keeps a locked FIFO of notifications that a one-shot timer drains one at a time. Start creates
 * the timer on first use and arms it. Each tick dequeues and sends at most one notification, then
 * re-arms the timer while Working is true. A failed send is stamped and appended to the back, so
 * it is retried after everything queued before it. Stop clears Working and stops the timer.
 */
using System.Collections.Generic;
using System.Timers;
using System;

namespace NotificationLib
{
    public class NotificationQueue
    {
        // in a perfect world, this would probably be a query to a config file/database table..
        private double WorkerDelay = 8000;

        private Queue<Notification> Notifications;
        private Timer WorkerTimer;

        public Boolean Working { get; set; }

        public NotificationQueue()
        {
            Notifications = new Queue<Notification>();
            Working = false;
        }

        public void Add(Notification n)
        {
            // Set only here, so a re-queued failure keeps its first Enqueued time.
            n.Enqueued = DateTime.Now;

            lock(Notifications)
            {
                Notifications.Enqueue(n);
            }
        }

        public void Start()
        {
            Working = true;
            InitializeTimer();
            StartTimer();
        }

        public void Stop()
        {
            Working = false;
            StopTimer();
        }

        private void StopTimer()
        {
            if (WorkerTimer != null)
                WorkerTimer.Stop();
        }

        private void InitializeTimer()
        {
            if(WorkerTimer == null)
            {
                WorkerTimer = new Timer(WorkerDelay);
                WorkerTimer.Elapsed += SendWorker;
                // Firing once per Start means ticks never overlap: SendWorker re-arms only after
                // its send finishes, however slow.
                WorkerTimer.AutoReset = false;
            }
        }

        private void StartTimer()
        {
            WorkerTimer.Start();
        }

        private void SendNotification(Notification n)
        {
            Boolean success;

            try
            {
                success = n.Send();
            }
            catch (Exception)
            {
                // A send that throws is a failure like any other, so the timer is still restarted.
                success = false;
            }

            if (!success)
            {
                // Only failures are stamped; a successful send is simply dropped from the queue.
                n.LastSendAttempt = DateTime.Now;

                lock (Notifications)
                {
                    Notifications.Enqueue(n);
                }
            }
        }

        private void SendWorker(Object o, ElapsedEventArgs e)
        {
            // A tick that lands after Stop does nothing and does not re-arm the timer.
            if (Working)
            {
                Boolean any;

                lock(Notifications)
                {
                    any = (Notifications.Count > 0);
                }

                if (any)
                {
                    Notification n;

                    lock(Notifications)
                    {
                        n = Notifications.Dequeue();
                    }

                    SendNotification(n);
                }

                StartTimer();
            }
        }
    }
}
