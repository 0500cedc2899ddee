/*
 * Ties a chart node to a shared settings object so that setting changes mark the node dirty and
 * invalidate its chart. Setting Settings leaves the old object, joins the new one and marks the
 * node dirty. Derived classes clear the flag with ClearUiSettingsDirty once the settings are
 * applied.
 */
using ElvaRo.WPF.ChartingMVVM;

/// <summary>
/// Base for chart nodes that follow a shared UI settings object.
/// </summary>
internal abstract class UiSettingsDependentNode : ChartNode, tasow, IDDContainer
{
	private IUiSettings m_uiSettings;

	/// <summary>
	/// Starts true so the settings are applied on first use.
	/// </summary>
	private bool m_uiSettingsDirty = true;

	internal abstract void FreeDrawData();

	internal UiSettingsDependentNode() : this(null, null)
	{
	}

	internal UiSettingsDependentNode(IChartNode parent, IUiSettings settings) : base(parent)
	{
		Settings = settings;
	}

	protected override void Dispose(bool disposing)
	{
		if (m_uiSettings != null)
			m_uiSettings.angli(this);
		m_uiSettings = null;
		base.Dispose(disposing);
	}

	internal IUiSettings Settings
	{
		get => m_uiSettings;
		set
		{
			if (ReferenceEquals(m_uiSettings, value))
				return;
			if (m_uiSettings != null)
				m_uiSettings.angli(this);
			m_uiSettings = value;
			if (m_uiSettings != null)
				m_uiSettings.anglg(this);
			m_uiSettingsDirty = true;
			OnUiSettingsChanged();
		}
	}

	internal bool IsUiSettingsDirty => m_uiSettingsDirty;

	internal void InvalidateUiSettings()
	{
		// Returns early when already dirty, so repeated calls raise OnUiSettingsChanged only once
		// until the flag is cleared.
		if (m_uiSettingsDirty)
			return;
		m_uiSettingsDirty = true;
		OnUiSettingsChanged();
	}

	protected void ClearUiSettingsDirty()
	{
		m_uiSettingsDirty = false;
	}

	void IDDContainer.FreeDrawData()
	{
		FreeDrawData();
	}

	void tasow.anglc(IUiSettings settings)
	{
		m_uiSettingsDirty = true;
		OnUiSettingsChanged();
	}

	protected virtual void OnUiSettingsChanged()
	{
		if (m_chart != null)
			m_chart.InvalidateChart(0u);
	}
}
