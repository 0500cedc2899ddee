/*
 * Queues pairs of routed event and handler so they can be attached to a UIElement later. Register
 * adds every queued pair to an element in the order the pairs were added, and Unregister removes
 * the same pairs. Neither call empties the queue, so the same set can be applied to more than one
 * element.
 */
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Special structure for storing violating events
    /// until they can be registered to controls
    /// </summary>
    internal class RoutedEventStorage : System.IDisposable
    {
        #region IDisposable Members
        /// <summary>
        /// The finalizer is suppressed before the queue is released. After Dispose the queue is
        /// null, so the instance must not be used again.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The queue is cleared only on an explicit dispose, but the reference is dropped in
            // either case.
            if (disposing)
                m_qEventData.Clear();
            m_qEventData = null;
        }
        #endregion


        private struct RoutedEventData
        {
            public System.Windows.RoutedEventHandler Handler;
            public System.Windows.RoutedEvent Event;
        }

        private System.Collections.Generic.Queue<RoutedEventData> m_qEventData = new System.Collections.Generic.Queue<RoutedEventData>();

        public RoutedEventStorage() { }

        public void Add(System.Windows.RoutedEvent targetEvent, System.Windows.RoutedEventHandler handler)
        {
            m_qEventData.Enqueue(new RoutedEventData() { Handler = handler, Event = targetEvent });
        }

        public void Remove(System.Windows.RoutedEvent targetEvent, System.Windows.RoutedEventHandler handler)
        {
            throw new System.NotImplementedException("Remove from queue not implemented for RoutedEventStorage");
        }

        public void Register(System.Windows.UIElement registrar)
        {
            // The null check comes before the empty check, so a null registrar throws even when
            // nothing is queued.
            if (registrar == null)
                throw new System.ArgumentException("Null registrar given for registering events.");
            if (m_qEventData.Count == 0)
                return;

            // Iterating the queue does not dequeue anything, so the pairs remain for later
            // Unregister calls or for other elements.
            foreach (RoutedEventData data in m_qEventData)
                registrar.AddHandler(data.Event, data.Handler);
        }

        public void Unregister(System.Windows.UIElement registrar)
        {
            if (registrar == null)
                throw new System.ArgumentException("Null registrar given for registering events.");
            if (m_qEventData.Count == 0)
                return;
            // Removes exactly the handler instances that Register added, so the same delegates
            // must be passed in.
            foreach (RoutedEventData data in m_qEventData)
                registrar.RemoveHandler(data.Event, data.Handler);
        }
    }
}
