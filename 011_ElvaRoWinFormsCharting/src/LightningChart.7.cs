/*
 * Builds independent copies of chart theme settings. CloneThemeBasics copies each theme value
 * field by field and hands the two nested objects, the custom palette and the 3D wall colors, to
 * CloneValueRangePalette and CloneWall3DColors. Because of this, editing those nested parts of the
 * copy leaves the source's own palette and wall objects untouched. The palette copy in turn passes
 * every step through ClonePaletteStep.
 */
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// A null source throws on the first property read, and a null CustomPalette or
        /// View3DWallsColoring throws inside the helper it is passed to.
        /// </summary>
        internal LightningChart.ThemeBasics CloneThemeBasics(LightningChart.ThemeBasics source)
        {
            return new LightningChart.ThemeBasics()
            {
                AnnotationBorderColor = source.AnnotationBorderColor,
                AnnotationTextColor = source.AnnotationTextColor,
                AlphaLevel = source.AlphaLevel,
                AxisLabelColor = source.AxisLabelColor,
                AxisColor = source.AxisColor,
                GridColor = source.GridColor,
                BorderColor = source.BorderColor,
                AxisTitleColor = source.AxisTitleColor,
                BackgroundColor = source.BackgroundColor,
                BackgroundGradientColor = source.BackgroundGradientColor,
                ChartTitleColor = source.ChartTitleColor,
                ColorSaturation = source.ColorSaturation,
                ColorStrength = source.ColorStrength,
                DataCursorResultTableTextColor = source.DataCursorResultTableTextColor,
                ColorToGradient = source.ColorToGradient,
                CustomDynamicBackgroundImage = source.CustomDynamicBackgroundImage,
                CustomPalette = CloneValueRangePalette(source.CustomPalette),
                DynamicBackgroundFillStyle = source.DynamicBackgroundFillStyle,
                DynamicBackgroundImage = source.DynamicBackgroundImage,
                DynamicBackgroundLayout = source.DynamicBackgroundLayout,
                ForceLabelsWhite = source.ForceLabelsWhite,
                GradientStrength = source.GradientStrength,
                LegendFillColor = source.LegendFillColor,
                LegendFillGradientColor = source.LegendFillGradientColor,
                LegendTextColor = source.LegendTextColor,
                MarkerSingleColor = source.MarkerSingleColor,
                MasterHueDeg = source.MasterHueDeg,
                MultiColorAxis = source.MultiColorAxis,
                MultiColorSeries = source.MultiColorSeries,
                ScrollBarBackgroundFillColor = source.ScrollBarBackgroundFillColor,
                ScrollBarFrontFillColor = source.ScrollBarFrontFillColor,
                SectorSingleColor = source.SectorSingleColor,
                SliceHueStep = source.SliceHueStep,
                ZoomRectcolor = source.ZoomRectcolor,
                View3DWallsColoring = CloneWall3DColors(source.View3DWallsColoring)
            };
        }

        /// <summary>
        /// Gives the theme copy its own wall color object instead of reusing the source's, with all
        /// seven lighting and grid strip values carried over.
        /// </summary>
        internal LightningChart.Wall3DColors CloneWall3DColors(LightningChart.Wall3DColors source)
        {
            return new LightningChart.Wall3DColors()
            {
                Ambient = source.Ambient,
                Diffuse = source.Diffuse,
                Emissive = source.Emissive,
                GridStrip1 = source.GridStrip1,
                GridStrip2 = source.GridStrip2,
                Specular = source.Specular,
                SpecularPower = source.SpecularPower,
            };
        }

        internal ValueRangePalette CloneValueRangePalette(ValueRangePalette source)
        {
            ValueRangePalette copy = new ValueRangePalette();
            // Clearing discards any steps the constructor may have added, so the copy holds
            // exactly the source's steps: a source with three steps yields a copy with three,
            // whatever the defaults were.
            copy.m_listSteps.Clear();
            // The loop keeps step order, so step i of the copy comes from step i of the source,
            // and an empty source gives an empty step list.
            copy.m_dMinValue = source.m_dMinValue;
            for (int i = 0; i < source.m_listSteps.Count; i++)
            {
                copy.m_listSteps.Add(ClonePaletteStep(source.m_listSteps[i]));
            }
            return copy;
        }
    }
}
