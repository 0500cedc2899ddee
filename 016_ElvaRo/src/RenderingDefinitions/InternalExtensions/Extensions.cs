using System;

using ElvaRo.RenderingEngine;

using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;


namespace ElvaRo.RenderingDefinitions.InternalExtensions
{
	internal static class Extensions
	{
		/// <summary>
        /// Get vector with 90 degree angle to initial vector
		/// </summary>
		/// <param name="src">Initial Vector</param>
		/// <returns>Vector with 90 degree angle</returns>
		public static PointFloat Orthogonal(this PointFloat src)
        {
            // Swaps the components and negates one, e.g. (1,0) becomes (0,-1). The length is kept.
            return new PointFloat(src.Y, -src.X);
        }

		/// <summary>
		/// Get slope of initial vector
		/// </summary>
		/// <param name="src">Initial Vector</param>
		/// <returns>Slope of the vector</returns>
		public static double Slope(this PointFloat src)
		{
			// With X equal to zero, the division follows IEEE rules and gives an infinity or NaN
			// instead of throwing.
			return src.Y / (double)src.X;
		}



        /// <summary>
        /// A null array, or null entries within it, are skipped. The array itself is left holding
        /// the disposed items.
        /// </summary>
        public static void DisposeAll(this DrawData[] list)
        {
            if (list == null)
            {
                return;
            }
            foreach (var item in list)
            {
                if (item!=null)
                {
                    ((IDisposable)item).Dispose();
                }
            }
        }

        /// <summary>
        /// Maps each 0..255 channel to 0..1 and reorders them from ARGB to RGBA.
        /// </summary>
        public static RawColor4 ToRawColor4(this ColorRD source)
        {
            return new RawColor4(
                   source.R / 255.0f,
                   source.G / 255.0f,
                   source.B / 255.0f,
                   source.A / 255.0f);
		}
	}
}
