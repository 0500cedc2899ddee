using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Converts the public points, sizes and enums to the rendering core's internal types of the
    /// same names where they are handed to the engine, and engine points, sizes and enums back. Each enum pair has the same
    /// members with the same values, so a cast carries them across; points and sizes are copied field-wise.
    /// </summary>
    internal static partial class ConversionExtensions
    {
        // The platform size of a public SizeInt (GetLastOutputStreamSize).
        internal static System.Windows.Size ToPlatSize(this SizeInt size)
        {
            return new System.Windows.Size(size.Width, size.Height);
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
        internal static SizeFloat ToChartType(this ElvaRo.RenderingDefinitions.SizeFloat value)
        {
            return new SizeFloat(value.Width, value.Height);
        }
        internal static Alignment ToChartType(this ElvaRo.RenderingDefinitions.Alignment value)
        {
            return (Alignment)(int)value;
        }
        internal static LineAntialias ToChartType(this ElvaRo.RenderingDefinitions.LineAntialias value)
        {
            return (LineAntialias)(int)value;
        }
        internal static SurfaceFillStyle ToChartType(this ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle value)
        {
            return (SurfaceFillStyle)(int)value;
        }
    }
}
