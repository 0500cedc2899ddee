using System;
using System.Collections.Generic;
using System.Collections;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;
using System.Drawing;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Extension methods' class
	/// </summary>
	public static class ExtensionsClass
	{
        #region RendererDeviceType extensions

        /// <summary>
        /// Return the 'long string' representation of user defined settings for selecting the renderer device type.
        /// </summary>
        public static string ToLongString(this RendererDeviceType rdi)
        {
            // Each enum value maps to a fixed display string, and values not listed fall to the
            // default branch.
            switch (rdi)
            {
                case (RendererDeviceType.None):
                    return "AWETY";
                case (RendererDeviceType.Auto):
                    return "QiXiao";
                case (RendererDeviceType.AutoPreferD11):
                    return "TaiXuanYi";
                case (RendererDeviceType.AutoPreferD9):
                    return "_AutoPreferGL";
                case (RendererDeviceType.HardwareOnlyD11):
                    return "3ChartD310";
                case (RendererDeviceType.HardwareOnlyD9):
                    return "3ChartD310[HW]";
                case (RendererDeviceType.SoftwareOnlyD11):
                    return "3ChartD310 (SW att7 [15/19/29])";
                case (RendererDeviceType.SoftwareOnlyD9):
                    return "3ChartD310 (SW att7)";
                default:
                    return "OpenRC";
            }
        }

        /// <summary>
        /// Return the 'short string' representation of user defined settings for selecting the renderer device type.
        /// </summary>
        public static string ToShortString(this RendererDeviceType rdi)
        {
            // AutoPreferD9 and Auto both map to "Auto", so this string alone cannot tell them
            // apart.
            switch (rdi)
            {
                case (RendererDeviceType.None):
                    return "Invalid";
                case (RendererDeviceType.Auto):
                    return "Auto";
                case (RendererDeviceType.AutoPreferD11):
                    return "Auto11";
                case (RendererDeviceType.AutoPreferD9):
                    return "Auto";
                case (RendererDeviceType.HardwareOnlyD11):
                    return "HW11";
                case (RendererDeviceType.HardwareOnlyD9):
                    return "HW";
                case (RendererDeviceType.SoftwareOnlyD11):
                    return "SW11";
                case (RendererDeviceType.SoftwareOnlyD9):
                    return "SW";
                default:
                    return "ERROR";
            }
        }
        /// <summary>
		/// Calculates the color at the given position between two colors
		/// </summary>
		/// <param name="colorFrom">Start color</param>
		/// <param name="colorTo">End color</param>
		/// <param name="positionPercents">Color position in percents 0-100</param>
		/// <returns></returns>
		public static Color CalculateGradient(this Color colorFrom, Color colorTo, double positionPercents)
        {
            // Positions outside 0-100 are clamped to the end colours, so the channel values below
            // stay within 0-255.
            if (positionPercents <= 0)
                return colorFrom;

            if (positionPercents >= 100)
                return colorTo;

            // Linear per channel, with each step truncated toward colorFrom. For example, R from 0
            // to 255 at 50 gives 0 + (int)127.5 = 127.
            return Color.FromArgb(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100),
                                        colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100),
                                        colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100),
                                        colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100));

            
        }


		/// <summary>
        /// Make System.Drawing.Size from SizeInt.
        /// </summary>
        public static Size ToPlatSize(this SizeInt size)
		{
			return new Size(size.Width, size.Height);
		}
        public static Size ToWinFormsSize(this SizeInt size)
        {
            return new Size(size.Width, size.Height);
        }
        public static SizeInt ToSizeInt(this Size size)
		{
			return new SizeInt(size.Width, size.Height);
		}

		public static Color ToCurrentPlat(this Color color)
		{
			return color;
		}
		public static Color ToPublicColor(this Color color)
		{
			return color;
		}



		/// <summary>
		/// Gives the bitmap's pixel dimensions as floats.
		/// </summary>
		internal static SizeFloat ToSizeFloat(this System.Drawing.Bitmap image)
		{
			return new SizeFloat(image.Width, image.Height);
		}

		/// <summary>
		/// The rectangle is anchored at the origin and keeps the size's width and height.
		/// </summary>
		internal static RectangleRD ToRectangleRD(this Size size)
		{
			return new RectangleRD(
				0.0f,
				0.0f,
				size.Width,
				size.Height);
		}
        


		#endregion


        #region System.Array extensions
        /// <summary>
        /// Returns the number of elements in the System.Array.
        /// </summary>
        /// <param name="array">System.Array.</param>
        /// <returns></returns>
        public static int GetItemCount(this System.Array array)
        {
            return array.Length;
        }



        /// <summary>
        /// Copies a range of elements from a System.Array starting at the specified source index 
        /// and pastes them to another System.Array starting at the specified destination index. 
        /// The length and the indexes are specified as 32-bit integers.
        /// </summary>
        /// <param name="array">System.Array.</param>
        /// <param name="destination">Destination System.Array.</param>
        /// <param name="length">The number of elements to copy.</param>
        public static void CopyItems(this System.Array array, System.Array destination, int length)
        {
            // Copies from index 0 of both arrays. Array.Copy throws if length exceeds either
            // array.
            System.Array.Copy(array, destination, length);
        }
        #endregion






        #region PointFloat extensions

        /// <summary>
		/// Calculates distance squared to dest.
		/// </summary>
		/// <param name="from">Source.</param>
		/// <param name="dest">Destination.</param>
		/// <returns>Distance squared.</returns>
		public static double DistanceSquareTo(this PointFloat from, PointFloat dest)
		{

      
            // The square root is not taken, so this can be compared against a squared radius
            // directly.
            return Math.Pow(dest.X - from.X,2) + Math.Pow(dest.Y - from.Y,2);

          
		}
        #endregion 

        #region PointDouble2D extensions

        /// <summary>
		/// Calculates distance squared to dest.
		/// </summary>
		/// <param name="from">Source.</param>
		/// <param name="dest">Destination.</param>
		/// <returns>Distance squared.</returns>
		public static double DistanceSquareTo(this PointDouble2D from, PointDouble2D dest)
		{

            return Math.Pow(dest.m_X - from.m_X, 2) + Math.Pow(dest.m_Y - from.m_Y, 2);
		}
        #endregion 

		#region IList extensions


		/// <summary>
		/// Removes the element at the specified index and disposes it from an the System.Collections.Generic.IList.
		/// </summary>
		/// <typeparam name="T">IDisposable interface type.</typeparam>
		/// <param name="list">System.Collections.Generic.IList.</param>
		/// <param name="i">The zero-based index of the element to remove.</param>
		public static void RemoveAndDispose<T>(this IList<T> list, int i) where T : IDisposable
		{
			// The range is checked first, so IndexOutOfRangeException is thrown instead of the
			// list's own exception.
			if (i >= list.Count || i < 0)
				throw new IndexOutOfRangeException("Index passed in is out of bounds");

			// The item is read before RemoveAt so it can still be disposed after it leaves the
			// list.
			T item = list[i];

			list.RemoveAt(i);

			// Disposal happens after removal, so the list never holds a disposed element.
			item.Dispose();
		}


		/// <summary>
		/// Removes the element at the specified index and disposes it from an the System.Collections.IList.
		/// </summary>
		/// <param name="list">System.Collections.Generic.IList.</param>
		/// <param name="i">The zero-based index of the element to remove.</param>
		public static void RemoveAndDispose(this IList list, int i)
		{
			if (i >= list.Count || i < 0)
				throw new IndexOutOfRangeException("Index passed in is out of bounds");

			var item = list[i];

			list.RemoveAt(i);

			// Elements that are not IDisposable are removed without disposal.
			if (item is IDisposable)
			{
				((IDisposable)item).Dispose();
			}
		}
		#endregion

		#region System.Collections.Generic.List extensions


		/// <summary>
		/// Removes and disposes all the elements from an the System.Collections.Generic.List.
		/// </summary>
		/// <typeparam name="T">IDisposable interface type.</typeparam>
		/// <param name="list">System.Collections.Generic.List.</param>
		public static void DisposeAllAndClear<T>(this List<T> list) where T : IDisposable
		{
			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<T>(list);
		}


		/// <summary>
		/// Removes and disposes all the elements from an the <see cref="T:System.Collections.Generic.List`1" />. using copy concept
        /// it uses copy of the list for disposing and clearing. Also validates that element is of IDisposable base
		/// </summary>
		/// <typeparam name="T"><see cref="T:System.IDisposable" />.</typeparam>
		/// <param name="list"><see cref="T:System.Collections.Generic.List`1" />.</param>
		public static void DisposeAllThroughCopyAndClear<T>(this List<T> list) where T : IDisposable
		{
			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllThroughCopyAndClearInt<T>(list);
		}
		#endregion

        #region LightningChart extensions

        /// <summary>
        /// Gather information about the contents of an instance of the <see cref="ElvaRo.WinForms.Charting.LightningChart">LightningChart</see> component.
        /// </summary>
        /// <param name="chart">Chart instance is needed.</param>
        /// <param name="options">Gather options.</param>
        /// <param name="path">Output path. Can be null.</param>
        /// <param name="fileName">Output file name. Can be null.</param>
        /// <returns>Summary file path if writing to file, summary string if path and fileName are null.</returns>
        public static string GatherApplicationInformation(this LightningChart chart, ChartTools.GatherDataOptions options, string path = null, string fileName = null)
        {
            // A null chart returns null instead of throwing.
            if (chart != null)
            {
                return ChartTools.GatherApplicationInformation(options, chart, path, fileName);
            }
            return null;
        }
        #endregion
    }
}
