using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// 2D coordinate in double format.
    /// </summary>
    [Serializable]
	[Description("2D coordinate, double format.")]
	public struct CoordXY
    {
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
		public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
		public double Y;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
		public object Tag;

        /// <summary>
		/// Coordinate.
        /// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		public CoordXY(double x, double y)
        {
			// Tag is assigned explicitly because a struct constructor must set every field.
			X = x;
			Y = y;
			Tag = null;
		}
        /// <summary>
		/// Coordinate.
        /// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="tag">Tag. Freely assignable object.</param>
		public CoordXY(double x, double y, object tag)
        {
			X = x;
			Y = y;
			Tag = tag;
		}

        /// <summary>
        /// Returns string presentation of object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
    }
}
