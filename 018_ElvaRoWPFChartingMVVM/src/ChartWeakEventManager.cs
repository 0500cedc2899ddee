/*
 * Routes two event sources through the WPF weak event pattern, so subscribers are held weakly. A
 * null source stands for the system-wide session-switch event, and a DispatcherTimer source stands
 * for that timer's Tick. The static methods all go through one manager stored with the base class,
 * which subscribes to or detaches from a source as listeners come and go. The handlers pass each
 * event on through DeliverEvent.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace ElvaRo.WPF.ChartingMVVM
{
	public class ChartWeakEventManager : WeakEventManager
	{
		public static void AddListener(IWeakEventListener listener)
		{
			ProtectedCurrentManager.ProtectedAddListener(null, listener);
		}

		/// <summary>
		/// The Type argument is ignored, so this always removes the listener from the null
		/// session-switch source.
		/// </summary>
		public static void RemoveListener(Type source, IWeakEventListener listener)
		{
			ProtectedCurrentManager.ProtectedRemoveListener(null, listener);
		}

		public static void AddListener(DispatcherTimer source, IWeakEventListener listener)
		{
			ProtectedCurrentManager.ProtectedAddListener(source, listener);
		}

		public static void RemoveListener(DispatcherTimer source, IWeakEventListener listener)
		{
			ProtectedCurrentManager.ProtectedRemoveListener(source, listener);
		}

		protected override void StartListening(object source)
		{
			if (source == null)
			{
				SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitchChanged);
				return;
			}
			DispatcherTimer dispatcherTimer = source as DispatcherTimer;
			if (dispatcherTimer != null)
			{
				dispatcherTimer.Tick += new EventHandler(this.OnTimerTick);
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			DeliverEvent(sender, e);
		}

		private void OnSessionSwitchChanged(object sender, EventArgs e)
		{
			// Delivers with a null sender so that the listeners registered under the null source
			// receive it.
			DeliverEvent(null, e);
		}

		protected override void StopListening(object source)
		{
			if (source == null)
			{
				// A new delegate still detaches, because delegates with the same target and method
				// compare equal.
				SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(OnSessionSwitchChanged);
				return;
			}
			DispatcherTimer dispatcherTimer = source as DispatcherTimer;
			if (dispatcherTimer != null)
			{
				dispatcherTimer.Tick -= new EventHandler(this.OnTimerTick);
			}
		}

		private static ChartWeakEventManager ProtectedCurrentManager
		{
			get
			{
				Type typeFromHandle = typeof(ChartWeakEventManager);
				ChartWeakEventManager chartWeakEventManager = (ChartWeakEventManager)GetCurrentManager(typeFromHandle);
				if (chartWeakEventManager == null)
				{
					// Created lazily and registered, so later calls reuse this instance.
					chartWeakEventManager = new ChartWeakEventManager();
					SetCurrentManager(typeFromHandle, chartWeakEventManager);
				}
				return chartWeakEventManager;
			}
		}
	}
}
