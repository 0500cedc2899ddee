// Lcal: one area (segment) of an X axis, declared in no part. Written from its callers: 011
// AxisX.cs builds the areas (one for a plain axis, one per side of each scale break, and a second
// layer for a split axis); 008's chart, series and markers read them (under the name gtayw,
// renamed to this one; SeriesBaseXY.cs named it ScaleBreakPartInfo with xMin, xMax, graphRect for
// oqoio, oqoip, oqoit, also renamed). 011 AxisX and LanneRen.23 stored the area's label values as
// esqoq where 008 reads them as oqoiv; 008's name stands. AnnotationXY.cs named it tasqq (018's
// name), renamed too.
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

	/// <summary>018's names (LogMinimum, LogMaximum in 016) for the scaled start and end values.</summary>
	internal double amzoa { get { return oqoiq; } }
	internal double amzob { get { return oqoir; } }

	/// <summary>The series read the area's rectangle as m_rectBounds.</summary>
	internal RectangleRD m_rectBounds { get { return oqoit; } }

	/// <summary>Division label values of the area; null when none are computed.</summary>
	internal double[] oqoiv;

	/// <summary>Set on the axis's last area (and on a split axis's second layer).</summary>
	internal bool esqop;
}
