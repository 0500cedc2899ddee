/*
 * Lets a PointFloat be used as a SharpDX Size2F, with X becoming the width and Y the height.
 */
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using SizeF = SharpDX.Size2F;

namespace ElvaRo.WPF.ChartingMVVM.tools.ImageAdapter
{
  internal static class PointFloatExtensions
  {
    public static SizeF ToSize2F(this PointFloat pt)
    {
      return new SizeF(pt.X, pt.Y);
    }
  }
}
