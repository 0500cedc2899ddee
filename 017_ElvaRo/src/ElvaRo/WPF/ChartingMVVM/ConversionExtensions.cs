using System.Drawing;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Hand written class that provides extension methods for format conversion between math components.
	/// </summary>
	internal static class ConversionExtensions
	{
		/// <summary>
		///   Converts the given rendering <see cref="ElvaRo.RenderingDefinitions.PointFloat" /> into a
		///   <see cref="ElvaRo.WPF.ChartingMVVM.PointFloat"/>-struct and returns the result.
		/// </summary>
		internal static ElvaRo.WPF.ChartingMVVM.PointFloat AsCShapeStruct(this ElvaRo.RenderingDefinitions.PointFloat value)
		{
			// Only X and Y are carried over.
			return new ElvaRo.WPF.ChartingMVVM.PointFloat(value.X, value.Y);
		}

		internal static ElvaRo.RenderingDefinitions.PointFloat AsPointFloat(this ElvaRo.WPF.ChartingMVVM.PointFloat value)
		{
			return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
		}

		internal static ElvaRo.WPF.ChartingMVVM.PointInt AsCShapeStruct(this ElvaRo.RenderingDefinitions.PointInt value)
		{
			return new ElvaRo.WPF.ChartingMVVM.PointInt(value.X, value.Y);
		}

		internal static ElvaRo.WPF.ChartingMVVM.SizeInt AsCShapeStruct(this ElvaRo.RenderingDefinitions.SizeInt value)
		{
			return new ElvaRo.WPF.ChartingMVVM.SizeInt(value.Width, value.Height);
		}

		// 
		//   Converts the given border type into the ChartingMVVM.BorderType-enum and returns the result.
		//
		internal static ElvaRo.WPF.ChartingMVVM.BorderType AsCShapeEnum(this BorderType value)
		{
			// The cast maps members by their numeric value, not by name, so both enums must keep
			// the same underlying values for every border style.
			return (ElvaRo.WPF.ChartingMVVM.BorderType)value;

		}

		// Converts the rendering point array into an array of ChartingMVVM.PointFloat and
		// returns the result.
		internal static ElvaRo.WPF.ChartingMVVM.PointFloat[] AsCSharpStructList(this ElvaRo.RenderingDefinitions.PointFloat[] values)
		{
			// A null array throws on Length, and an empty array gives an empty result. The output
			// always has the same length and order as the input.
			ElvaRo.WPF.ChartingMVVM.PointFloat[] converted = new ElvaRo.WPF.ChartingMVVM.PointFloat[values.Length];
			// Each element is rebuilt from X and Y, so the result shares no storage with the
			// rendering array.
			for (int i = 0; i < values.Length; ++i) converted[i] = new ElvaRo.WPF.ChartingMVVM.PointFloat(values[i].X, values[i].Y);
		   
			return converted;
		}

		//
		// Converts the given ARGB integer value into a WPF Color 
		// and returns the result.
		//
		internal static System.Windows.Media.Color AsColor(this int value)
		{
			// The int is read as 0xAARRGGBB with alpha in the high byte, so
			// unchecked((int)0xFF0000FF) is opaque blue and 0x000000FF is fully transparent blue.
			System.Windows.Media.Color Result = System.Drawing.Color.FromArgb(value).ToWpfColor();
			System.Windows.Media.Color mIntermediate = System.Windows.Media.Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);

			return Result;
		}
	}
}
