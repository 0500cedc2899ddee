/*
 * Converts point, size, border-type and color values from the rendering-definition types into the
 * bindable-charting and WPF types, plus one point conversion back. Each method copies the fields
 * into a new value of the target type.
 */
namespace ElvaRo.RenderingEngines.Gdi
{

    internal static class RenderEngineGDIExtensions
    {

        internal static ElvaRo.WPF.BindableCharting.PointFloat ToChart(this ElvaRo.RenderingDefinitions.PointFloat pf)
        {
            return new ElvaRo.WPF.BindableCharting.PointFloat(pf.X, pf.Y);
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat ToRD(this ElvaRo.WPF.BindableCharting.PointFloat pf)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat(pf.X, pf.Y);
        }

        internal static ElvaRo.WPF.BindableCharting.PointInt ToChart(this ElvaRo.RenderingDefinitions.PointInt rd)
        {
            return new ElvaRo.WPF.BindableCharting.PointInt(rd.X, rd.Y);
        }

        internal static ElvaRo.WPF.BindableCharting.SizeInt ToChart(this ElvaRo.RenderingDefinitions.SizeInt rd)
        {
            return new ElvaRo.WPF.BindableCharting.SizeInt(rd.Width, rd.Height);
        }

        /// <summary>
        /// The cast maps by underlying numeric value, not by name, so both enums must keep matching
        /// numbering.
        /// </summary>
        internal static ElvaRo.WPF.BindableCharting.BorderType ToChart(this ElvaRo.RenderingDefinitions.BorderType rd)
        {
            return (ElvaRo.WPF.BindableCharting.BorderType)rd;
        }

        /// <summary>
        /// The result has the same length as the input, so an empty array gives an empty array.
        /// </summary>
        internal static ElvaRo.WPF.BindableCharting.PointFloat[] ToChart(this ElvaRo.RenderingDefinitions.PointFloat[] rd)
        {
            ElvaRo.WPF.BindableCharting.PointFloat[] pf = new ElvaRo.WPF.BindableCharting.PointFloat[rd.Length];
            for(int i = 0;i< rd.Length; i++)
            {
                pf[i] = new ElvaRo.WPF.BindableCharting.PointFloat(rd[i].X, rd[i].Y);
            }
            return pf;
        }
        /// <summary>
        /// The int packs alpha, red, green and blue from the high byte down, so unchecked
        /// 0xFF0000FF gives opaque blue.
        /// </summary>
        internal static System.Windows.Media.Color ToColor(this int ARGB)
        {
            System.Windows.Media.Color c= WPF.BindableCharting.ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(ARGB));

            return c;

        }
    
    }
}
