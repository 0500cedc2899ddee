// Uncalled members of LightningChart.18.cs, moved here verbatim (kept out of the build): nothing in any part calls ibiyb or
// ibiyc (their scrambled names occur only at these declarations), and both run on names no part declares (ConstantLine.naucv/nauah,
// Line.m_aRenderedStamps, ...).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting;
{
public sealed partial class LightningChart : UserControl
    {
    }
}
