using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// WeakEventManager for chart to attach timer and session switch events.
    /// </summary>
    public class ChartWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Add listener
        /// </summary>
        /// <param name="listener">Event</param>
        public static void AddListener(IWeakEventListener listener)
        {
            // A null source stands for the system session-switch event in StartListening and
            // StopListening.
            CurrentManager.ProtectedAddListener(null, listener);
        }

        /// <summary>
        /// Remove listener
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="listener">Event</param>
        public static void RemoveListener(Type source, IWeakEventListener listener)
        {
            // The type argument is ignored; this always removes the listener from the
            // session-switch source.
            CurrentManager.ProtectedRemoveListener(null, listener);
        }

        /// <summary>
        /// Add listener
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="listener">Event</param>
        public static void AddListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Remove listener
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="listener">Event</param>
        public static void RemoveListener(DispatcherTimer source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Start listening
        /// </summary>
        /// <param name="source">Source</param>
        protected override void StartListening(object source)
        {
            // The static SystemEvents subscription is made once for the null source and kept until
            // StopListening; the manager holds its listeners only weakly.
            if (source == null)
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            else
            {
                var timer = source as System.Windows.Threading.DispatcherTimer;
                // Sources other than DispatcherTimer are ignored, so no subscription is made for
                // them.
                if (timer != null)
                    timer.Tick += timer_Tick;
            }
        }

        /// <summary>
        /// Timer tick
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        void timer_Tick(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

        /// <summary>
        /// Session switch
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Arguments</param>
        void SystemEvents_SessionSwitch(object sender, EventArgs args)
        {
            // Delivered with a null source, so it reaches the listeners added through
            // AddListener(listener).
            DeliverEvent(null, args);
        }

        /// <summary>
        /// Stop listening
        /// </summary>
        /// <param name="source">Source</param>
        protected override void StopListening(object source)
        {
            if (source == null)
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            else
            {
                var timer = source as System.Windows.Threading.DispatcherTimer;
                if (timer != null)
                    timer.Tick -= timer_Tick; 
            }
        }

        /// <summary>
        /// Chart's weak event manager
        /// </summary>
        private static ChartWeakEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(ChartWeakEventManager);
                // One manager per type per thread, kept by the WeakEventManager base; it is
                // created on first use.
                ChartWeakEventManager manager = (ChartWeakEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new ChartWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }
    }
}
