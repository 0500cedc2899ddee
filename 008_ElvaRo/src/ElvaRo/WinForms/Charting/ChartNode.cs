using ElvaRo.RenderingEngine;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart node that follows a UiSettings object and holds draw data.
	/// </summary>
	internal abstract class SettingsChartNode : ChartNode, IUiSettingsListener, IDDContainer
	{
		/// <summary>
		/// Method: Releases the DirectDraw surface associated to chart user element.
		/// </summary>
		internal abstract void FreeDrawData();
		//
		//	member variables
		//
		// member variables
		internal IUiSettings m_iUiSettings;

		/// <summary>
		/// Required default constructor
		/// </summary>
		internal SettingsChartNode() : this(null, null)
		{
		}

		// member variables

		internal bool m_UiSettingsUpdate = true;

		/// <summary>
		/// Constructor for SettingsChartNode.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		/// <param name="settings">UiSettings object.</param>
		internal SettingsChartNode(IChartNode owner, IUiSettings settings) : base(owner)
		{
			// Routing through the property registers the node with the settings and raises the
			// pending flag. A new node therefore starts with an update pending, even when settings
			// is null.
			UiSettings = settings;
		}

		/// <summary>
		/// The Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing">Disposing results.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && m_iUiSettings != null)
				m_iUiSettings.UnRegister(this);
			m_iUiSettings = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Property: UiSettings object handle.
		/// </summary>
		internal IUiSettings UiSettings
		{
			get
			{
				return m_iUiSettings;
			}

			set
			{
				// Assigning the same settings again does nothing. Without this check the node
				// would be registered twice and get duplicate notifications.
				if(m_iUiSettings == value)
					return;
				// Unregister from the old settings before switching, so they stop notifying this
				// node.
				if(m_iUiSettings != null)
					m_iUiSettings.UnRegister(this);
				m_iUiSettings = value;
				if(m_iUiSettings != null)
					m_iUiSettings.Register(this);

				// Any switch, including to null, forces the node to pick up the new settings on
				// its next pass.
				m_UiSettingsUpdate = true;
				SettingsChangedHandle();
			}
		}
	

		internal bool UiSettingsUpdate
		{
			get
			{
				return m_UiSettingsUpdate;
			}
		}

		internal void UiSettingsUpdatePending()
		{
			// Only the first request raises Changed. Later requests are ignored while the flag
			// stays set, until UiSettingsUpdateDone clears it.
			if(m_UiSettingsUpdate == false)
			{
				m_UiSettingsUpdate = true;
				SettingsChangedHandle();
			}
		}

		/// <summary>
		/// Derived classes call this once they have applied the settings, so the next request
		/// raises Changed again.
		/// </summary>
		protected void UiSettingsUpdateDone()
		{
			m_UiSettingsUpdate = false;
		}


		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		void IUiSettingsListener.UiSettingsChanged(IUiSettings uiSettings)
		{
			// Unlike UiSettingsUpdatePending, a notification from the settings always raises
			// Changed, even when an update is already pending.
			m_UiSettingsUpdate = true;
			SettingsChangedHandle();
		}

		/// <summary>
		/// Method: Handles a change of the UI settings by notifying a change of this node.
		/// </summary>
		protected virtual void SettingsChangedHandle()
		{
			ExecPropertyChanged(this, this, 0, null);
		}
	}

	/// <summary>
	/// Settings chart node that creates its draw data with a rendering engine.
	/// </summary>
	internal abstract class RenderableChartNode : SettingsChartNode, IDrawDataCreator
	{
		/// <summary>
		/// Method: Creates the draw data of the chart user element.
		/// </summary>
		/// <param name="engine">Rendering engine.</param>
		internal abstract void CreateDrawData(IRenderingEngine engine);

		/// <summary>
		/// Required default constructor
		/// </summary>
		internal RenderableChartNode() : this(null, null)
		{
		}

		/// <summary>
		/// Constructor for RenderableChartNode.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		/// <param name="settings">UiSettings object.</param>
		internal RenderableChartNode(IChartNode owner, IUiSettings settings) : base(owner, settings)
		{
		}

		void IDrawDataCreator.CreateDrawData(IRenderingEngine engine)
		{
			CreateDrawData(engine);
		}
	}
}
