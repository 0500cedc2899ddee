// The target of a GDI render pass (screen, bitmap, print, SVG or EMF file) that the chart hands its GDI device gtawf
// (DeviceContext): botgm/botgo as the chart reads them, m_chart as gtawf reads it.
using ElvaRo.Common.InternalEnums;
using ElvaRo.WinForms.Charting;

/// <summary>
/// Target of a render pass. botgo stays null when the two-argument constructor is used.
/// </summary>
internal class gtawb
{
	internal Destination botgm;
	internal LightningChart m_chart;
	internal string botgo;

	public gtawb(LightningChart parent, Destination destination)
	{
		botgm = destination;
		m_chart = parent;
	}

	public gtawb(LightningChart parent, Destination destination, string fileName)
	{
		botgm = destination;
		m_chart = parent;
		botgo = fileName;
	}
}
