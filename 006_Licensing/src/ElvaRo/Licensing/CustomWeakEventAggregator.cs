namespace ElvaRo.Licensing
{
    /// <summary>
    /// Holds the licence-change handlers of the WinForms components by weak reference, so a
    /// subscription does not keep a component alive. The component keeps its handler in a field.
    /// </summary>
    public static class CustomWeakEventAggregator
    {
        private static readonly System.Collections.Generic.List<System.WeakReference<System.Action<object, CustomDataEventArgs>>> handlers =
            new System.Collections.Generic.List<System.WeakReference<System.Action<object, CustomDataEventArgs>>>();

        public static void Subscribe(System.Action<object, CustomDataEventArgs> handler)
        {
            lock (handlers)
            {
                handlers.Add(new System.WeakReference<System.Action<object, CustomDataEventArgs>>(handler));
            }
        }

        /// <summary>
        /// Removes the handler and every entry whose handler has been collected.
        /// </summary>
        public static void Unsubscribe(System.Action<object, CustomDataEventArgs> handler)
        {
            lock (handlers)
            {
                handlers.RemoveAll(reference =>
                {
                    System.Action<object, CustomDataEventArgs> target;
                    return !reference.TryGetTarget(out target) || target == handler;
                });
            }
        }
    }
}
