using System.Collections.Generic;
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
			return value;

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

		/// <summary>
		/// The System.Drawing color as a WPF color, channel by channel.
		/// </summary>
		internal static System.Windows.Media.Color ToWpfColor(this System.Drawing.Color color)
		{
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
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
		// The chart's points, sizes and enums handed to the engine as the rendering core's types of the
		// same names (enum pairs share members and values), and engine points back.
		// The platform size of the chart's SizeInt (GetLastOutputStreamSize).
		internal static System.Windows.Size ToPlatSize(this SizeInt size)
		{
			return new System.Windows.Size(size.Width, size.Height);
		}
		// The engines' capture format at the chart's public boundary (GetLastOutputStreamFormat). Both
		// engines hand 32-bit rows in B,G,R,A byte order, which is Bgra32; None is Default.
		internal static System.Windows.Media.PixelFormat ToMediaPixelFormat(this ElvaRo.WPF.BindableCharting.PixelFormat format)
		{
			return format == ElvaRo.WPF.BindableCharting.PixelFormat.None ? System.Windows.Media.PixelFormats.Default : System.Windows.Media.PixelFormats.Bgra32;
		}
		internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingType(this PointFloat value)
		{
			return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
		}
		internal static PointFloat ToChartType(this ElvaRo.RenderingDefinitions.PointFloat value)
		{
			return new PointFloat(value.X, value.Y);
		}
		internal static ElvaRo.RenderingDefinitions.PointFloat[] ToRenderingType(this IList<PointFloat> value)
		{
			if (value == null)
			{
				return null;
			}
			var points = new ElvaRo.RenderingDefinitions.PointFloat[value.Count];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new ElvaRo.RenderingDefinitions.PointFloat(value[i].X, value[i].Y);
			}
			return points;
		}
		internal static PointFloat[] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[] value)
		{
			if (value == null)
			{
				return null;
			}
			var points = new PointFloat[value.Length];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new PointFloat(value[i].X, value[i].Y);
			}
			return points;
		}
		internal static ElvaRo.RenderingDefinitions.SizeFloat ToRenderingType(this SizeFloat value)
		{
			return new ElvaRo.RenderingDefinitions.SizeFloat(value.Width, value.Height);
		}
		internal static ElvaRo.RenderingDefinitions.Alignment ToRenderingType(this Alignment value)
		{
			return (ElvaRo.RenderingDefinitions.Alignment)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.LineAntialias ToRenderingType(this LineAntialias value)
		{
			return (ElvaRo.RenderingDefinitions.LineAntialias)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.LinePattern ToRenderingType(this LinePattern value)
		{
			return (ElvaRo.RenderingDefinitions.LinePattern)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.Direction ToRenderingType(this Direction value)
		{
			return (ElvaRo.RenderingDefinitions.Direction)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.BorderType ToRenderingType(this BorderType value)
		{
			return (ElvaRo.RenderingDefinitions.BorderType)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.LineOptimization ToRenderingType(this LineOptimization value)
		{
			return (ElvaRo.RenderingDefinitions.LineOptimization)(int)value;
		}
		internal static ElvaRo.RenderingDefinitions.PointInt ToRenderingType(this PointInt value)
		{
			return new ElvaRo.RenderingDefinitions.PointInt(value.X, value.Y);
		}
		internal static PointInt ToChartType(this ElvaRo.RenderingDefinitions.PointInt value)
		{
			return new PointInt(value.X, value.Y);
		}
		// The legend's surface scale passes the engine fill style (LightningChart.20).
		internal static SurfaceFillStyle ToChartType(this ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle value)
		{
			return (SurfaceFillStyle)(int)value;
		}
	}
}
