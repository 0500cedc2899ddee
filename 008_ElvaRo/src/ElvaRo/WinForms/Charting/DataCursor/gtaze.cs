// gtaze: the point and series that a polar data cursor tracks; a scrambled name, kept because DataCursorPolar names it so
// in the global namespace. Used in DataCursorPolar.de.cs: dnoel is the series under the cursor (null when none), dnofa
// its nearest point (angle in X, amplitude in Y, the value in Z, and the point's tag); sqkmk releases both when the
// renderer goes away. DataCursorSmith's DataCursorData (m_series, m_pointSmith, Release) is this class.
using ElvaRo.WinForms.Charting;

internal class gtaze
{
	/// <summary>The series under the cursor; null when none.</summary>
	internal ChartNode dnoel;

	/// <summary>The tracked point: angle, amplitude, value and tag.</summary>
	internal PointDouble3D dnofa;

	/// <summary>Drops the tracked series and point.</summary>
	internal void sqkmk()
	{
		dnoel = null;
		dnofa = default(PointDouble3D);
	}
}
