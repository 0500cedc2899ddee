// DrawableBGListenerNode: a ChartNode that follows the UI settings, with the members FrameBoxObject and View3D use.
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// A chart node that draws itself from a shared settings object and rebuilds its draw data when
	/// those settings change (Dirty).
	/// </summary>
	internal abstract class DrawableBGListenerNode : ChartNode
	{
		private UiSettings m_settings;

		/// <summary>
		/// Starts dirty so the first draw always builds the draw data.
		/// </summary>
		private bool m_bDirty = true;

		internal DrawableBGListenerNode() : this(null, null)
		{
		}

		internal DrawableBGListenerNode(IChartNode owner, UiSettings settings) : base(owner)
		{
			Settings = settings;
		}

		internal abstract void Draw(IRenderingEngine engine);

		internal abstract void FreeDrawData();

		/// <summary>
		/// The settings followed; assigning others unregisters from the old ones and marks the node dirty.
		/// </summary>
		internal UiSettings Settings
		{
			get { return m_settings; }
			set
			{
				if (ReferenceEquals(m_settings, value))
					return;
				if (m_settings != null)
					m_settings.UnRegister(this);
				m_settings = value;
				if (m_settings != null)
					m_settings.Register(this);
				SetDirty();
			}
		}

		internal bool Dirty
		{
			get { return m_bDirty; }
		}

		internal void SetDirty()
		{
			m_bDirty = true;
		}

		internal void UnDirty()
		{
			m_bDirty = false;
		}

		/// <summary>
		/// Called by the settings: the draw data is rebuilt at the next draw.
		/// </summary>
		internal void UiSettingsChanged(UiSettings settings)
		{
			SetDirty();
			InvalidateChart();
		}

		protected override void Dispose(bool disposing)
		{
			if (m_settings != null)
				m_settings.UnRegister(this);
			m_settings = null;
			base.Dispose(disposing);
		}
	}
}
