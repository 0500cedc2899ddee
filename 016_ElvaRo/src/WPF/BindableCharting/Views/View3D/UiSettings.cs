// UiSettings (WPF: a Freezable): the listeners are the chart nodes that draw from these settings
// (DrawableBGListenerNode). FrameBox is the one settings class here.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Shared UI settings that notify the nodes using them.
	/// </summary>
	[Serializable]
	public class UiSettings : Freezable, IDisposable
	{
		/// <summary>
		/// Weak entries: the settings never keep a node alive. Left out of serialization;
		/// OnDeserialized creates a new list.
		/// </summary>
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

		internal void Register(DrawableBGListenerNode node)
		{
			lock (m_listeners)
			{
				m_listeners.Add(new WeakReference(node));
			}
		}

		internal bool UnRegister(DrawableBGListenerNode node)
		{
			lock (m_listeners)
			{
				for (int i = 0; i < m_listeners.Count; i++)
				{
					WeakReference reference = m_listeners[i];
					if (reference.Target == node)
					{
						m_listeners.RemoveAt(i);
						reference.Target = null;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tells every registered node that a setting changed.
		/// </summary>
		protected void SettingsChanged()
		{
			if (m_listeners == null)
				return;
			foreach (WeakReference reference in m_listeners.ToArray())
			{
				DrawableBGListenerNode target = reference.Target as DrawableBGListenerNode;
				if (target != null)
					target.UiSettingsChanged(this);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			return null;
		}
	}
}
