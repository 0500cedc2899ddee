using System;
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.Charting {
    /// <summary>
    /// Descibes set of events stored in Queue. Provides method to port all stored events info to passed UIElement
    /// </summary>
    internal class QueueQueryInstance : IDisposable {

        public void Dispose() {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                // The queue is set to null afterwards, so any later Event, Pull or Neglect call
                // throws NullReferenceException.
                this.m_queue.Clear();
            }
            this.m_queue = null;
        }

        private struct QueuedEvent {
            public RoutedEventHandler handler;
            public RoutedEvent routedEvent;
        }
        /// <summary>
        /// A queue keeps the order handlers were added, so Pull attaches them in that order.
        /// </summary>
        private Queue<QueuedEvent> m_queue = new Queue<QueuedEvent>();

        /// <summary>
        /// Add events to sult to be appended to element which is not yet created
        /// </summary>
        public void Event(RoutedEvent _event, RoutedEventHandler handler) {
            // Duplicates are kept, so the same pair queued twice is attached twice by Pull.
            this.m_queue.Enqueue(new QueuedEvent() { handler = handler, routedEvent = _event });
        }


        /// <summary>
        /// Append handlers from queue to passed element
        /// </summary>
        public void Pull(UIElement element) {
            if(element == null) {
                throw new ArgumentException("Handled FrameworkElement should not be null!");
            }
            if (this.m_queue.Count == 0) {
                return;
            }
            // Entries stay queued after Pull, so the same handlers can be attached to another
            // element or removed later by Neglect.
            foreach(var _event in this.m_queue) {
                element.AddHandler(_event.routedEvent, _event.handler);
            }
        }


        /// <summary>
        /// Remove handledrs from queue from passed element
        /// </summary>
        public void Neglect(UIElement element) {
            if (element == null) {
                throw new ArgumentException("Handled FrameworkElement should not be null!");
            }
            if (this.m_queue.Count == 0) {
                return;
            }
            // Removes each queued pair once; a pair attached twice needs two matching entries to
            // be fully removed.
            foreach (var _event in this.m_queue) {
                element.RemoveHandler(_event.routedEvent, _event.handler);
            }
        }
    }
}
