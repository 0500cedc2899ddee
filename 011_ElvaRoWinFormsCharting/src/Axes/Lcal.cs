// Lcal: one area (segment) of an X axis. AxisX.cs builds the areas (one for a plain axis, one per
// side of each scale break, and a second layer for a split axis); the chart, series and markers
// read them (xMin, xMax, graphRect are oqoio, oqoip,
// oqoit). The area's label values are oqoiv.
using ElvaRo.RenderingDefinitions;

internal class Lcal
{
	/// <summary>Axis value at the area's start.</summary>
	internal double oqoio;

	/// <summary>Axis value at the area's end.</summary>
	internal double oqoip;

	/// <summary>Start value as the axis scales it (AxisX.nnmeo of oqoio).</summary>
	internal double oqoiq;

	/// <summary>End value as the axis scales it (AxisX.nnmeo of oqoip).</summary>
	internal double oqoir;

	/// <summary>Index of the scale break that the area belongs to; negative when none.</summary>
	internal int oqois = -1;

	/// <summary>The area's rectangle on screen.</summary>
	internal RectangleRD oqoit;

	/// <summary>Other names (LogMinimum, LogMaximum) for the scaled start and end values.</summary>
	internal double amzoa { get { return oqoiq; } }
	internal double amzob { get { return oqoir; } }

	/// <summary>The series read the area's rectangle as m_rectBounds.</summary>
	internal RectangleRD m_rectBounds { get { return oqoit; } }

	/// <summary>Division label values of the area; null when none are computed.</summary>
	internal double[] oqoiv;

	/// <summary>Set on the axis's last area (and on a split axis's second layer).</summary>
	internal bool esqop;
}
