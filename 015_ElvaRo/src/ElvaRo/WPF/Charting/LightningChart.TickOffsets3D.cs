/*
 * Works out how far the major and minor tick lines of a 3D axis are shifted, based on where the
 * axis is placed (inside or outside) and on each tick style's alignment. GetTickStyleDisplacements
 * uses tick lengths alone, while GetTickOffsetConstants also factors in axis thickness. Both write
 * the major tick result to offsetLeft and the minor tick result to offsetRight, and they share no
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Reflection.Emit;
using System.Resources;
using System.Globalization;
using Microsoft.Win32;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using System.Windows.Threading;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Annotations;

using wpfIcon		= System.Windows.Media.Imaging.BitmapSource;
using wpfColor		= System.Windows.Media.Color;
using wpfPoint		= System.Windows.Point;
using wpf3DPoint	= System.Windows.Media.Media3D.Point3D;
using wpfPointCol	= System.Windows.Media.PointCollection;
using wpfRect		= System.Windows.Rect;

using wpfBrush		= System.Windows.Media.Brush;
using wpfBitmap		= System.Windows.Media.Imaging.BitmapImage;
using wpfCulture	= System.Windows.Markup.XmlLanguage;
using wpfTemplate	= System.Windows.DataTemplate;
using wpfEventHandler = System.Windows.RoutedEventHandler;

using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using CultureInfo = System.Globalization.CultureInfo;


namespace ElvaRo.WPF.Charting
{
  /// <summary>
	/// Main chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
    #region 3D axes
    /// <summary>
    /// A null tick style, or an alignment not matched below, leaves the matching output at 0.
    /// </summary>
    private void GetTickStyleDisplacements(ElvaRo.WPF.Charting.Axes.Axis3DBase axis, out float offsetLeft, out float offsetRight, AxisAlignment3D alignment)
    {
      float iLength = 0;
      float iOffset = 0;
      offsetLeft = 0;
      offsetRight = 0;
      switch (alignment)
      {
        // With inside placement, Near ticks shift by their full length and Center ticks by half;
        // Far ticks stay at 0. Example: a major length of 8 with Center gives offsetLeft -4.
        case AxisAlignment3D.Inside:
          if (axis.m_majorTickStyle != null)
          {
            iOffset = axis.m_majorTickStyle.m_iLineLength;
            switch (axis.m_majorTickStyle.m_enumAlignment)
            {
              case Alignment.Near: offsetLeft = -iOffset; break;
              case Alignment.Center: offsetLeft = -iOffset / 2; break;
            }
          }
          if (axis.m_minorTickStyle != null)
          {
            iLength = axis.m_minorTickStyle.m_iLineLength;
            switch (axis.m_minorTickStyle.m_enumAlignment)
            {
              // Returning here has the same effect as break, because both outputs are already set
              // and nothing follows the switch.
              case Alignment.Near: offsetRight = -iLength; return;
              case Alignment.Center: offsetRight = -iLength / 2; return;
            }
          }
          break;
        // Any placement other than Inside mirrors the rule: Far ticks shift by their full length,
        // Center ticks by half, and Near ticks stay at 0.
        default:
          if (axis.m_majorTickStyle != null)
          {
            iOffset = axis.m_majorTickStyle.m_iLineLength;
            switch (axis.m_majorTickStyle.m_enumAlignment)
            {
              case Alignment.Far: offsetLeft = -iOffset; break;
              // The division is done in float, so a length of 5 gives -2.5 rather than a truncated
              // value.
              case Alignment.Center: offsetLeft = -iOffset / 2; break;
            }
          }
          if (axis.m_minorTickStyle != null)
          {
            iLength = axis.m_minorTickStyle.m_iLineLength;
            switch (axis.m_minorTickStyle.m_enumAlignment)
            {
              case Alignment.Far: offsetRight = -iLength; return;
              case Alignment.Center: offsetRight = -iLength / 2; return;
            }
          }
          break;
      }
    }
    /// <summary>
    /// Both outputs start at minus the axis thickness. Outside placement keeps that value for both
    /// major and minor ticks.
    /// </summary>
    private void GetTickOffsetConstants(ElvaRo.WPF.Charting.Axes.Axis3DBase axis, out float offsetLeft, out float offsetRight, AxisAlignment3D alignment)
    {
      float fPadding = (float)axis.m_dAxisThickness;
      offsetLeft = -fPadding;
      offsetRight = -fPadding;
      if (alignment == AxisAlignment3D.Outside) return;
      if (axis.m_majorTickStyle != null)
      {
        float iLength = axis.m_majorTickStyle.m_iLineLength;
        switch (axis.m_majorTickStyle.m_enumAlignment)
        {
          // Near alignment subtracts the tick length from the thickness: a thickness of 2 with a
          // length of 6 gives -4.
          case Alignment.Near: offsetLeft = fPadding - iLength; break;
          // Center alignment ignores thickness, so a length of 6 gives -3. Far alignment keeps
          // minus the thickness.
          case Alignment.Center: offsetLeft = -iLength / 2; break;
        }
      }
      if (axis.m_minorTickStyle != null)
      {
        float iLength = axis.m_minorTickStyle.m_iLineLength;
        switch (axis.m_minorTickStyle.m_enumAlignment)
        {
          // Minor ticks follow the same rules and write to offsetRight.
          case Alignment.Near: offsetRight = fPadding - iLength; return;
          case Alignment.Center: offsetRight = -iLength / 2; return;
        }
      }
    }

    #endregion
	}
}
