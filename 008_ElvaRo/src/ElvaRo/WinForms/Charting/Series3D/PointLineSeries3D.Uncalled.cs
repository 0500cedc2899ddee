// Uncalled members of PointLineSeries3D.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on engine members declared nowhere. The README lists this file.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using System.Globalization;
using System.Collections.Generic;
using SharpDX;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.Series3D
{
  public partial class PointLineSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>, ILegendBoxItem
    {

    }
}
