/*
 * Keeps weak references to the nodes that follow these settings, and NotifyListeners calls anglc
 * on each node still alive. Nodes join through anglg and leave through angli. Because the
 * references are weak, a node can be collected without leaving first. The list is not serialized
 * and is rebuilt after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Shared UI settings that notify the nodes using them.
	/// </summary>
	[Serializable]
	public class UiSettings : Freezable, IUiSettings, IDisposable
	{
		[NonSerialized]
		private List<WeakReference> m_listeners = new List<WeakReference>();

		protected UiSettings()
		{
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && m_listeners != null)
			{
				lock (m_listeners)
				{
					m_listeners.Clear();
				}
			}
			m_listeners = null;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			if (m_listeners != null)
				m_listeners.Clear();
			m_listeners = new List<WeakReference>();
		}

		void IUiSettings.anglg(tasow listener)
		{
			lock (m_listeners)
			{
				m_listeners.Add(new WeakReference(listener));
			}
		}

		bool IUiSettings.angli(tasow listener)
		{
			lock (m_listeners)
			{
				for (int i = 0; i < m_listeners.Count; i++)
				{
					WeakReference reference = m_listeners[i];
					// Compares by reference and removes only the first match, so a node added
					// twice stays in the list once.
					if (reference.Target == listener)
					{
						m_listeners.RemoveAt(i);
						reference.Target = null;
						return true;
					}
				}
			}
			return false;
		}

		internal void NotifyListeners()
		{
			WeakReference[] snapshot;
			lock (m_listeners)
			{
				// Copies the list under the lock so nodes can join or leave during the callbacks
				// without changing the loop.
				snapshot = m_listeners.ToArray();
			}
			foreach (WeakReference reference in snapshot)
			{
				tasow target = reference.Target as tasow;
				if (target != null)
					target.anglc(this);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			return null;
		}
	}
}
