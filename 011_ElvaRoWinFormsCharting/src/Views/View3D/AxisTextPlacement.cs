/*
 * Pairs a horizontal alignment and a vertical alignment with a location point, used to place an
 * axis text.
 */
using System;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Internal;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
  class AxisTextPlacement
  {
    internal Alignment HorizontalAlignment;
    internal Alignment VerticalAlignment;

    [NonSerialized]
    internal PointFloat Location;
  }
}
