/*
 * Records routed event and handler pairs so they can be added to, or removed from, a UIElement as
 * a group in the order they were registered. The entries are kept after use, so the same set can
 * be attached to several elements and later detached from each one.
 */
using System;
using System.Collections.Generic;
using System.Windows;

#nullable disable
internal class RoutedEventHandlerCollection : IDisposable
{
  /// <summary>
  /// Enumeration never dequeues, so entries stay in the queue after AttachTo or DetachFrom.
  /// </summary>
  private Queue<RoutedEventHandlerCollection.HandlerEntry> m_handlers = new Queue<RoutedEventHandlerCollection.HandlerEntry>();

  public void Dispose()
  {
    GC.SuppressFinalize((object) this);
    this.Dispose(true);
  }

  private void Dispose(bool disposing)
  {
    if (disposing)
      this.m_handlers.Clear();
    // Once disposed, the queue is null, so no other method may be called afterwards.
    this.m_handlers = (Queue<RoutedEventHandlerCollection.HandlerEntry>) null;
  }

  public void AddHandler(RoutedEvent routedEvent, RoutedEventHandler handler)
  {
    this.m_handlers.Enqueue(new RoutedEventHandlerCollection.HandlerEntry()
    {
      Handler = handler,
      Event = routedEvent
    });
  }

  public void RemoveHandler(RoutedEvent routedEvent, RoutedEventHandler handler)
  {
    throw new NotImplementedException(tawgm.rbqwg(18388));
  }

  /// <summary>
  /// A null element throws, and an empty collection does nothing; attaching twice to one element
  /// registers each handler twice.
  /// </summary>
  public void AttachTo(UIElement element)
  {
    if (element == null)
      throw new ArgumentException(tawgm.rbqwg(18413));
    if (this.m_handlers.Count == 0)
      return;
    foreach (RoutedEventHandlerCollection.HandlerEntry entry in this.m_handlers)
      element.AddHandler(entry.Event, (Delegate) entry.Handler);
  }

  public void DetachFrom(UIElement element)
  {
    if (element == null)
      throw new ArgumentException(tawgm.rbqwg(18354));
    if (this.m_handlers.Count == 0)
      return;
    foreach (RoutedEventHandlerCollection.HandlerEntry entry in this.m_handlers)
      element.RemoveHandler(entry.Event, (Delegate) entry.Handler);
  }

  private struct HandlerEntry
  {
    public RoutedEventHandler Handler;
    public RoutedEvent Event;
  }
}
