/*
 * Stores an angle range and a radius range for polar charts. Angles are kept twice: the UI fields
 * hold the values as passed in and returned by the properties, while m_dAngleMin and m_dAngleMax
 * hold the values after MathRoutines.DegreesAsRadians. Both forms are updated together in every
 * constructor, setter and SetValues. Radii are stored unconverted, and nothing checks that a
 * minimum lies below its maximum.
 */
using System.Collections.Generic; using System.Linq; using System.Text; using System.ComponentModel; using ElvaRo.WPF.Charting.TypeConverters;
using System;
namespace ElvaRo.WPF.Charting
{ [Serializable]
        [DescriptionAttribute("Polar boundaries. Angle min...angle max and radius min... radius max.")]
        [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
        public class BoundsDoublePolar : ChartNode {
internal double m_dAngleMinUI; internal double m_dAngleMin;
internal double m_dAngleMaxUI;
internal double m_dAngleMax; internal double m_dRadiusMin; internal double m_dRadiusMax;
/// <summary>
/// Leaves every bound at 0.
/// </summary>
public BoundsDoublePolar() { }
public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax)
:
base(owner) {
m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
m_dAngleMinUI = angleMin;
m_dAngleMaxUI = angleMax;
m_dAngleMax
= MathRoutines.DegreesAsRadians(angleMax);
m_dRadiusMin = radiusMin;
m_dRadiusMax =
radiusMax;
}
/// <summary>
/// Same as the owner overload, but builds the node without an owner.
/// </summary>
public
BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax) {
m_dAngleMin =
MathRoutines.DegreesAsRadians(angleMin);
m_dAngleMax =
MathRoutines.DegreesAsRadians(angleMax);
m_dAngleMinUI = angleMin;
m_dAngleMaxUI = angleMax;
m_dRadiusMin =
radiusMin;
m_dRadiusMax = radiusMax;
}
protected override void
Dispose(bool disposing) { base.Dispose(disposing); }
/// <summary>
/// The argument order differs from the constructors: angle min, radius min, angle max, radius max.
/// So SetValues(0, 1, 360, 5) gives angles 0..360 and radii 1..5. One change notification is raised
/// for all four values.
/// </summary>
public void SetValues(double aMin, double rMin, double aMax, double rMax) { m_dAngleMinUI = aMin;
m_dAngleMaxUI = aMax; m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
m_dRadiusMin =
rMin;
m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
m_dRadiusMax = rMax;
OnPropertyChanged(this, this, 0, "");
} [DescriptionAttribute("Angle minimum value")] public double AngleMin { get { return m_dAngleMinUI; }
set { m_dAngleMinUI
= value;
m_dAngleMin = MathRoutines.DegreesAsRadians(value);
OnPropertyChanged(this, this, 0, "");
} }
[DescriptionAttribute("Angle maximum value")]
public double
AngleMax { get { return m_dAngleMaxUI; }
set { m_dAngleMaxUI = value; m_dAngleMax
= MathRoutines.DegreesAsRadians(value);
OnPropertyChanged(this, this, 0, "");
}
} [DescriptionAttribute("Radius minimum value")]
public double RadiusMin { get { return m_dRadiusMin; } set
{ m_dRadiusMin = value;
OnPropertyChanged(this, this, 0, "");
}
} [DescriptionAttribute("Radius maximum value")]
public double
RadiusMax { get { return m_dRadiusMax; }
set { m_dRadiusMax = value; OnPropertyChanged(this, this, 0, "");
} } public
override string ToString() { return ""; }
}
}
