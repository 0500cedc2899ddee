// Uncalled members of View3D.3.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// its only caller (WaterfallSeries3D.UpdateStaticPosBuffersAll) is out of the build too, and it is a rewrite on a type declared nowhere (aebqo). The README lists this file.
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
    /// <summary>
    /// Converts Surface points to screen space vector matrix.
    /// </summary>
    /// <param name="points">Points.</param>
    /// <param name="series">Series.</param>
    /// <returns>Converted point array.</returns>
    internal Vector3[][] dgneb(SurfacePoint[,] points, SeriesBase3D series)
    {
      // Returns null while natiw is unset.
      if (this.m_Parent == null)
      {
        return null;
      }

      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }

      aebqo b = new aebqo();
      b.alhxk = points;
      b.alhxw = series.m_XAxis;
      b.alhxy = series.m_YAxis;
      b.alhya = series.m_ZAxis;
      b.alhxn = 0;
      b.alhxq = 0;
      b.alhxt = 0;
      if (b.alhxw.m_dMaximum - b.alhxw.m_dMinimum != 0)
      {
        b.alhxn = this.m_dimensions.m_dWidth / (b.alhxw.m_dMaximum - b.alhxw.m_dMinimum);
      }

      if (b.alhxy.m_dMaximum - b.alhxy.m_dMinimum != 0)
      {
        b.alhxq = this.m_dimensions.m_dHeight / (b.alhxy.m_dMaximum - b.alhxy.m_dMinimum);
      }

      if (b.alhya.m_dMaximum - b.alhya.m_dMinimum != 0)
      {
        b.alhxt = this.m_dimensions.m_dDepth / (b.alhya.m_dMaximum - b.alhya.m_dMinimum);
      }

      int xTicks = b.alhxk.GetLength(0);
      b.alhxj = b.alhxk.GetLength(1);
      bool bXReversed = b.alhxw.m_bReversed;
      bool bYReversed = b.alhxy.m_bReversed;
      bool bZReversed = b.alhya.m_bReversed;
      b.alhxv = b.alhxw.m_scaleType == ScaleType.Linear;
      b.alhxx = b.alhxy.m_scaleType == ScaleType.Linear;
      b.alhxz = b.alhya.m_scaleType == ScaleType.Linear;
      b.alhxl = this.m_dimensions.m_dWidth;
      b.alhxo = this.m_dimensions.m_dHeight;
      b.alhxr = this.m_dimensions.m_dDepth;
      b.alhxm = b.alhxw.m_dMinimum;
      b.alhxp = b.alhxy.m_dMinimum;
      b.alhxs = b.alhya.m_dMinimum;
      b.alhxu = new SharpDX.Vector3[xTicks][];
      // As in dgnea, reversing negates both the extent and the scale of that axis.
      if (bXReversed)
      {
        b.alhxl = -b.alhxl;
        b.alhxn = -b.alhxn;
      }

      if (bYReversed)
      {
        b.alhxo = -b.alhxo;
        b.alhxq = -b.alhxq;
      }

      if (bZReversed)
      {
        b.alhxr = -b.alhxr;
        b.alhxt = -b.alhxt;
      }

      // The all-linear case uses kcljf. Any logarithmic axis sends every row through kcljg. The
      // result has one array per dimension-0 index.
      if (b.alhxv & b.alhxx & b.alhxz)
      {
        Parallel.For(0, xTicks, global::ElvaRo.SM.DefaultParallelOptions, b.kcljf);
      }
      else
      {
        Parallel.For(0, xTicks, global::ElvaRo.SM.DefaultParallelOptions, b.kcljg);
      }

      return b.alhxu;
    }

    }
}
