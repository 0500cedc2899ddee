namespace ChartingMVVM.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// This class captures UIElement events.
    /// </summary>
    internal class UIElementEventCapturer : IDisposable
    {
        /// <summary>
        /// A value type, so each queue entry is an independent copy of the pair.
        /// </summary>
        private struct CapturedEvent
        {
            public RoutedEventHandler Handler;
            public RoutedEvent RoutedEvent;
        }

        /// <summary>
        /// Queue containing captured events.
        /// </summary>
        private Queue<CapturedEvent> _capturedEvents = new Queue<CapturedEvent>();

        /// <summary>
        /// Constructor
        /// </summary>
        public UIElementEventCapturer()
        {
        }

        /// <summary>
        /// Captures a routed event together with its handler.
        /// </summary>
        /// <param name="routedEvent">Captured routed event</param>
        /// <param name="handler">Captured event handler</param>
        public void AddEventHandler(RoutedEvent routedEvent, RoutedEventHandler handler)
        {
            // Null arguments are not checked here; they surface only when AttachHandlers or
            // DetachHandlers passes them to the element.
            _capturedEvents.Enqueue(new CapturedEvent { Handler = handler, RoutedEvent = routedEvent });
        }

        /// <summary>
        /// Adds added event handlers to passed Ui element
        /// </summary>
        /// <param name="element">Element to add event handlers to</param>
        public void AttachHandlers(UIElement element)
        {
            if (element == null) throw new ArgumentException("Only UIElement is supported.");
            if (_capturedEvents.Count == 0) return;

            // Handlers are added in capture order; capturing the same pair twice attaches it
            // twice, since AddHandler does not skip duplicates.
            foreach (CapturedEvent capturedEvent in _capturedEvents)
            {
                element.AddHandler(capturedEvent.RoutedEvent, capturedEvent.Handler);
            }
        }

        /// <summary>
        /// Removes added event handlers from passed UI element.
        /// </summary>
        /// <param name="element">Command source UIElement</param>
        public void DetachHandlers(UIElement element)
        {
            if (element == null) throw new ArgumentException("Only UIElement is supported.");
            if (_capturedEvents.Count == 0) return;

            foreach (CapturedEvent capturedEvent in _capturedEvents)
            {
                // Removes one registration per captured pair, so detaching after a single attach
                // leaves the element without these handlers.
                element.RemoveHandler(capturedEvent.RoutedEvent, capturedEvent.Handler);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            if (disposing) _capturedEvents.Clear();
            // After disposal the queue is null, so any later call to AddEventHandler,
            // AttachHandlers or DetachHandlers throws NullReferenceException.
            _capturedEvents = null;
        }
    }
}
