/*
 * Delivers DispatcherTimer.Tick to IWeakEventListener objects through WPF's WeakEventManager, so
 * the timer's event holds no strong reference to a listener such as BufferPool. AddListener and
 * RemoveListener go through the one manager registered for this type. The base class calls
 * StartListening when a timer gains its first listener and StopListening when it loses its last,
 * and OnTick passes each tick to every listener's ReceiveWeakEvent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace WelveLio
{
    internal class TimerTickEventManager : WeakEventManager
    {
        private TimerTickEventManager()
        {
        }

        public static void AddListener(object source, IWeakEventListener listener)
        {
            TimerTickEventManager.CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(object source, IWeakEventListener listener)
        {
            TimerTickEventManager.CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected void OnTick(object sender, EventArgs e)
        {
            base.DeliverEvent(sender, e);
        }

        /// <summary>
        /// Creates and registers the manager on first use; if a manager of another type is
        /// registered under this type, it throws.
        /// </summary>
        private static TimerTickEventManager GetManager()
        {
            TimerTickEventManager manager = null;
            WeakEventManager currentManager = WeakEventManager.GetCurrentManager(typeof(TimerTickEventManager));
            if (currentManager == null)
            {
                manager = new TimerTickEventManager();
                WeakEventManager.SetCurrentManager(typeof(TimerTickEventManager), manager);
            }
            else
            {
                manager = currentManager as TimerTickEventManager;
                if (manager == null)
                {
                    throw new ArgumentException("Unknown Manager");
                }
            }
            return manager;
        }

        private static TimerTickEventManager CurrentManager
        {
            get
            {
                return GetManager();
            }
        }

        protected override void StartListening(object source)
        {
            (source as DispatcherTimer).Tick += this.OnTick;
        }

        protected override void StopListening(object source)
        {
            (source as DispatcherTimer).Tick -= this.OnTick;
        }
    }
}
