// Empty shell: its one member (dgneb) is back in View3D.3.cs (called by SurfaceSeries3DBase/WaterfallSeries3D rebuilds);
// the lead drops this file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX;
using Point = System.Drawing.Point;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
  using System;
  using System.Collections.Generic;
    using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
    using Annotations;
    using Axes;
  using ElvaRo.RenderingDefinitions;
  using PointInt = ElvaRo.WinForms.Charting.PointInt;
  using PointDouble3D = ElvaRo.WinForms.Charting.PointDouble3D;
    using Series3D;
    using SharpDX;
    using Titles;
using SCG = System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {

    }
}
