// ExtensionsClass: only the members that are called (ToArray has no caller here).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Helpers that the chart's files call by class name.
	/// </summary>
	[Description("Helper methods.")]
	internal static class ExtensionsClass
	{
		/// <summary>
		/// Disposes every item of the list and empties it; a null list is left as it is.
		/// </summary>
		internal static void DisposeAllAndClear<T>(List<T> list) where T : IDisposable
		{
			if (list == null)
				return;
			foreach (T item in list)
			{
				if (item != null)
					item.Dispose();
			}
			list.Clear();
		}

		/// <summary>
		/// The color as a 32-bit ARGB value, alpha in the top byte.
		/// </summary>
		internal static int ToArgb(this Color color)
		{
			return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
		}

		/// <summary>
		/// The color in this platform's form: a WPF color stays as it is.
		/// </summary>
		internal static Color ToCurrentPlat(this Color color)
		{
			return color;
		}

		/// <summary>
		/// The System.Drawing color as a WPF color, channel by channel.
		/// </summary>
		internal static Color ToWpfColor(System.Drawing.Color color)
		{
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}
	}
}
