/*
 * Extension helpers that convert the library's own point, color and font values into the SharpDX
 * and DirectWrite forms used for drawing. The class also offers a bulk disposer for gtanv arrays.
 * Every method is static and needs no setup, and only Dispose has side effects.
 */
using System;
using System.Drawing;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Drawing.Text;
using SharpDX.Direct3D11;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using GeometryType = ElvaRo.RenderingDefinitions.GeometryType;
using Pos = ElvaRo.RenderingDefinitions.Pos;
using Visibility = System.Windows.Visibility;

namespace ElvaRo.RenderingDefinitions
{
	/// <summary>
	/// Static helper methods for converting RenderingDefinitions structures to DirectX-ready structures
	/// </summary>
	internal static class DirectXConversions
	{
        /// <summary>
        /// Rotates a point vector by 90 degrees by swapping the coordinates and negating the new Y,
        /// so (1, 0) becomes (0, -1).
        /// </summary>
        public static PointFloat Turn90L(this PointFloat p)
        {
            return new PointFloat(p.Y, -p.X);
        }
        /// <summary>
        /// Divides in double, so an X of zero gives positive or negative infinity, or NaN when Y is
        /// also zero, instead of throwing.
        /// </summary>
        public static double GetSlope(this PointFloat p)
        {
            return (double)p.Y / (double)p.X;
        }


		/// <summary>
		/// A null array does nothing, and null entries are skipped. The array itself is not
		/// cleared, so its slots still reference the disposed objects.
		/// </summary>
		public static void Dispose(this gtanv[] array)
		{
			if (array == null)
				return;
			
			foreach(gtanv o in array)
			{
				if(o != null)
					((IDisposable)o).Dispose();
			}
		}

		public static RawColor4 ToRawColor4(this ColorRD c)
		{
			// Maps each 0..255 channel to a 0..1 float. RawColor4 takes R, G, B, A order, while
			// ColorRD packs alpha first.
			return new RawColor4(c.R / 255.0f, c.G / 255.0f, c.B / 255.0f, c.A / 255.0f);
		}
        
        internal static SharpDX.Vector4 ToVector4(this ColorRD c)
        {
            return new SharpDX.Vector4(c.R / 255.0f, c.G / 255.0f, c.B / 255.0f, c.A / 255.0f);
        }

		public static SharpDX.DirectWrite.FontStyle ToDWriteFontStyle(this FontStyleRD fs)
		{
			// Regular and any undefined value fall back to Normal.
			switch(fs)
			{
				case FontStyleRD.Italic:
					return SharpDX.DirectWrite.FontStyle.Italic;

				case FontStyleRD.Oblique:
					return SharpDX.DirectWrite.FontStyle.Oblique;

				case FontStyleRD.Regular:
				default:
					return SharpDX.DirectWrite.FontStyle.Normal;
			}
		}

		public static SharpDX.DirectWrite.FontWeight ToDWriteFontWeight(this FontWeightRD fw)
		{
			// DemiBold maps to DirectWrite's SemiBold, and Normal plus any undefined value fall
			// back to Normal.
			switch(fw)
			{
				case FontWeightRD.Black:
					return SharpDX.DirectWrite.FontWeight.Black;
				case FontWeightRD.Bold:
					return SharpDX.DirectWrite.FontWeight.Bold;
				case FontWeightRD.DemiBold:
					return SharpDX.DirectWrite.FontWeight.SemiBold;
				case FontWeightRD.ExtraBlack:
					return SharpDX.DirectWrite.FontWeight.ExtraBlack;
				case FontWeightRD.ExtraBold:
					return SharpDX.DirectWrite.FontWeight.ExtraBold;
				case FontWeightRD.ExtraLight:
					return SharpDX.DirectWrite.FontWeight.ExtraLight;
				case FontWeightRD.Light:
					return SharpDX.DirectWrite.FontWeight.Light;
				case FontWeightRD.Medium:
					return SharpDX.DirectWrite.FontWeight.Medium;
				case FontWeightRD.SemiLight:
					return SharpDX.DirectWrite.FontWeight.SemiLight;
				case FontWeightRD.Thin:
					return SharpDX.DirectWrite.FontWeight.Thin;
				case FontWeightRD.Normal:
				default:
					return SharpDX.DirectWrite.FontWeight.Normal;
			}
		}
	}
}
