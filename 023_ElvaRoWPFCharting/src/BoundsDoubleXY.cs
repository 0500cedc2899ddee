/*
 * Stores an X range and a Y range as four plain doubles on a chart node. Each property setter and
 * SetValues store the values unchanged and then call OnPropertyChanged. Nothing checks that a
 * minimum lies below its maximum, and the constructor without an owner builds a node with no
 * parent.
 */
using System.Collections.Generic; using System.Linq; using System.Text; using System.ComponentModel; using ElvaRo.WPF.Charting.TypeConverters;
using System;
namespace ElvaRo.WPF.Charting
{ [Serializable]
        [DescriptionAttribute("XY boundaries. X min...X max and Y min... Y max.")]
        [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
        public class BoundsDoubleXY : ChartNode {
internal double m_dXMin; internal double m_dXMax;
internal double
m_dYMin; internal double m_dYMax; public BoundsDoubleXY() { } public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax) : base(owner) {
m_dXMin = xMin;
m_dXMax = xMax; m_dYMin = yMin;
m_dYMax = yMax;
} public BoundsDoubleXY(double
xMin, double xMax, double yMin, double yMax) {
m_dXMin = xMin;
m_dXMax = xMax;
m_dYMin = yMin;
m_dYMax = yMax;
}
protected override void Dispose(bool disposing) { base.Dispose(disposing); }
/// <summary>
/// Arguments follow the constructor order (x min, x max, y min, y max), and one change notification
/// is raised for the four assignments.
/// </summary>
public void SetValues(double xMin, double xMax, double yMin, double yMax) { m_dXMin = xMin;
m_dXMax = xMax; m_dYMin = yMin;
m_dYMax = yMax;
OnPropertyChanged(this, this, 0, "");
} [DescriptionAttribute("X minimum value")] public double XMin { get { return m_dXMin; } set { m_dXMin = value;
OnPropertyChanged(this, this, 0, "");
} } [DescriptionAttribute("X maximum value")]
public double XMax { get { return
m_dXMax; } set { m_dXMax = value; OnPropertyChanged(this, this, 0, "");
} } [DescriptionAttribute("Y minimum value")]
public
double YMin { get { return m_dYMin; }
set { m_dYMin = value; OnPropertyChanged(this, this, 0, "");
} }
[DescriptionAttribute("Y maximum value")] public double YMax { get { return m_dYMax; } set
{ m_dYMax = value;
OnPropertyChanged(this, this, 0, "");
}
} public override string
ToString() { return ""; }
}
}
