// ExtensionsClass: ToArray (LanneRen.ColorThemes), ToCurrentPlat (LanneRen.ThemeBasics:37), RemoveAndDispose (public) and ToWpfColor
// (RenderEngineGDIExtensions:51, RenderingConversionExtensions:44 and ExtensionsMethodsInternal:72 call it on the
// System.Drawing color, so it takes `this`).
using System.ComponentModel;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Helpers that the chart's files call by class name.
	/// </summary>
	[Description("Helper methods.")]
	public static class ExtensionsClass
	{
		/// <summary>
		/// Removes the element at the specified index and disposes it (the public list extension that the trader's
		/// TradingChart calls on ViewXY.AxisLayout.Segments).
		/// </summary>
		/// <typeparam name="T">IDisposable interface type.</typeparam>
		/// <param name="list">System.Collections.Generic.IList.</param>
		/// <param name="i">The zero-based index of the element to remove.</param>
		public static void RemoveAndDispose<T>(this System.Collections.Generic.IList<T> list, int i) where T : System.IDisposable
		{
			if (i >= list.Count || i < 0)
				throw new System.IndexOutOfRangeException("Index passed in is out of bounds");

			T item = list[i];
			list.RemoveAt(i);
			item.Dispose();
		}

		/// <summary>
		/// The colors in the rendering form, one for one (the theme code hands them to the engine; LanneRen.ColorThemes's SetTheme
		/// calls it as rbhtq).
		/// </summary>
		internal static ElvaRo.RenderingDefinitions.ColorRD[] ToArray(this Color[] colors)
		{
			ElvaRo.RenderingDefinitions.ColorRD[] result = new ElvaRo.RenderingDefinitions.ColorRD[colors.Length];
			for (int i = 0; i < colors.Length; i++)
				result[i] = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(colors[i].A, colors[i].R, colors[i].G, colors[i].B);
			return result;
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
		internal static Color ToWpfColor(this System.Drawing.Color color)
		{
			return Color.FromArgb(color.A, color.R, color.G, color.B);
		}
	}
}
