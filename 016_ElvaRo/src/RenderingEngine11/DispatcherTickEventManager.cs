using System;
using System.Windows;
using System.Windows.Threading;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Weak event manager for DispatcherTimer.Tick, so a listener does not keep itself alive
    /// through the timer.
    /// </summary>
    internal sealed class DispatcherTickEventManager : WeakEventManager
    {
        private DispatcherTickEventManager()
        {
        }

        public static void AddListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private static DispatcherTickEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(DispatcherTickEventManager);
                DispatcherTickEventManager manager = (DispatcherTickEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new DispatcherTickEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        protected override void StartListening(object source)
        {
            ((DispatcherTimer)source).Tick += OnTick;
        }

        protected override void StopListening(object source)
        {
            ((DispatcherTimer)source).Tick -= OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
