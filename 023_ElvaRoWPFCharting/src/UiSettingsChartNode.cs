/*
 * Keeps one IUiSettings object per chart node, with a dirty flag that records whether settings
 * changed since the last ClearSettingsChanged. Swapping settings, the xtpai.rjxjz callback and
 * MarkSettingsChanged all set the flag and call OnSettingsChanged. Disposal calls rjxkf on the
 * held settings and drops them.
 */
using ElvaRo.RenderingEngine;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting
{
	internal abstract class UiSettingsChartNode : ChartNode, xtpai, ElvaRo.WPF.Charting.IDDContainer
	{
		private IUiSettings m_uiSettings;

		/// <summary>
		/// Starts true, so a new node counts as changed until ClearSettingsChanged runs.
		/// </summary>
		private bool m_settingsChanged = true;

		internal IUiSettings UiSettings
		{
			get
			{
				return m_uiSettings;
			}
			set
			{
				// Assigning the same instance, including null over null, returns without raising a
				// change, so a constructor given null settings raises nothing.
				if (object.ReferenceEquals(m_uiSettings, value))
				{
					return;
				}
				if (m_uiSettings != null)
				{
					m_uiSettings.rjxkf(this);
				}
				m_uiSettings = value;
				if (m_uiSettings != null)
				{
					m_uiSettings.rjxkd(this);
				}
				m_settingsChanged = true;
				OnSettingsChanged();
			}
		}

		internal bool SettingsChanged => m_settingsChanged;

		internal abstract void FreeDrawData();

		internal UiSettingsChartNode()
			: this(null, null)
		{
		}

		internal UiSettingsChartNode(IChartNode parent, IUiSettings uiSettings)
			: base(parent)
		{
			UiSettings = uiSettings;
		}

		protected override void Dispose(bool disposing)
		{
			if (m_uiSettings != null)
			{
				m_uiSettings.rjxkf(this);
			}
			m_uiSettings = null;
			base.Dispose(disposing);
		}

		internal void MarkSettingsChanged()
		{
			// Raises only on a false-to-true transition, so repeated marks raise once until the
			// flag is cleared.
			if (!m_settingsChanged)
			{
				m_settingsChanged = true;
				OnSettingsChanged();
			}
		}

		protected void ClearSettingsChanged()
		{
			m_settingsChanged = false;
		}

		void ElvaRo.WPF.Charting.IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		void xtpai.rjxjz(IUiSettings uiSettings)
		{
			m_settingsChanged = true;
			OnSettingsChanged();
		}

		protected virtual void OnSettingsChanged()
		{
			OnPropertyChanged(this, this, 0u, null);
		}
	}
}
