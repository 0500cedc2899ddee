/*
 * Collects routed event and handler pairs and attaches or detaches all of them on a UIElement in
 * the order they were added. The queue is only iterated, never drained, so the same set can be
 * attached to an element with SetHandlers and later taken off the same element with
 * RemoveHandlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

internal class RoutedEventHandlerQueue : IDisposable
{
    private struct RouteEventHolder
    {
        public RoutedEventHandler handler;
        public RoutedEvent routedEvent;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            pieces.Clear();
        }
        pieces = null;
    }

    private Queue<RouteEventHolder> pieces = new Queue<RouteEventHolder>();
    public RoutedEventHandlerQueue()
    {

    }

    public void AddHandler(RoutedEvent routedEvent, RoutedEventHandler handler)
    {
        pieces.Enqueue(new RouteEventHolder() { handler = handler, routedEvent = routedEvent });
    }

    public void SetHandlers(UIElement element)
    {
        if (element == null)
        {
            throw new ArgumentException("element");
        }
        // A null element throws first, then an empty queue returns without touching the element.
        if (this.pieces.Count == 0)
        {
            return;
        }
        foreach (RouteEventHolder point in this.pieces)
        {
            element.AddHandler(point.routedEvent, point.handler);
        }
    }

    public void RemoveHandlers(UIElement element)
    {
        if (element == null)
        {
            throw new ArgumentException("element");
        }
        if (this.pieces.Count == 0)
        {
            return;
        }
        foreach (RouteEventHolder point in this.pieces)
        {
            // Removes the pairs SetHandlers attached; each call matches both the event and the
            // handler.
            element.RemoveHandler(point.routedEvent, point.handler);
        }
    }
}
