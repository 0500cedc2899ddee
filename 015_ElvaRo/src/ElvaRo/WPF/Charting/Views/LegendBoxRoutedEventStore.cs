// Routed-event handler store of a legend box. Handlers added while the box has no chart are kept here; when the
// box gets a chart they are added to it, and when the box is disposed they are removed from it again. The handlers
// stay listed after the hand-over, so the removal on dispose also covers them (RemoveHandler ignores a handler that
// is not attached).
using System;
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.Charting.Views
{
    internal class LegendBoxRoutedEventStore : IDisposable
    {
        private List<KeyValuePair<RoutedEvent, Delegate>> m_handlers = new List<KeyValuePair<RoutedEvent, Delegate>>();

        internal void Add(RoutedEvent routedEvent, Delegate handler)
        {
            m_handlers.Add(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
        }

        internal void Remove(RoutedEvent routedEvent, Delegate handler)
        {
            m_handlers.Remove(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
        }

        internal void AddHandlersTo(UIElement chart)
        {
            foreach (KeyValuePair<RoutedEvent, Delegate> entry in m_handlers)
            {
                chart.AddHandler(entry.Key, entry.Value);
            }
        }

        internal void RemoveHandlersFrom(UIElement chart)
        {
            foreach (KeyValuePair<RoutedEvent, Delegate> entry in m_handlers)
            {
                chart.RemoveHandler(entry.Key, entry.Value);
            }
        }

        public void Dispose()
        {
            m_handlers.Clear();
        }
    }
}
