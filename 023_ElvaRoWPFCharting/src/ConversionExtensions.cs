/*
 * Converts values between the chart's own point, size and enum types and the same-named types of
 * ElvaRo.RenderingDefinitions, and between WPF colors and packed ARGB integers. Point and size
 * conversions build a new value from the source's coordinates, and enum conversions are plain
 * casts that rely on both sides keeping the same numeric values. Array conversions allocate a
 * fresh array of the same length and convert it element by element, and the jagged-array
 * conversions reuse them row by row. DrawCheckBox extends the rendering engine so that marks in
 * styles other than ThickMark are drawn on top of a frame the engine draws without a mark.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    internal static class ConversionExtensions
    {
        /// <summary>
        /// The color as a 32-bit ARGB value, alpha in the top byte.
        /// </summary>
        internal static int ToArgb(this System.Windows.Media.Color color)
        {
            // Each channel is a byte shifted into its own 8-bit lane, so the ORs never overlap.
            // For example, A=255, R=0, G=128, B=0 gives 0xFF008000, and because alpha is 128 or
            // more the top bit is set and the int comes out negative.
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }
        internal static PointFloat ToChartType(this ElvaRo.RenderingDefinitions.PointFloat value)
        {
            // The coordinates are read once into a new chart-side value built from X and Y.
            return new PointFloat(value.X, value.Y);
        }
        internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingType(this PointFloat value)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
        }
        internal static PointInt ToChartType(this ElvaRo.RenderingDefinitions.PointInt value)
        {
            return new PointInt(value.X, value.Y);
        }
        internal static SizeInt ToChartType(this ElvaRo.RenderingDefinitions.SizeInt value)
        {
            return new SizeInt(value.Width, value.Height);
        }
        // The platform size of a chart SizeInt (GetLastOutputStreamSize).
        internal static System.Windows.Size ToPlatSize(this SizeInt size)
        {
            return new System.Windows.Size(size.Width, size.Height);
        }
        internal static BorderType ToChartType(this ElvaRo.RenderingDefinitions.BorderType value)
        {
            // An enum-to-enum cast keeps the underlying number, so each member maps to the target
            // member with the same value. An undefined number passes through unchecked.
            return (BorderType)value;
        }
        internal static ElvaRo.RenderingDefinitions.BorderType ToRenderingType(this BorderType value)
        {
            return (ElvaRo.RenderingDefinitions.BorderType)value;
        }
        internal static PointFloat[] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[] value)
        {
            // A null array throws here on Length, and an empty one yields an empty array.
            PointFloat[] points = new PointFloat[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                points[i] = new PointFloat(value[i].X, value[i].Y);
            }
            return points;
        }
        // Added for the engine boundary: the chart's public points, sizes and enums are handed to
        // ElvaRo.Core, whose types of the same names are internal. Each enum pair has the same
        // members with the same values, so a cast carries them across.
        internal static ElvaRo.RenderingDefinitions.PointFloat[] ToRenderingType(this PointFloat[] value)
        {
            var points = new ElvaRo.RenderingDefinitions.PointFloat[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                points[i] = new ElvaRo.RenderingDefinitions.PointFloat(value[i].X, value[i].Y);
            }
            return points;
        }
        internal static ElvaRo.RenderingDefinitions.PointFloat[] ToRenderingType(this System.Collections.Generic.IList<PointFloat> value)
        {
            var points = new ElvaRo.RenderingDefinitions.PointFloat[value.Count];
            // The bound is the new array's length, which is value.Count as read at allocation.
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new ElvaRo.RenderingDefinitions.PointFloat(value[i].X, value[i].Y);
            }
            return points;
        }
        internal static ElvaRo.RenderingDefinitions.PointFloat[][] ToRenderingType(this PointFloat[][] value)
        {
            var arrays = new ElvaRo.RenderingDefinitions.PointFloat[value.Length][];
            for (int i = 0; i < value.Length; i++)
            {
                // The conditional call keeps a null row as null instead of throwing, so the output
                // has the same number of rows in the same positions.
                arrays[i] = value[i]?.ToRenderingType();
            }
            return arrays;
        }
        internal static PointFloat[][] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[][] value)
        {
            var arrays = new PointFloat[value.Length][];
            for (int i = 0; i < value.Length; i++)
            {
                // Null rows stay null here too, as in the opposite jagged conversion.
                arrays[i] = value[i]?.ToChartType();
            }
            return arrays;
        }
        internal static SizeFloat ToChartType(this ElvaRo.RenderingDefinitions.SizeFloat value)
        {
            return new SizeFloat(value.Width, value.Height);
        }
        internal static ElvaRo.RenderingDefinitions.SizeFloat ToRenderingType(this SizeFloat value)
        {
            return new ElvaRo.RenderingDefinitions.SizeFloat(value.Width, value.Height);
        }
        internal static PointDouble3D ToChartType(this ElvaRo.RenderingDefinitions.PointDouble3D value)
        {
            return new PointDouble3D(value.X, value.Y, value.Z);
        }
        internal static ElvaRo.RenderingDefinitions.PointDouble3D ToRenderingType(this PointDouble3D value)
        {
            return new ElvaRo.RenderingDefinitions.PointDouble3D(value.X, value.Y, value.Z);
        }
        internal static LinePattern ToChartType(this ElvaRo.RenderingDefinitions.LinePattern value)
        {
            // The number passes through int unchanged, and nothing checks that it names a member
            // of the target enum, so the two enums must keep matching values for this to hold.
            return (LinePattern)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.LinePattern ToRenderingType(this LinePattern value)
        {
            return (ElvaRo.RenderingDefinitions.LinePattern)(int)value;
        }
        internal static Direction ToChartType(this ElvaRo.RenderingDefinitions.Direction value)
        {
            return (Direction)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.Direction ToRenderingType(this Direction value)
        {
            return (ElvaRo.RenderingDefinitions.Direction)(int)value;
        }
        internal static GradientFillPoint ToChartType(this ElvaRo.RenderingDefinitions.GradientFillPoint value)
        {
            return (GradientFillPoint)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.GradientFillPoint ToRenderingType(this GradientFillPoint value)
        {
            return (ElvaRo.RenderingDefinitions.GradientFillPoint)(int)value;
        }
        internal static Shape ToChartType(this ElvaRo.RenderingDefinitions.Shape value)
        {
            return (Shape)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.Shape ToRenderingType(this Shape value)
        {
            return (ElvaRo.RenderingDefinitions.Shape)(int)value;
        }
        internal static BitmapFillLayout ToChartType(this ElvaRo.RenderingDefinitions.BitmapFillLayout value)
        {
            return (BitmapFillLayout)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.BitmapFillLayout ToRenderingType(this BitmapFillLayout value)
        {
            return (ElvaRo.RenderingDefinitions.BitmapFillLayout)(int)value;
        }
        internal static LineAntialias ToChartType(this ElvaRo.RenderingDefinitions.LineAntialias value)
        {
            return (LineAntialias)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.LineAntialias ToRenderingType(this LineAntialias value)
        {
            return (ElvaRo.RenderingDefinitions.LineAntialias)(int)value;
        }
        internal static ElvaRo.RenderingDefinitions.Alignment ToRenderingType(this Alignment value)
        {
            return (ElvaRo.RenderingDefinitions.Alignment)(int)value;
        }
        // The core's engine takes the point colouring target as ElvaRo.WPF.BindableCharting's enum
        // (same members, same order).
        internal static ElvaRo.WPF.BindableCharting.PointColoringTarget ToRenderingType(this PointColoringTarget value)
        {
            return (ElvaRo.WPF.BindableCharting.PointColoringTarget)(int)value;
        }
        internal static Color ToColor(this int value)
        {
            // System.Drawing.Color.FromArgb reads alpha from the top byte, which is the layout
            // ToArgb writes. That intermediate color is then handed to ConversionRoutines for the
            // WPF color.
            var c = ConversionRoutines.ToWPFColor(System.Drawing.Color.FromArgb(value));
            return c;
        }

        // The check box with a mark style (tavum.2.cs DrawCheckBox with CheckmarkStyle). The core's engines draw the
        // frame and the ThickMark mark; the Thin and XMark marks are drawn here as four triangles at fractions of the
        // box size.
        internal static void DrawCheckBox(this ElvaRo.RenderingEngine.IRenderingEngine rd, int x, int y, int size, int borderWidth, bool isChecked,
            ColorRD colorCheckBox, ColorRD colorCheckMark, CheckmarkStyle style)
        {
            // An unchecked box needs no mark, and ThickMark is the mark the engine draws itself,
            // so both cases go straight to the engine with the caller's isChecked.
            if (!isChecked || style == CheckmarkStyle.ThickMark)
            {
                rd.DrawCheckBox(x, y, size, borderWidth, isChecked, colorCheckBox, colorCheckMark);
                return;
            }
            // The frame is drawn with isChecked false so that the engine adds no mark of its own
            // beneath the triangles drawn next.
            rd.DrawCheckBox(x, y, size, borderWidth, false, colorCheckBox, colorCheckMark);
            // The entries come in pairs, an x and then a y fraction of the box size, so 24 entries
            // give 12 points, which the triangle list consumes three at a time. Any style other
            // than Thin and ThickMark takes the second table.
            float[] f = style == CheckmarkStyle.Thin
                ? new float[] { 0.15f, 0.35f, 0.45f, 0.65f, 0.45f, 0.85f, 0.15f, 0.35f, 0.45f, 0.85f, 0.15f, 0.55f,
                    0.45f, 0.65f, 0.85f, 0.2f, 0.45f, 0.85f, 0.45f, 0.85f, 0.85f, 0.2f, 0.85f, 0.4f }
                : new float[] { 0.093f, 0.207f, 0.207f, 0.093f, 0.907f, 0.793f, 0.093f, 0.207f, 0.907f, 0.793f, 0.793f, 0.907f,
                    0.207f, 0.907f, 0.093f, 0.793f, 0.793f, 0.093f, 0.207f, 0.907f, 0.793f, 0.093f, 0.907f, 0.207f };
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[f.Length / 2];
            for (int i = 0; i < points.Length; i++)
                points[i] = new ElvaRo.RenderingDefinitions.PointFloat(x + size * f[2 * i], y + size * f[2 * i + 1]);
            // mark starts null and is filled through the ref parameter, then it is drawn and then
            // disposed, in that order. The draw data is not kept between calls.
            ElvaRo.RenderingEngine.DrawData mark = null;
            rd.MakeTriangleListDrawData(ref mark, points, colorCheckMark.ToArgb());
            rd.DrawWithDrawData(mark);
            mark.Dispose();
        }
    }
}
