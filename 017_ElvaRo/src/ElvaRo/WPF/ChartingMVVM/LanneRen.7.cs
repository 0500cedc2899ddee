/*
 * Applies a ColorTheme to the chart control's title, background, axes, series, annotations, legend
 * boxes, cursors, zoom rectangles and scroll bars. ConfigureTheme hands eight preset themes to
 * ConfigureThemeCustom and returns at once. For any other theme it fills a set of local colors
 * from DefaultColors, overrides them for SkyBlue or LightGray, and derives tick and grid shades
 * from them. It then visits each view that is present (XY, 3D, polar, Smith, 3D pie) and the
 * chart-level scroll bar lists, writing each color with SetCurrentValue. Last, it stores the theme
 * in m_colorTheme.
 */
using System;
using System.Windows; //Styles,DependencyProperties,Int32Rect
using System.Windows.Media;
using System.Windows.Threading;
//
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.PointerEventArgs;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Works as a three-stage pipeline: choose colors (defaults, then per-theme overrides),
        /// derive dependent colors, then push them into whichever views exist. Each write goes
        /// through SetCurrentValue, which in WPF changes the effective value while leaving the
        /// property's value source, including any binding, in place. So user bindings on these
        /// properties survive a theme change, while later local sets can still override the theme
        /// colors.
        /// </summary>
        private void ConfigureTheme(ColorTheme theme)
        {
            // Preset themes are matched one by one and dispatched to ConfigureThemeCustom with the
            // matching theme object. Each branch returns right away, so none of the local color
            // setup below runs for them. These paths also return before the m_colorTheme
            // assignment at the end of this method.
            if (theme == ColorTheme.CustomDynamicTheme)
            {
                // CustomDynamicTheme passes the theme object held in the CustomDynamicTheme
                // member, so the caller must have set it before choosing this theme.
                this.ConfigureThemeCustom(this.CustomDynamicTheme);
                return;
            }
            if (theme == ColorTheme.Magma)
            {
                // Magma is the one preset whose enum name and theme member name differ. It maps to
                // RedMagmaTheme.
                this.ConfigureThemeCustom(this.RedMagmaTheme);
                return;
            }
            if (theme == ColorTheme.TurquoiseHexagon)
            {
                this.ConfigureThemeCustom(this.TurquoiseHexagon);
                return;
            }
            if (theme == ColorTheme.Paper)
            {
                this.ConfigureThemeCustom(this.Paper);
                return;
            }
            if (theme == ColorTheme.Auroras)
            {
                this.ConfigureThemeCustom(this.Auroras);
                return;
            }
            if (theme == ColorTheme.BrushedMetal)
            {
                this.ConfigureThemeCustom(this.BrushedMetal);
                return;
            }
            if (theme == ColorTheme.RedCarbon)
            {
                this.ConfigureThemeCustom(this.RedCarbon);
                return;
            }
            // WorldCyberSpace is the last preset. Any theme value not matched above or by the
            // SkyBlue and LightGray branches below keeps the DefaultColors values.
            if (theme == ColorTheme.WorldCyberSpace)
            {
                this.ConfigureThemeCustom(this.WorldCyberSpace);
                return;
            }

            // The series palette is an array that every series loop below indexes with a running
            // counter modulo its length. The array must not be empty, because a zero length would
            // make each modulo throw DivideByZeroException as soon as a series exists.
            ElvaRo.RenderingDefinitions.ColorRD[] serieColors = DefaultColors.DefaultSerieColors.ToRD<ElvaRo.RenderingDefinitions.ColorRD>();
            // Each of these locals starts from the DefaultColors constant of the same role,
            // converted to the ColorRD type with ToRD. The theme branches below overwrite only the
            // locals they name. Every local is assigned here, so the code after the branches
            // always has a value to use.
            ElvaRo.RenderingDefinitions.ColorRD backgroundColor = DefaultColors.DefaultBackgroundColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD backgroundColor2 = DefaultColors.DefaultBackgroundColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD graphBackgroundColor1 = DefaultColors.DefaultGraphBackgroundColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD graphBackgroundColor2 = DefaultColors.DefaultGraphBackgroundColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD chartTitleColor = DefaultColors.DefaultChartTitleColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD marginBorderColor = DefaultColors.DefaultMarginBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD axisTitleColor = DefaultColors.DefaultAxisTitleColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD axisColor = DefaultColors.DefaultAxisColor.ToRD();
            // axisColorRound serves the polar and Smith views. It is also the source of the
            // round-view title and grid colors derived further down.
            ElvaRo.RenderingDefinitions.ColorRD axisColorRound = DefaultColors.DefaultAxisColorRound.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD axisColor3D = DefaultColors.DefaultAxisColor3D.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scaleNibColor = DefaultColors.DefaultScaleNibColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scaleNibColor3D = DefaultColors.DefaultScaleNibColor3D.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD majorTickColor = DefaultColors.DefaultMajorTickColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD majorTickColor3D = DefaultColors.DefaultMajorTickColor3D.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD tickLabelColor = DefaultColors.DefaultTickLabelColor.ToRD();

            // These annotation colors are shared by the XY, 3D, polar, Smith and 3D pie annotation
            // loops. XY annotations use only the border, arrow and first back color.
            ElvaRo.RenderingDefinitions.ColorRD annotationBorderColor = DefaultColors.DefaultAnnotationBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD annotationArrowColor = DefaultColors.DefaultAnnotationArrowColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD annotationBackColor = DefaultColors.DefaultAnnotationBackColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD annotationBackColor2 = DefaultColors.DefaultAnnotationBackColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD annotationTextColor = DefaultColors.DefaultAnnotationTextColor.ToRD();

            // The legend box colors are applied to the legend boxes of every view type. The value
            // label and units colors are not set on the polar and Smith legend boxes.
            ElvaRo.RenderingDefinitions.ColorRD legendBoxFillTopColor = DefaultColors.DefaultLegendBoxFillTopColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxFillBottomColor = DefaultColors.DefaultLegendBoxFillBottomColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxBorderColor = DefaultColors.DefaultLegendBoxBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCategoryColor = DefaultColors.DefaultLegendBoxCategoryColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxSeriesTitleColor = DefaultColors.DefaultLegendBoxSeriesTitleColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCheckBoxColor = DefaultColors.DefaultLegendBoxCheckBoxColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxCheckMarkColor = DefaultColors.DefaultLegendBoxCheckMarkColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxShadowColor = DefaultColors.DefaultLegendBoxShadowColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxValueLabelColor = DefaultColors.DefaultLegendBoxValueLabelColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD legendBoxUnitsColor = DefaultColors.DefaultLegendBoxValueLabelColor.ToRD();

            ElvaRo.RenderingDefinitions.ColorRD cursorLineColor = DefaultColors.DefaultCursorLineColor.ToRD();

            // The two zoom rectangle border colors start from the same default, and so do the two
            // fill colors. They are kept as separate locals so that a theme can give the zoom
            // rectangle and the zoom-out rectangle different colors.
            ElvaRo.RenderingDefinitions.ColorRD zoomrectangleBorderColor1 = DefaultColors.DefaultZoomRectangleBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD zoomrectangleBorderColor2 = DefaultColors.DefaultZoomRectangleBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD zoomrectangleFillColor1 = DefaultColors.DefaultZoomRectangleFillColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD zoomrectangleFillColor2 = DefaultColors.DefaultZoomRectangleFillColor.ToRD();

            // White is the blend color for the default case. It is only used when
            // makecolorstransparent is true, and that happens only in the SkyBlue and LightGray
            // branches.
            ElvaRo.RenderingDefinitions.ColorRD seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.White;

            // The scroll bar, button and thumb colors are applied at the end to the chart-level
            // horizontal and vertical scroll bar lists, whatever view is active.
            ElvaRo.RenderingDefinitions.ColorRD scrollBackgroundColor1 = DefaultColors.DefaultScrollBackgroundColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollBackgroundColor2 = DefaultColors.DefaultScrollBackgroundColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollBorderColor1 = DefaultColors.DefaultScrollBorderColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollBorderColor2 = DefaultColors.DefaultScrollBorderColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonBorderColor = DefaultColors.DefaultButtonBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonColor1 = DefaultColors.DefaultButtonColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonColor2 = DefaultColors.DefaultButtonColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonSymbolBorderColor = DefaultColors.DefaultButtonSymbolBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonSymbolColor1 = DefaultColors.DefaultButtonSymbolColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD buttonSymbolColor2 = DefaultColors.DefaultButtonSymbolColor2.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollThumbBorderColor = DefaultColors.DefaultScrollThumbBorderColor.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollThumbColor1 = DefaultColors.DefaultScrollThumbColor1.ToRD();
            ElvaRo.RenderingDefinitions.ColorRD scrollThumbColor2 = DefaultColors.DefaultScrollThumbColor2.ToRD();
            // dataCursorColor reaches only the XY view, through SetBrushColor on the data cursor's
            // results.
            ElvaRo.RenderingDefinitions.ColorRD dataCursorColor = DefaultColors.DefaultDataCursorColor.ToRD();
            // fillOpacity is used only for the polar area series fill color, passed to
            // ApplyOpacity together with the palette color.
            int fillOpacity = 160;

            // When this flag is true, series colors are mixed with seriesBlendColor using the
            // factor 50 before use. This tones the palette toward the theme's hue. Bar and
            // constant-line colors are mixed with it first and then with black or white.
            bool makecolorstransparent = false;

            // A default Wall3DColors supplies the 3D lighting values. No theme branch changes it,
            // so the 3D lighting is the same for every non-preset theme.
            Wall3DColors wall3Ds = new Wall3DColors();

            // The SkyBlue branch replaces nearly every default with blue tones. The axis and tick
            // colors set here also feed the derived minor tick and grid colors below.
            if (theme == ColorTheme.SkyBlue)
            {
                // SkyBlue and LightGray both swap in ThemeSerieColors as the palette in place of
                // DefaultSerieColors.
                serieColors = DefaultColors.ThemeSerieColors.ToRD<ElvaRo.RenderingDefinitions.ColorRD>();
                backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                backgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                // The graph area gradient is made by mixing white with the SteelBlue background
                // gradient color, using the factors 10 and 30. This gives two light shades of the
                // same hue, with the second one mixed more strongly.
                graphBackgroundColor1 = ElvaRo.RenderingDefinitions.ColorRD.White.Mix(backgroundColor2, 10d);
                graphBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.White.Mix(backgroundColor2, 30d);
                chartTitleColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                marginBorderColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                axisTitleColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                axisColor = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                axisColor3D = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                axisColorRound = ElvaRo.RenderingDefinitions.ColorRD.RoyalBlue;
                // The alpha of 200 on black matters beyond the ticks themselves. The minor tick
                // and grid colors are built by dividing this alpha: 200 gives minor ticks 100,
                // major grid 50 and minor grid 25.
                majorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                majorTickColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                tickLabelColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                scaleNibColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                scaleNibColor3D = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                annotationBorderColor = ElvaRo.RenderingDefinitions.ColorRD.DarkBlue;
                annotationBackColor = ElvaRo.RenderingDefinitions.ColorRD.SkyBlue;
                annotationBackColor2 = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                legendBoxFillTopColor = ElvaRo.RenderingDefinitions.ColorRD.DodgerBlue;
                legendBoxFillBottomColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                // The legend border and shadow use partial alpha, 160 of 255, so the content
                // behind shows through them.
                legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 200);
                legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Cyan;
                legendBoxSeriesTitleColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                legendBoxCheckBoxColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                legendBoxCheckMarkColor = ElvaRo.RenderingDefinitions.ColorRD.Aqua;
                legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 64);
                legendBoxValueLabelColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                legendBoxUnitsColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
                // This FromArgb overload takes an alpha and an existing color. The cursor line
                // keeps Navy's color channels at alpha 120.
                cursorLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.Navy);
                zoomrectangleBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
                zoomrectangleBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 100);
                // The zoom fill alpha of 30 is kept low so the data under the zoom rectangle stays
                // visible while dragging.
                zoomrectangleFillColor1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
                zoomrectangleFillColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 0, 192, 255);
                // MidnightBlue becomes the blend target for the series palette under SkyBlue. It
                // works together with makecolorstransparent on the next line.
                seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.MidnightBlue;
                // Turning this on changes every series loop below to use the mixed color path.
                makecolorstransparent = true;
                scrollBackgroundColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                buttonBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                buttonColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                buttonColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                buttonSymbolBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                buttonSymbolColor1 = ElvaRo.RenderingDefinitions.ColorRD.Black;
                buttonSymbolColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                scrollThumbBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightSteelBlue;
                scrollThumbColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollThumbColor2 = ElvaRo.RenderingDefinitions.ColorRD.SteelBlue;
                dataCursorColor = ElvaRo.RenderingDefinitions.ColorRD.AliceBlue;
            }
            else if (theme == ColorTheme.LightGray)
            {
                // LightGray repeats the SkyBlue structure with gray values. It assigns the same
                // locals, so both themes color the same set of targets.
                serieColors = DefaultColors.ThemeSerieColors.ToRD<ElvaRo.RenderingDefinitions.ColorRD>();
                backgroundColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                // This three-argument FromArgb gives an opaque gray with all channels at 210. It
                // is the second background gradient stop and the source of the graph gradient's
                // second stop.
                backgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(210, 210, 210);
                // backgroundColor is White in this branch, so this mixes white with white and the
                // first graph gradient stop comes out as white.
                graphBackgroundColor1 = ElvaRo.RenderingDefinitions.ColorRD.White.Mix(backgroundColor, 10d);
                graphBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.White.Mix(backgroundColor2, 50d);
                chartTitleColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                marginBorderColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                axisTitleColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                axisColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                axisColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                axisColorRound = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 160, 160);
                majorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                majorTickColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0);
                tickLabelColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(50, 50, 50);
                scaleNibColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                scaleNibColor3D = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                annotationArrowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
                annotationBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100);
                annotationBackColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 200, 200);
                annotationBackColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, 150, 150);
                annotationTextColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxFillTopColor = ElvaRo.RenderingDefinitions.ColorRD.WhiteSmoke;
                legendBoxFillBottomColor = ElvaRo.RenderingDefinitions.ColorRD.Gainsboro;
                legendBoxBorderColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 150, 150, 150);
                legendBoxCategoryColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxSeriesTitleColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
                legendBoxCheckBoxColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxCheckMarkColor = ElvaRo.RenderingDefinitions.ColorRD.DimGray;
                legendBoxShadowColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(160, 0, 0, 0);
                legendBoxValueLabelColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                legendBoxUnitsColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
                // The cursor line is built from an opaque dark gray of 40,40,40 at alpha 120, the
                // same alpha SkyBlue uses.
                cursorLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(40, 40, 40));
                zoomrectangleBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
                zoomrectangleBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 50, 50, 50);
                zoomrectangleFillColor1 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
                zoomrectangleFillColor2 = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 50, 50, 50);
                seriesBlendColor = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                // LightGray also mixes series colors, here toward DarkGray, so the palette appears
                // muted against the gray background.
                makecolorstransparent = true;
                scrollBackgroundColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollBackgroundColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBorderColor1 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollBorderColor2 = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                buttonBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                buttonColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                buttonColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                buttonSymbolBorderColor = ElvaRo.RenderingDefinitions.ColorRD.Silver;
                buttonSymbolColor1 = ElvaRo.RenderingDefinitions.ColorRD.Black;
                buttonSymbolColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                scrollThumbBorderColor = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
                scrollThumbColor1 = ElvaRo.RenderingDefinitions.ColorRD.White;
                scrollThumbColor2 = ElvaRo.RenderingDefinitions.ColorRD.DarkGray;
                dataCursorColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(30, 30, 30);
            }

            // The derived colors keep the major tick's RGB and divide its alpha with integer
            // division. Minor ticks get half of it, the major grid a quarter, and the minor grid a
            // quarter of the minor tick alpha. With alpha 200 this gives 100, 50 and 25. An odd
            // alpha such as 255 gives 127, 63 and 31.
            ElvaRo.RenderingDefinitions.ColorRD minorTickColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor.A / 2, majorTickColor.R, majorTickColor.G, majorTickColor.B);
            ElvaRo.RenderingDefinitions.ColorRD majorGridLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor.A / 4, majorTickColor.R, majorTickColor.G, majorTickColor.B);
            // The minor grid is derived from minorTickColor, not from majorTickColor, so its alpha
            // is the major alpha divided by 2 and then by 4. This depends on minorTickColor being
            // computed on the line above first.
            ElvaRo.RenderingDefinitions.ColorRD minorGridLineColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(minorTickColor.A / 4, minorTickColor.R, minorTickColor.G, minorTickColor.B);
            // The 3D chain repeats the same halving and quartering on majorTickColor3D. The 2D and
            // 3D tick colors can therefore differ when a theme sets them differently.
            ElvaRo.RenderingDefinitions.ColorRD minorTickColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor3D.A / 2, majorTickColor3D.R, majorTickColor3D.G, majorTickColor3D.B);
            ElvaRo.RenderingDefinitions.ColorRD majorGridLineColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(majorTickColor3D.A / 4, majorTickColor3D.R, majorTickColor3D.G, majorTickColor3D.B);
            ElvaRo.RenderingDefinitions.ColorRD minorGridLineColor3D = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(minorTickColor3D.A / 4, minorTickColor3D.R, minorTickColor3D.G, minorTickColor3D.B);
            //title
            this.m_title.SetCurrentValue(TitleBase.ColorProperty, chartTitleColor.SystemMediaColor());
            //background
            this.m_fillBackground.SetCurrentValue(Fill.ColorProperty, backgroundColor.SystemMediaColor());
            // The background uses two stops, Color and GradientColor. Whether a gradient is
            // actually drawn depends on the Fill's own settings, which are not changed here.
            this.m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, backgroundColor2.SystemMediaColor());

            //check if m_viewXY exists
            if (this.m_viewXY != null)
            {
                // The XY view holds the most themed parts. Each optional part is null-checked
                // before use, except the margin border and the constant-line and sample-data-block
                // lists, which this code assumes are always present.
                ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY viewProps = this.m_viewXY;

                //graph background
                if (viewProps.m_fillGraph != null)
                {
                    // The graph fill gets the two graph gradient stops computed above, not the
                    // outer background stops.
                    viewProps.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphBackgroundColor1.SystemMediaColor());
                    viewProps.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphBackgroundColor2.SystemMediaColor());
                }

                //inner-outer border
                viewProps.m_tbMarginBorder.SetCurrentValue(ThinBorder.ColorProperty, marginBorderColor.SystemMediaColor());

                //zoompan
                if (viewProps.m_zoomPanOptions != null)
                {
                    // Each of the four zoom styles is checked on its own, so a zoom option object
                    // that lacks some of them is still partly themed.
                    if (viewProps.m_zoomPanOptions.m_zoomRectLine != null)
                    {
                        viewProps.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor1.SystemMediaColor());
                    }
                    if (viewProps.m_zoomPanOptions.m_zoomOutRectLine != null)
                    {
                        viewProps.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor2.SystemMediaColor());
                    }
                    if (viewProps.m_zoomPanOptions.m_zoomRectFill != null)
                    {
                        viewProps.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor1.SystemMediaColor());
                    }
                    if (viewProps.m_zoomPanOptions.m_zoomOutRectFill != null)
                    {
                        viewProps.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor2.SystemMediaColor());
                    }
                }

                //x-axes
                if (viewProps.m_listXAxes != null)
                {
                    // Every X axis gets the same set of colors, so a chart with several X axes
                    // ends up with identical axis styling after a theme change.
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX tmpAxisX in viewProps.m_listXAxes)
                    {
                        tmpAxisX.m_title.SetCurrentValue(TitleBase.ColorProperty, axisTitleColor.SystemMediaColor());
                        tmpAxisX.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, majorTickColor.SystemMediaColor());
                        tmpAxisX.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, minorTickColor.SystemMediaColor());
                        tmpAxisX.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, majorGridLineColor.SystemMediaColor());
                        tmpAxisX.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, minorGridLineColor.SystemMediaColor());
                        // The label and axis line colors are dependency properties on the axis
                        // itself. The title, ticks, grids and drag nib are colored through the
                        // axis's own sub-objects.
                        tmpAxisX.SetCurrentValue(AxisBase.LabelsColorProperty, tickLabelColor.SystemMediaColor());
                        tmpAxisX.SetCurrentValue(AxisBase.AxisColorProperty, axisColor.SystemMediaColor());
                        tmpAxisX.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, scaleNibColor.SystemMediaColor());
                    }
                }

                //y-axes
                if (viewProps.m_listYAxes != null)
                {
                    // Y axes get exactly the same assignments as X axes. A change to one loop
                    // should be mirrored in the other to keep both directions consistent.
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY tmpAxisY in viewProps.m_listYAxes)
                    {
                        tmpAxisY.m_title.SetCurrentValue(TitleBase.ColorProperty, axisTitleColor.SystemMediaColor());
                        tmpAxisY.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, majorTickColor.SystemMediaColor());
                        tmpAxisY.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, minorTickColor.SystemMediaColor());
                        tmpAxisY.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, majorGridLineColor.SystemMediaColor());
                        tmpAxisY.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, minorGridLineColor.SystemMediaColor());
                        tmpAxisY.SetCurrentValue(AxisBase.LabelsColorProperty, tickLabelColor.SystemMediaColor());
                        tmpAxisY.SetCurrentValue(AxisBase.AxisColorProperty, axisColor.SystemMediaColor());
                        tmpAxisY.m_scaleNib.SetCurrentValue(AxisDragNib.ColorProperty, scaleNibColor.SystemMediaColor());
                    }
                }

                //annotations

                if (viewProps.m_listAnnotations != null)
                {
                    // XY annotations receive border, arrow and first fill color only. Their
                    // gradient color and text style keep whatever they had before, unlike the
                    // annotations in the other views.
                    foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY tmpAnnotation in viewProps.m_listAnnotations)
                    {
                        tmpAnnotation.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorderColor.SystemMediaColor());
                        tmpAnnotation.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrowColor.SystemMediaColor());
                        tmpAnnotation.m_fill.SetCurrentValue(Fill.ColorProperty, annotationBackColor.SystemMediaColor());
                    }
                }

                //lineseries
                int i_ = 0;
                // The counter i_ picks palette entries in order and wraps around. With a 10-color
                // palette, the 11th line series reuses color 0. The counter restarts at zero for
                // each series kind below, so the first line series and the first bar series get
                // the same base color.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase lineSeries in viewProps.GetAllLineSeries())
                {
                    if (makecolorstransparent)
                    {
                        // In the mixed path the palette color is mixed with seriesBlendColor using
                        // the factor 50 before conversion. Without the flag the raw palette color
                        // is used.
                        lineSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                    }
                    else
                    {
                        lineSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                    }
                    i_++;
                }

                //sampledatablockseries
                i_ = 0;
                // m_listSampleDataBlockSeries is iterated without a null check, so the XY view
                // must always supply a list, even an empty one. Block series color is a property
                // on the series itself, not on a line style.
                foreach (SampleDataBlockSeries sampleDataBlockSeries in viewProps.m_listSampleDataBlockSeries)
                {
                    if (makecolorstransparent)
                    {
                        sampleDataBlockSeries.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                    }
                    else
                    {
                        sampleDataBlockSeries.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                    }
                    i_++;
                }

                //linecollection
                i_ = 0;
                // Line collections are fetched through GetAllLineCollectionSeries and numbered
                // separately from the line series above.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection lineCollection in viewProps.GetAllLineCollectionSeries())
                {
                    if (makecolorstransparent)
                    {
                        lineCollection.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                    }
                    else
                    {
                        lineCollection.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                    }
                    i_++;
                }

                //highlow

                i_ = 0;
                // High-low series first get their line color from the palette. Their fill is then
                // derived from that line color.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase tmpHigLowSeries in viewProps.GetAllHighLowSeries())
                {
                    if (makecolorstransparent)
                    {
                        tmpHigLowSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                    }
                    else
                    {
                        tmpHigLowSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                    }
                    // The fill reads m_lineStyle.m_color after the SetCurrentValue above, so it
                    // relies on that field reflecting the color just set. Moving these two lines
                    // above the line-color assignment would derive the fill from the previous line
                    // color. The first fill stop is mixed with black using the factor 20, and the
                    // second with white using the factor 40.
                    tmpHigLowSeries.m_fill.SetCurrentValue(Fill.ColorProperty, tmpHigLowSeries.m_lineStyle.m_color.Mix(ElvaRo.RenderingDefinitions.ColorRD.Black, 20d).SystemMediaColor());
                    tmpHigLowSeries.m_fill.SetCurrentValue(Fill.GradientColorProperty, tmpHigLowSeries.m_lineStyle.m_color.Mix(ElvaRo.RenderingDefinitions.ColorRD.White, 40d).SystemMediaColor());
                    i_++;
                }

                //barseries
                i_ = 0;
                // Only the bar list is null-checked among the series lists. The counter is still
                // reset before the check, so it starts from zero either way.
                if (viewProps.m_listBarSeries != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries tmpBarSeries in viewProps.m_listBarSeries)
                    {
                        if (makecolorstransparent)
                        {
                            // Bars have no line color to read back, so the darker and lighter
                            // gradient stops are each computed straight from the palette entry. In
                            // the mixed path the theme blend comes first, then the black mix with
                            // factor 20 or the white mix with factor 40.
                            tmpBarSeries.m_fill.SetCurrentValue(Fill.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).Mix(ElvaRo.RenderingDefinitions.ColorRD.Black, 20d).SystemMediaColor());
                            tmpBarSeries.m_fill.SetCurrentValue(Fill.GradientColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).Mix(ElvaRo.RenderingDefinitions.ColorRD.White, 40d).SystemMediaColor());
                        }
                        else
                        {
                            // Without mixing, the bar gradient runs from the palette color mixed
                            // with black to the same color mixed with white. This matches the
                            // high-low fill recipe.
                            tmpBarSeries.m_fill.SetCurrentValue(Fill.ColorProperty, serieColors[i_ % serieColors.Length].Mix(ElvaRo.RenderingDefinitions.ColorRD.Black, 20d).SystemMediaColor());
                            tmpBarSeries.m_fill.SetCurrentValue(Fill.GradientColorProperty, serieColors[i_ % serieColors.Length].Mix(ElvaRo.RenderingDefinitions.ColorRD.White, 40d).SystemMediaColor());
                        }
                        i_++;
                    }
                }

                //constantlineseries
                i_ = 0;
                // Constant lines use the palette color mixed with black using the factor 20, so
                // they read as a darker shade of the matching series color.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine tmpConstLinSeries in viewProps.m_listConstantLineSeries)
                {
                    if (makecolorstransparent)
                    {
                        tmpConstLinSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).Mix(ElvaRo.RenderingDefinitions.ColorRD.Black, 20d).SystemMediaColor());
                    }
                    else
                    {
                        tmpConstLinSeries.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(ElvaRo.RenderingDefinitions.ColorRD.Black, 20d).SystemMediaColor());
                    }
                    i_++;
                }

                //cursors
                if (viewProps.m_listCursors != null)
                {
                    // Every line series cursor gets one cursor color with no per-cursor variation.
                    // Under SkyBlue and LightGray that color has alpha 120.
                    foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LineSeriesCursor cursor in viewProps.m_listCursors)
                    {
                        cursor.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, cursorLineColor.SystemMediaColor());
                    }
                }

                //LegendBoxes
                if (viewProps.m_listLegendBoxes != null)
                {
                    // Null entries inside the legend box list are skipped individually, on top of
                    // the check on the list itself.
                    foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox in viewProps.m_listLegendBoxes)
                    {
                        if (legendBox != null)
                        {
                            legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, legendBoxFillTopColor.SystemMediaColor());
                            legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendBoxFillBottomColor.SystemMediaColor());
                            // The legend box colors are split between dependency properties on the
                            // box and its m_fill and m_shadow sub-objects. All ten are set here.
                            legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBoxBorderColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxXY.CategoryColorProperty, legendBoxCategoryColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendBoxSeriesTitleColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendBoxCheckBoxColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendBoxCheckMarkColor.SystemMediaColor());
                            legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendBoxShadowColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendBoxValueLabelColor.SystemMediaColor());
                            legendBox.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendBoxUnitsColor.SystemMediaColor());
                        }
                    }
                }

                //DataCursors
                if (viewProps.m_dataCursor != null && viewProps.m_dataCursor.m_results != null)
                {
                    // The data cursor color is applied through SetBrushColor on the results
                    // object. It is skipped when either the data cursor or its results object is
                    // missing.
                    viewProps.m_dataCursor.m_results.SetBrushColor(dataCursorColor.SystemMediaColor());
                }
            }

            //check if m_view3D exists
            if (this.m_view3D != null)
            {
                // The 3D view gets lighting from the untouched Wall3DColors defaults, with
                // SpecularPower cast to float for SetLightingValues.
                View3D viewProps = this.m_view3D;

                //lighting
                this.SetLightingValues(viewProps, wall3Ds.Ambient, wall3Ds.Diffuse, wall3Ds.Emissive, wall3Ds.Specular, (float)wall3Ds.SpecularPower, wall3Ds.GridStrip1, wall3Ds.GridStrip2);

                //axes
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase tmpAxis in viewProps.GetAxes())
                {
                    // 3D axes use the separate 3D axis, tick, grid and nib colors. The title and
                    // label colors are shared with the 2D axes.
                    tmpAxis.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.AxisColorProperty, axisColor3D.SystemMediaColor());
                    tmpAxis.m_title.SetCurrentValue(TitleBase.ColorProperty, axisTitleColor.SystemMediaColor());
                    tmpAxis.m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, majorTickColor3D.SystemMediaColor());
                    tmpAxis.m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, minorTickColor3D.SystemMediaColor());
                    tmpAxis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, majorGridLineColor3D.SystemMediaColor());
                    tmpAxis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, minorGridLineColor3D.SystemMediaColor());
                    tmpAxis.SetCurrentValue(AxisBase.LabelsColorProperty, tickLabelColor.SystemMediaColor());
                    // The 3D drag nib is an AxisDragNib3D, so its color goes through that type's
                    // ColorProperty, not the 2D AxisDragNib one.
                    tmpAxis.m_axisDragNib.SetCurrentValue(AxisDragNib3D.ColorProperty, scaleNibColor3D.SystemMediaColor());
                }
                //annotations
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D anno3D in viewProps.m_listAnnotations)
                {
                    // 3D annotations get all five annotation colors, including the second gradient
                    // stop and the text color.
                    anno3D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorderColor.SystemMediaColor());
                    anno3D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrowColor.SystemMediaColor());
                    anno3D.m_fill.SetCurrentValue(Fill.ColorProperty, annotationBackColor.SystemMediaColor());
                    anno3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationBackColor2.SystemMediaColor());
                    anno3D.m_textStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, annotationTextColor.SystemMediaColor());
                }
                // The 3D legend box is not null-checked. The 3D view must always own one whenever
                // m_view3D exists.
                viewProps.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, legendBoxFillTopColor.SystemMediaColor());
                viewProps.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendBoxFillBottomColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBoxBorderColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBox3D.CategoryColorProperty, legendBoxCategoryColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendBoxSeriesTitleColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendBoxCheckBoxColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendBoxCheckMarkColor.SystemMediaColor());
                viewProps.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendBoxShadowColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendBoxValueLabelColor.SystemMediaColor());
                viewProps.m_legendBox3D.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendBoxUnitsColor.SystemMediaColor());
            }

            // The round views, polar and Smith, take their title, grid and label colors from
            // axisColorRound and tickLabelColor instead of the tick-derived grid colors used by
            // the XY and 3D views.
            ElvaRo.RenderingDefinitions.ColorRD axisTitleColor2 = axisColorRound;
            ElvaRo.RenderingDefinitions.ColorRD tickLabelColor2 = tickLabelColor;
            ElvaRo.RenderingDefinitions.ColorRD majorGridColor = axisColorRound;

            // The round-view grid alphas come from halving a fixed 160 with integer division: 160,
            // then 80, then 40. These values do not depend on the theme's tick alpha.
            int angularGridAlpha = 160;
            int angularGridAlpha_1_2 = angularGridAlpha / 2;
            int angularGridAlpha_1_4 = angularGridAlpha_1_2 / 2;

            //check if m_viewPolar exists

            if (this.m_viewPolar != null)
            {
                // The polar view repeats the XY pattern for the graph fill, zoom and annotations.
                // Its axes take their alphas from the fixed round-view values.
                ViewPolar viewProps = this.m_viewPolar;
                //graph background
                if (viewProps.m_fillGraph != null)
                {
                    viewProps.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphBackgroundColor1.SystemMediaColor());
                    viewProps.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphBackgroundColor2.SystemMediaColor());
                }
                //zoompan
                ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound zoomPanOptions = viewProps.GetZoomPanOptions();
                // The zoom options come from GetZoomPanOptions. Once the object exists, its four
                // styles are used without individual null checks, unlike in the XY view.
                if (zoomPanOptions != null)
                {
                    zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor1.SystemMediaColor());
                    zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor2.SystemMediaColor());
                    zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor1.SystemMediaColor());
                    zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor2.SystemMediaColor());
                }


                //annotations
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar anno2D in viewProps.m_listAnnotations)
                {
                    anno2D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorderColor.SystemMediaColor());
                    anno2D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrowColor.SystemMediaColor());
                    anno2D.m_fill.SetCurrentValue(Fill.ColorProperty, annotationBackColor.SystemMediaColor());
                    anno2D.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationBackColor2.SystemMediaColor());
                    anno2D.m_textStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, annotationTextColor.SystemMediaColor());
                }

                //Axes
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar tmpAxis in viewProps.Axes)
                {
                    // AxisColorProperty here belongs to AxisRoundBase, the polar axes' base, and
                    // not to AxisBase as in the XY and 3D views.
                    tmpAxis.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisRoundBase.AxisColorProperty, axisColorRound.SystemMediaColor());
                    tmpAxis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, tickLabelColor.SystemMediaColor());
                    // The angular grid lines use majorGridColor with alpha 80, half of 160.
                    // ColorWithAlpha sets the alpha on a color whose RGB comes from
                    // axisColorRound.
                    tmpAxis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());

                    tmpAxis.m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorRound.SystemMediaColor());
                    // The polar scale nib is axisColorRound mixed with white using the factor 30,
                    // so it is lighter than the axis line it sits on.
                    tmpAxis.m_scaleNib.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisDragNib.ColorProperty, axisColorRound.Mix(ElvaRo.RenderingDefinitions.ColorRD.White, 30d).SystemMediaColor());

                    // The units title uses axisTitleColor, while the axis title on the line above
                    // uses axisColorRound. The two labels can therefore differ in color.
                    tmpAxis.m_units.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, axisTitleColor.SystemMediaColor());
                    // Major ticks get the full 160 alpha and minor ticks 80, following the same
                    // halving as the grid values.
                    tmpAxis.m_majorTickStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha).SystemMediaColor());
                    tmpAxis.m_minorTickStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());

                    tmpAxis.m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, axisColorRound.SystemMediaColor());
                    tmpAxis.m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, axisColorRound.SystemMediaColor());
                    // The major radial grid gets alpha 80 and the minor grid 40, so the minor
                    // lines come out fainter.
                    tmpAxis.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());
                    tmpAxis.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_4).SystemMediaColor());
                }

                //ordinary lineseries
                int i_ = 0;
                // The polar line series are numbered from zero on their own and use the same mixed
                // or raw palette choice as the XY line series.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar lineSeriesPolar in viewProps.PointLineSeries)
                {
                    if (makecolorstransparent)
                    {
                        lineSeriesPolar.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                    }
                    else
                    {
                        lineSeriesPolar.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                    }
                    i_++;
                }

                //area fills

                ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.AreaSeriesPolarCollection areaSeriesPlrs = viewProps.m_listAreaSeriesPolar;

                // Area series use their list index k as the palette index, numbered separately
                // from the polar line series. The area list is used without a null check.
                for (int k = 0; k < areaSeriesPlrs.Count; k++)
                {
                    // The fill color is the palette entry cast to a WPF Color, passed through
                    // ApplyOpacity with fillOpacity 160, then converted with
                    // ExtensionsClass.ToCurrentPlat. Unlike the other series, this ignores
                    // makecolorstransparent.
                    areaSeriesPlrs[k].SetCurrentValue(ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar.FillColorProperty, ExtensionsClass.ToCurrentPlat(ApplyOpacity((System.Windows.Media.Color)serieColors[k % serieColors.Length], fillOpacity)));
                    // The area outline is the palette color mixed with white using the factor 30,
                    // so the edge is lighter than the fill, which keeps the raw hue.
                    areaSeriesPlrs[k].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, serieColors[k % serieColors.Length].Mix(ElvaRo.RenderingDefinitions.ColorRD.White, 30d).SystemMediaColor());
                }


                //legendbox
                if (viewProps.m_legendBox != null)
                {
                    // The polar legend box gets fill, border, category, title, checkbox and shadow
                    // colors. Its value label and units colors are left as they were.
                    viewProps.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, legendBoxFillTopColor.SystemMediaColor());
                    viewProps.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendBoxFillBottomColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBoxBorderColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxPolar.CategoryColorProperty, legendBoxCategoryColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendBoxSeriesTitleColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendBoxCheckBoxColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendBoxCheckMarkColor.SystemMediaColor());
                    viewProps.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendBoxShadowColor.SystemMediaColor());
                }

            }

            //check if m_viewSmith exists

            if (this.m_viewSmith != null)
            {
                // The Smith view has a single axis, m_Axis, with real, imaginary and angular grid
                // options. Each of them is colored separately below.
                ViewSmith viewProps = this.m_viewSmith;
                //graph background
                if (viewProps.m_fillGraph != null)
                {
                    viewProps.m_fillGraph.SetCurrentValue(Fill.ColorProperty, graphBackgroundColor1.SystemMediaColor());
                    viewProps.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, graphBackgroundColor2.SystemMediaColor());
                }
                //zoompan
                ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound zoomPanOptions = viewProps.GetZoomPanOptions();
                // The Smith zoom handling copies the polar one. After the object's null check, its
                // four styles are assumed to be present.
                if (zoomPanOptions != null)
                {
                    zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor1.SystemMediaColor());
                    zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, zoomrectangleBorderColor2.SystemMediaColor());
                    zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor1.SystemMediaColor());
                    zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, zoomrectangleFillColor2.SystemMediaColor());
                }

                //axis

                viewProps.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());
                // The real, angular and imaginary grids all use majorGridColor at alpha 80, so the
                // three Smith grid families look alike.
                viewProps.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());
                // The Smith grid labels use tickLabelColor2, which holds the same value as
                // tickLabelColor.
                viewProps.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, tickLabelColor2.SystemMediaColor());
                // The angular ticks use the full 160 alpha, matching the major tick alpha in the
                // polar view.
                viewProps.m_Axis.m_AngularTickStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha).SystemMediaColor());



                viewProps.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, tickLabelColor2.SystemMediaColor());
                viewProps.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, tickLabelColor2.SystemMediaColor());
                viewProps.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, ColorWithAlpha(majorGridColor, angularGridAlpha_1_2).SystemMediaColor());

                // The units title and the axis line both take axisTitleColor2, which was copied
                // from axisColorRound.
                viewProps.m_Axis.m_units.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty, axisTitleColor2.SystemMediaColor());
                viewProps.m_Axis.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisRoundBase.AxisColorProperty, axisTitleColor2.SystemMediaColor());

                //annotations
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationSmith anno2D in m_viewSmith.m_listAnnotations)
                {
                    // The loop iterates m_viewSmith directly, which is the same object as
                    // viewProps. All five annotation colors are applied.
                    anno2D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorderColor.SystemMediaColor());
                    anno2D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrowColor.SystemMediaColor());
                    anno2D.m_fill.SetCurrentValue(Fill.ColorProperty, annotationBackColor.SystemMediaColor());
                    anno2D.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationBackColor2.SystemMediaColor());
                    anno2D.m_textStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, annotationTextColor.SystemMediaColor());
                }

                //legendbox
                if (viewProps.m_legendBox != null)
                {
                    // The Smith legend box, like the polar one, keeps its own category, value
                    // label and units colors.
                    viewProps.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, legendBoxFillTopColor.SystemMediaColor());
                    viewProps.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendBoxFillBottomColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBoxBorderColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendBoxSeriesTitleColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendBoxCheckBoxColor.SystemMediaColor());
                    viewProps.m_legendBox.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendBoxCheckMarkColor.SystemMediaColor());
                    viewProps.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendBoxShadowColor.SystemMediaColor());
                }
            }

            //check if m_viewPie3D exists

            if (this.m_viewPie3D != null)
            {
                // The 3D pie view colors its annotations, pie slices and legend box. It has no
                // axes or zoom options to theme.
                ViewPie3D viewProps = this.m_viewPie3D;

                //annotations
                if (viewProps.m_listAnnotations != null)
                {
                    // The annotation list is null-checked here, unlike in the 3D, polar and Smith
                    // views.
                    foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3DPie anno2D in viewProps.m_listAnnotations)
                    {
                        anno2D.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, annotationBorderColor.SystemMediaColor());
                        anno2D.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, annotationArrowColor.SystemMediaColor());
                        anno2D.m_fill.SetCurrentValue(Fill.ColorProperty, annotationBackColor.SystemMediaColor());
                        anno2D.m_fill.SetCurrentValue(Fill.GradientColorProperty, annotationBackColor2.SystemMediaColor());
                        anno2D.m_textStyle.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, annotationTextColor.SystemMediaColor());
                    }
                }

                //seriesPie
                int i_ = 0;
                // Slices follow list order, so the first slice gets palette entry 0. Slices beyond
                // the palette length wrap around, so a 12-slice pie with a 10-color palette
                // repeats the first two colors.
                if (viewProps.m_listPieItems != null)
                {
                    foreach (PieSlice pieItem in viewProps.m_listPieItems)
                    {
                        if (makecolorstransparent)
                        {
                            // Slice colors follow the same mixed or raw choice as the line series,
                            // so under SkyBlue the pie is toned toward MidnightBlue.
                            pieItem.SetCurrentValue(PieSlice.ColorProperty, serieColors[i_ % serieColors.Length].Mix(seriesBlendColor, 50d).SystemMediaColor());
                        }
                        else
                        {
                            pieItem.SetCurrentValue(PieSlice.ColorProperty, serieColors[i_ % serieColors.Length].SystemMediaColor());
                        }
                        i_++;
                    }
                }

                //legendbox
                if (viewProps.m_legendBox3DPie != null)
                {
                    // The 3D pie legend box receives the full set of legend colors, including
                    // value label and units, after its own null check.
                    viewProps.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, legendBoxFillTopColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, legendBoxFillBottomColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.BorderColorProperty, legendBoxBorderColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.SeriesTitleColorProperty, legendBoxSeriesTitleColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckBoxColorProperty, legendBoxCheckBoxColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.CheckMarkColorProperty, legendBoxCheckMarkColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, legendBoxShadowColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.ValueLabelColorProperty, legendBoxValueLabelColor.SystemMediaColor());
                    viewProps.m_legendBox3DPie.SetCurrentValue(LegendBoxBase.UnitsColorProperty, legendBoxUnitsColor.SystemMediaColor());
                }
            }

            // The scroll bars belong to the chart, not to a view, so they are themed for every
            // view type. Both lists must be non-null because they are iterated without a check.
            foreach (HorizontalScrollBar tmpHScroll in m_listHorizontalScrollBars)
            {
                tmpHScroll.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, scrollBackgroundColor1.SystemMediaColor());
                tmpHScroll.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, scrollBackgroundColor2.SystemMediaColor());
                // Border takes two colors, Color1 and Color2, from the pair of scroll border
                // colors.
                tmpHScroll.m_border.SetCurrentValue(Border.Color1Property, scrollBorderColor1.SystemMediaColor());
                tmpHScroll.m_border.SetCurrentValue(Border.Color2Property, scrollBorderColor2.SystemMediaColor());
                // Button shape and symbol are separate point shape styles. The shape uses the
                // button colors, and the arrow symbol drawn on it uses the symbol colors.
                tmpHScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonBorderColor.SystemMediaColor());
                tmpHScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonColor1.SystemMediaColor());
                tmpHScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonColor2.SystemMediaColor());
                tmpHScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonSymbolColor1.SystemMediaColor());
                tmpHScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonSymbolColor2.SystemMediaColor());
                tmpHScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonSymbolBorderColor.SystemMediaColor());
                // The scroll thumb reuses the button shape type through
                // m_scrollThumbOptions.m_buttonShape, with its own border and two fill colors.
                tmpHScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, scrollThumbBorderColor.SystemMediaColor());
                tmpHScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, scrollThumbColor1.SystemMediaColor());
                tmpHScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, scrollThumbColor2.SystemMediaColor());
            }

            // Vertical scroll bars receive exactly the same assignments as horizontal ones. An
            // edit to one loop should be made to the other as well.
            foreach (VerticalScrollBar tmpVScroll in m_listVerticalScrollBars)
            {
                tmpVScroll.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, scrollBackgroundColor1.SystemMediaColor());
                tmpVScroll.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, scrollBackgroundColor2.SystemMediaColor());
                tmpVScroll.m_border.SetCurrentValue(Border.Color1Property, scrollBorderColor1.SystemMediaColor());
                tmpVScroll.m_border.SetCurrentValue(Border.Color2Property, scrollBorderColor2.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonBorderColor.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonColor1.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonColor2.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, buttonSymbolColor1.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, buttonSymbolColor2.SystemMediaColor());
                tmpVScroll.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, buttonSymbolBorderColor.SystemMediaColor());
                tmpVScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, scrollThumbBorderColor.SystemMediaColor());
                tmpVScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, scrollThumbColor1.SystemMediaColor());
                tmpVScroll.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, scrollThumbColor2.SystemMediaColor());
            }

            // The theme is recorded only after every color has been applied. Only themes that
            // reach this point are stored, because the preset branches return earlier.
            this.m_colorTheme = theme;
        }
    }
}
