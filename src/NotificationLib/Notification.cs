using System;
using System.Timers;

namespace NotificationLib
{
    /// <summary>
    /// Base for anything the queue can send. Send returns false to have the queue put the item back
    /// for a later retry.
    /// </summary>
    public abstract class Notification
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public NotificationPriority Priority { get; set; }
        public DateTime Enqueued { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastSendAttempt { get; set; }

        public abstract Boolean Send();

        protected void Initialize(string message, string title, NotificationPriority priority)
        {
            Message = message;
            Title = title;
            Priority = priority;
            // Only subclasses that call this get Created set; the e-mail and push constructors
            // assign fields directly.
            Created = DateTime.Now;
        }
    }
}
