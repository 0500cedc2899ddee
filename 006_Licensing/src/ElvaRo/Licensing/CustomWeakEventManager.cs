namespace ElvaRo.Licensing
{
    /// <summary>
    /// The weak event manager through which the WPF components listen for licence changes
    /// (IWeakEventListener.ReceiveWeakEvent with a CustomDataEventArgs).
    /// </summary>
    public sealed class CustomWeakEventManager : System.Windows.WeakEventManager
    {
        private static readonly object source = new object();

        private CustomWeakEventManager()
        {
        }

        private static CustomWeakEventManager CurrentManager
        {
            get
            {
                System.Type managerType = typeof(CustomWeakEventManager);
                CustomWeakEventManager manager = (CustomWeakEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new CustomWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void AddListener(System.Windows.IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(System.Windows.IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
        }

        protected override void StopListening(object source)
        {
        }
    }
}
