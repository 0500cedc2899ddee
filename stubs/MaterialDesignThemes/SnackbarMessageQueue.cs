// Stand-in for MaterialDesignThemes' SnackbarMessageQueue: keeps the queued messages in order for a Snackbar to show.
using System;
using System.Collections.Generic;

namespace MaterialDesignThemes.Wpf
{
    public class SnackbarMessageQueue
    {
        private readonly Queue<object> pending = new Queue<object>();

        /// <summary>Raised on each Enqueue, so a Snackbar bound to this queue can show the message.</summary>
        public event EventHandler MessageQueued;

        public void Enqueue(object content)
        {
            if (content == null) throw new ArgumentNullException(nameof(content));
            lock (pending) pending.Enqueue(content);
            MessageQueued?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Takes the oldest message, or null when none is waiting.</summary>
        public object Dequeue()
        {
            lock (pending) return pending.Count > 0 ? pending.Dequeue() : null;
        }
    }
}
