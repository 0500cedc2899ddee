/*
 * Maps a ColorTheme onto the chart. It first resolves a flat set of local colors, then writes them
 * into each view that exists and into every scroll bar. Dynamic themes are handed off whole to
 * SetDynamicTheme. All other themes start from DefaultColors, and only SkyBlue and LightGray then
 * overwrite that set. Some colors are derived afterwards from others: minor-tick and grid colors
 * take a fraction of the major tick's alpha, and palette colors are cycled per series kind and
 * optionally blended. The XY, 3D, polar, Smith and 3D pie views are each themed only when their
 * field is non-null, and the applied theme is recorded last in ThemeChanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions; // ToPlatColor, ToColorRD
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.RenderingDefinitions; // MediaColorExtensions.ToColorRD
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.BindableCharting
{

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Works in two phases: pick every color into locals, then apply them. Values are written
        /// with SetCurrentValue, which in WPF changes a dependency property's effective value but
        /// keeps its value source, such as a binding, in place. Applying a theme therefore does not
        /// detach bindings the user set on these properties.
        /// </summary>
        private void SetTheme(ColorTheme theme)
        {
            // Each of these eight themes is applied wholly by SetDynamicTheme with its matching
            // theme object. The early return skips everything below, including the ThemeChanged
            // assignment at the very end.
            if (theme == ColorTheme.CustomDynamicTheme) { SetDynamicTheme(CustomDynamicTheme); return; }
            else if (theme == ColorTheme.Magma) { SetDynamicTheme(RedMagmaTheme); return; }
            else if (theme == ColorTheme.TurquoiseHexagon) { SetDynamicTheme(TurquoiseHexagon); return; }
            else if (theme == ColorTheme.Paper) { SetDynamicTheme(Paper); return; }
            else if (theme == ColorTheme.Auroras) { SetDynamicTheme(Auroras); return; }
            else if (theme == ColorTheme.BrushedMetal) { SetDynamicTheme(BrushedMetal); return; }
            else if (theme == ColorTheme.RedCarbon) { SetDynamicTheme(RedCarbon); return; }
            else if (theme == ColorTheme.WorldCyberSpace) { SetDynamicTheme(WorldCyberSpace); return; }

            // From here on, every color starts as its DefaultColors value converted to ColorRD,
            // and any theme other than SkyBlue or LightGray keeps all of them. The default palette
            // is the one for black backgrounds; both named themes below replace it with
            // DefaultColors.Series.
            ColorRD[] Series = DefaultColors.SeriesForBlackBackground.ToArray<ColorRD>();
            ColorRD Background = DefaultColors.Background.ToColorRD();
            ColorRD BackgroundGradient = DefaultColors.BackgroundGradient.ToColorRD();
            ColorRD GraphBackground = DefaultColors.GraphBackground.ToColorRD();
            ColorRD GraphBackgroundGradient = DefaultColors.GraphBackgroundGradient.ToColorRD();
            ColorRD Title = DefaultColors.Title.ToColorRD();
            ColorRD GraphBorder = DefaultColors.GraphBorder.ToColorRD();
            ColorRD AxisTitle = DefaultColors.AxisTitle.ToColorRD();
            ColorRD XAxis = DefaultColors.XAxis.ToColorRD();
            ColorRD YAxis = DefaultColors.YAxis.ToColorRD();
            ColorRD PolarAxis = DefaultColors.PolarAxis.ToColorRD();
            ColorRD AxisTitleRound = DefaultColors.YAxis.ToColorRD();
            ColorRD AxisNibs2D = DefaultColors.AxisNibs2D.ToColorRD();
            ColorRD AxisNibs3D = DefaultColors.AxisNibs3D.ToColorRD();
            ColorRD AxisMajorDivTick = DefaultColors.AxisMajorDivTick.ToColorRD();
            ColorRD AxisMajorDivTick3D = DefaultColors.AxisMajorDivTick3D.ToColorRD();
            ColorRD AxisLabels = DefaultColors.AxisLabels.ToColorRD();
            ColorRD AnnotationBorder = DefaultColors.AnnotationBorder.ToColorRD();
            ColorRD AnnotationArrow = DefaultColors.AnnotationArrow.ToColorRD();
            ColorRD AnnotFill = DefaultColors.AnnotFill.ToColorRD();
            ColorRD AnnotFillGradient = DefaultColors.AnnotFillGradient.ToColorRD();
            ColorRD Annottext = DefaultColors.Annottext.ToColorRD();
            ColorRD LegendBox = DefaultColors.LegendBox.ToColorRD();
            ColorRD LegendBoxGradient = DefaultColors.LegendBoxGradient.ToColorRD();
            ColorRD LegendBoxBorder = DefaultColors.LegendBoxBorder.ToColorRD();
            ColorRD LegendBoxCategory = DefaultColors.LegendBoxCategory.ToColorRD();
            ColorRD LegendBoxText = DefaultColors.LegendBoxText.ToColorRD();
            ColorRD LegendBoxCheckBox = DefaultColors.LegendBoxCheckBox.ToColorRD();
            ColorRD LegendBoxCheckMark = DefaultColors.LegendBoxCheckMark.ToColorRD();
            ColorRD LegendBoxShadow = DefaultColors.LegendBoxShadow.ToColorRD();
            ColorRD LegendBoxValueLabels = DefaultColors.LegendBoxValueLabels.ToColorRD();
            // Units text starts from the same default as the value labels. Likewise, the zoom-out
            // line and fill below start from the same defaults as the zoom-in ones. The named
            // themes assign each of these separately.
            ColorRD LegendUnits = DefaultColors.LegendBoxValueLabels.ToColorRD();
            ColorRD LineCursor = DefaultColors.LineSeriesCursor.ToColorRD();
            ColorRD ZoomLine = DefaultColors.ZoomRectangle.ToColorRD();
            ColorRD ZoomOutLine = DefaultColors.ZoomRectangle.ToColorRD();
            ColorRD ZoomFill = DefaultColors.ZoomRectangleFill.ToColorRD();
            ColorRD ZoomOutFill = DefaultColors.ZoomRectangleFill.ToColorRD();
            // This color is read in this method only as the blend target for palette colors when
            // useGradient is true. With the default theme useGradient stays false, so this White
            // value has no visible effect there.
            ColorRD ViewPie3DBackground = ColorRD.White;
            ColorRD ScrollBar_BackgroundColor1 = DefaultColors.ScrollBar_BackgroundFill_Color.ToColorRD();
            ColorRD ScrollBar_BackgroundColor2 = DefaultColors.ScrollBar_BackgroundFill_GradientColor.ToColorRD();
            ColorRD ScrollBar_Border_Color1 = DefaultColors.ScrollBar_Border_Color1.ToColorRD();
            ColorRD ScrollBar_Border_Color2 = DefaultColors.ScrollBar_Border_Color2.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_BorderColor = DefaultColors.ScrollBar_ButtonOptions_BorderColor.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_Color1 = DefaultColors.ScrollBar_ButtonOptions_Color1.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_Color2 = DefaultColors.ScrollBar_ButtonOptions_Color2.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_Icon_BorderColor = DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_Icon_Color1 = DefaultColors.ScrollBar_ButtonOptions_Icon_Color1.ToColorRD();
            ColorRD ScrollBar_ButtonOptions_Icon_Color2 = DefaultColors.ScrollBar_ButtonOptions_Icon_Color2.ToColorRD();
            ColorRD ScrollBar_ScrollThumbOptions_BorderColor = DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor.ToColorRD();
            ColorRD ScrollBar_ScrollThumbOptions_Color1 = DefaultColors.ScrollBar_ScrollThumbOptions_Color1.ToColorRD();
            ColorRD ScrollBar_ScrollThumbOptions_Color2 = DefaultColors.ScrollBar_ScrollThumbOptions_Color2.ToColorRD();
            ColorRD DataCursorTableText = DefaultColors.DataCursorTableText.ToColorRD();
            // Alpha used only for the polar area-series fills further down. No theme branch
            // changes it.
            int alpha = WM_NCMOUSEMOVE;
            // When true, each palette color is first blended toward ViewPie3DBackground by 50
            // through CalculateGradient before it reaches a series. Both SkyBlue and LightGray set
            // it, so only the default path applies raw palette colors to line, block and pie
            // items.
            bool useGradient = false;
            // A freshly constructed Wall3DColors whose members feed the 3D wall materials, so the
            // walls get the same colors whichever theme is chosen.
            var wc = new Wall3DColors();

            // Only these two themes override the defaults, and each branch assigns every color
            // variable declared above. A new variable must be given a value in both branches too,
            // or it keeps its DefaultColors value under that theme.
            if (theme == ColorTheme.SkyBlue)
            {
                // Same palette for both named themes; only the default path keeps the
                // black-background palette.
                Series = DefaultColors.Series.ToArray<ColorRD>();
                Background = ColorRD.White;
                BackgroundGradient = ColorRD.SteelBlue;
                // The graph area fill is derived rather than named: White blended toward the
                // SteelBlue gradient color by 10 for the start and by 30 for the end.
                // BackgroundGradient must be assigned first, because both calls read it.
                GraphBackground = ColorRD.White.CalculateGradient(BackgroundGradient, 10);
                GraphBackgroundGradient = ColorRD.White.CalculateGradient(BackgroundGradient, 30);
                Title = ColorRD.White;
                GraphBorder = ColorRD.DarkBlue;
                AxisTitle = ColorRD.RoyalBlue;
                XAxis = ColorRD.RoyalBlue;
                YAxis = ColorRD.DodgerBlue;
                AxisTitleRound = ColorRD.RoyalBlue;
                PolarAxis = ColorRD.RoyalBlue;
                // Black at alpha 200. The minor tick and grid colors are later derived from this
                // alpha: 200 / 2 = 100 for minor ticks, 200 / 4 = 50 for the major grid, and 100 /
                // 4 = 25 for the minor grid.
                AxisMajorDivTick = ColorRD.FromArgb(200, 0, 0, 0);
                AxisMajorDivTick3D = ColorRD.FromArgb(200, 0, 0, 0);
                AxisLabels = ColorRD.MidnightBlue;
                AxisNibs2D = ColorRD.AliceBlue;
                AxisNibs3D = ColorRD.AliceBlue;
                AnnotationArrow = ColorRD.DarkBlue;
                AnnotationBorder = ColorRD.DarkBlue;
                AnnotFill = ColorRD.SkyBlue;
                AnnotFillGradient = ColorRD.MidnightBlue;
                Annottext = ColorRD.White;
                LegendBox = ColorRD.DodgerBlue;
                LegendBoxGradient = ColorRD.MidnightBlue;
                LegendBoxBorder = ColorRD.FromArgb(WM_NCMOUSEMOVE, 0, 0, 200);
                LegendBoxCategory = ColorRD.Cyan;
                LegendBoxText = ColorRD.AliceBlue;
                LegendBoxCheckBox = ColorRD.MidnightBlue;
                LegendBoxCheckMark = ColorRD.Aqua;
                LegendBoxShadow = ColorRD.FromArgb(WM_NCMOUSEMOVE, 0, 0, SWP_SHOWWINDOW);
                LegendBoxValueLabels = ColorRD.AliceBlue;
                LegendUnits = ColorRD.AliceBlue;

                // Navy with alpha 120, so the cursor line is partly transparent.
                LineCursor = ColorRD.FromArgb(120,ColorRD.Navy);

                // Zoom rectangle borders use alpha 200, while the fills below use alpha 30, so the
                // area under the rectangle stays visible through it.
                ZoomLine = ColorRD.FromArgb(200,0,0,100);
                ZoomOutLine = ColorRD.FromArgb(200, 0, 0, 100);
                ZoomFill = ColorRD.FromArgb(30,0,192,0xFF);
                ZoomOutFill = ColorRD.FromArgb(30,0,192,0xFF);
                // Used as the blend target for palette colors in this theme, because useGradient
                // is set to true right after.
                ViewPie3DBackground = ColorRD.MidnightBlue;
                useGradient = true;

                // Scroll bar colors are chosen per theme here but are only applied in the loops at
                // the end of the method, independently of which views exist.
                ScrollBar_BackgroundColor1 = ColorRD.White;
                ScrollBar_BackgroundColor2 = ColorRD.SteelBlue;
                ScrollBar_Border_Color1 = ColorRD.SteelBlue;
                ScrollBar_Border_Color2 = ColorRD.LightSteelBlue;
                ScrollBar_ButtonOptions_BorderColor = ColorRD.LightSteelBlue;
                ScrollBar_ButtonOptions_Color1 = ColorRD.White;
                ScrollBar_ButtonOptions_Color2 = ColorRD.SteelBlue;
                ScrollBar_ButtonOptions_Icon_BorderColor = ColorRD.LightSteelBlue;
                ScrollBar_ButtonOptions_Icon_Color1 = ColorRD.Black;
                ScrollBar_ButtonOptions_Icon_Color2 = ColorRD.SteelBlue;
                ScrollBar_ScrollThumbOptions_BorderColor = ColorRD.LightSteelBlue;
                ScrollBar_ScrollThumbOptions_Color1 = ColorRD.White;
                ScrollBar_ScrollThumbOptions_Color2 = ColorRD.SteelBlue;
                DataCursorTableText = ColorRD.AliceBlue;
            }
            else if (theme == ColorTheme.LightGray)
            {
                // LightGray repeats the SkyBlue structure with gray values; only the numbers
                // differ.
                Series = DefaultColors.Series.ToArray<ColorRD>();
                Background = ColorRD.White;
                BackgroundGradient = ColorRD.FromArgb(210, 210, 210);
                GraphBackground = ColorRD.White.CalculateGradient(Background, 10);
                // The graph area gradient end blends White toward BackgroundGradient by 50, a
                // larger amount than the 30 SkyBlue uses.
                GraphBackgroundGradient = ColorRD.White.CalculateGradient(BackgroundGradient, 50);
                Title = ColorRD.DarkGray;
                GraphBorder = ColorRD.DimGray;
                AxisTitle = ColorRD.DarkGray; 
                XAxis = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                YAxis = ColorRD.FromArgb(180, 180, 180);
                AxisTitleRound = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                PolarAxis = ColorRD.FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                // Same major tick color as SkyBlue, so the derived minor tick and grid alphas are
                // again 100, 50 and 25.
                AxisMajorDivTick = ColorRD.FromArgb(200, 0, 0, 0);
                AxisMajorDivTick3D = ColorRD.FromArgb(200, 0, 0, 0);
                AxisLabels = ColorRD.FromArgb(50,50,50);
                AxisNibs2D = ColorRD.DimGray;
                AxisNibs3D = ColorRD.DimGray;
                AnnotationArrow = ColorRD.FromArgb(100, 100, 100);
                AnnotationBorder = ColorRD.FromArgb(100, 100, 100);
                AnnotFill = ColorRD.FromArgb(200, 200, 200);
                AnnotFillGradient = ColorRD.FromArgb(150, 150, 150);
                Annottext = ColorRD.Black;
                LegendBox = ColorRD.WhiteSmoke;
                LegendBoxGradient = ColorRD.Gainsboro;
                LegendBoxBorder = ColorRD.FromArgb(WM_NCMOUSEMOVE, 150, 150, 150);
                LegendBoxCategory = ColorRD.Black;
                LegendBoxText = ColorRD.FromArgb(30,30,30);
                LegendBoxCheckBox = ColorRD.Black;
                LegendBoxCheckMark = ColorRD.DimGray;
                LegendBoxShadow = ColorRD.FromArgb(WM_NCMOUSEMOVE, 0, 0, 0);
                LegendBoxValueLabels = ColorRD.Black;
                LegendUnits = ColorRD.Black;
                
                // Alpha 120 over a dark gray built from RGB 40, 40, 40.
                LineCursor = ColorRD.FromArgb(120, ColorRD.FromArgb(40, 40, 40));

                ZoomLine = ColorRD.FromArgb(200, 50, 50, 50);
                ZoomOutLine = ColorRD.FromArgb(200, 50, 50, 50);
                ZoomFill = ColorRD.FromArgb(30, 50, 50, 50);
                ZoomOutFill = ColorRD.FromArgb(30, 50, 50, 50);
                // DarkGray becomes the palette blend target, since useGradient is set to true on
                // the next line.
                ViewPie3DBackground = ColorRD.DarkGray;
                useGradient = true;

                ScrollBar_BackgroundColor1 = ColorRD.White;
                ScrollBar_BackgroundColor2 = ColorRD.DarkGray;
                ScrollBar_Border_Color1 = ColorRD.DarkGray;
                ScrollBar_Border_Color2 = ColorRD.LightGray;
                ScrollBar_ButtonOptions_BorderColor = ColorRD.LightGray;
                ScrollBar_ButtonOptions_Color1 = ColorRD.White;
                ScrollBar_ButtonOptions_Color2 = ColorRD.DarkGray;
                ScrollBar_ButtonOptions_Icon_BorderColor = ColorRD.Silver;
                ScrollBar_ButtonOptions_Icon_Color1 = ColorRD.Black;
                ScrollBar_ButtonOptions_Icon_Color2 = ColorRD.DarkGray;
                ScrollBar_ScrollThumbOptions_BorderColor = ColorRD.LightGray;
                ScrollBar_ScrollThumbOptions_Color1 = ColorRD.White;
                ScrollBar_ScrollThumbOptions_Color2 = ColorRD.DarkGray;

                // Text color of the data cursor result table, applied only when an XY view has a
                // data cursor with results.
                DataCursorTableText = ColorRD.FromArgb(30, 30, 30);

            }

            // Minor tick color: the major tick color with its alpha halved by integer division.
            // For example, A = 200 gives 100 and A = 255 gives 127.
            ColorRD AnnotationText2 = ColorRD.FromArgb(AxisMajorDivTick.A / 2, AxisMajorDivTick.R, AxisMajorDivTick.G, AxisMajorDivTick.B);
            // Major grid color: the major tick alpha divided by four, for example 200 gives 50 and
            // 255 gives 63.
            ColorRD AnnotationGridMajorColor = ColorRD.FromArgb(AxisMajorDivTick.A / 4, AxisMajorDivTick.R, AxisMajorDivTick.G, AxisMajorDivTick.B);
            // Minor grid color: a quarter of the minor tick's alpha, so 200 goes to 100 and then
            // to 25. This line reads AnnotationText2, so it must stay after that assignment.
            ColorRD AnnotationGridMinorColor = ColorRD.FromArgb(AnnotationText2.A / 4, AnnotationText2.R, AnnotationText2.G, AnnotationText2.B);
            // The same three derivations again for 3D axes, starting from AxisMajorDivTick3D. A
            // theme can give 2D and 3D ticks different colors while both keep the same 1/2 and 1/4
            // ratios.
            ColorRD AnnotationText3D2 = ColorRD.FromArgb(AxisMajorDivTick3D.A / 2, AxisMajorDivTick3D.R, AxisMajorDivTick3D.G, AxisMajorDivTick3D.B);
            ColorRD AnnotationGridMajorColor3D = ColorRD.FromArgb(AxisMajorDivTick3D.A / 4, AxisMajorDivTick3D.R, AxisMajorDivTick3D.G, AxisMajorDivTick3D.B);
            ColorRD AnnotationGridMinorColor3D = ColorRD.FromArgb(AnnotationText3D2.A / 4, AnnotationText3D2.R, AnnotationText3D2.G, AnnotationText3D2.B);

            // The chart title and outer background are set regardless of which views exist.
            // ToPlatColor converts each ColorRD to the color type these properties take.
            m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, Title.ToPlatColor());
            m_fillBackground.SetCurrentValue(Fill.ColorProperty, Background.ToPlatColor());
            m_fillBackground.SetCurrentValue(Fill.GradientColorProperty, BackgroundGradient.ToPlatColor());

            // Each view below is themed only when its field is non-null. Several can be non-null
            // at once, and each one that is gets its colors.
            if (m_viewXY != null)
            {
                Views.ViewXY.ViewXY v = m_viewXY;
                #region ViewXY
                // The graph fill may be absent, in which case only the margin border below is
                // colored.
                if (v.m_fillGraph != null)
                {
                    v.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackground.ToPlatColor());
                    v.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackgroundGradient.ToPlatColor());
                }
                // The margin border is written without a null check, so it is expected to exist
                // whenever the XY view does.
                v.m_tbMarginBorder.SetCurrentValue(BindableCharting.Views.ThinBorder.ColorProperty, GraphBorder.ToPlatColor());
                // Both the zoom options and each of their four styles are null-checked
                // individually; any missing style is simply skipped.
                if (v.m_zoomPanOptions != null)
                {
                    if (v.m_zoomPanOptions.m_zoomRectLine != null) v.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomLine.ToPlatColor());
                    if (v.m_zoomPanOptions.m_zoomOutRectLine != null) v.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutLine.ToPlatColor());
                    if (v.m_zoomPanOptions.m_zoomRectFill != null) v.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomFill.ToPlatColor());
                    if (v.m_zoomPanOptions.m_zoomOutRectFill != null) v.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutFill.ToPlatColor());
                }
                // The ?? EmptyList fallback makes a null axis list behave as empty, so no axes are
                // touched and nothing throws.
                foreach (Axes.AxisX a in v.m_listXAxes ?? EmptyList<Axes.AxisX>.Value)
                {
                    a.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, AxisTitle.ToPlatColor());
                    a.m_majorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AxisMajorDivTick.ToPlatColor());
                    // Minor ticks use the half-alpha color derived from the major tick, and the
                    // grids use the quarter-alpha colors.
                    a.m_minorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AnnotationText2.ToPlatColor());
                    a.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMajorColor.ToPlatColor());
                    a.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMinorColor.ToPlatColor());
                    a.SetCurrentValue(Axes.AxisBase.LabelsColorProperty, AxisLabels.ToPlatColor());
                    a.SetCurrentValue(Axes.AxisBase.AxisColorProperty, XAxis.ToPlatColor());
                    a.m_scaleNib.SetCurrentValue(Axes.AxisDragNib.ColorProperty, AxisNibs2D.ToPlatColor());
                }
                // Y axes receive the same set of assignments as the X axes above.
                foreach (Axes.AxisY a in v.m_listYAxes ?? EmptyList<Axes.AxisY>.Value)
                {
                    a.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, AxisTitle.ToPlatColor());
                    a.m_majorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AxisMajorDivTick.ToPlatColor());
                    a.m_minorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AnnotationText2.ToPlatColor());
                    a.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMajorColor.ToPlatColor());
                    a.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMinorColor.ToPlatColor());
                    a.SetCurrentValue(Axes.AxisBase.LabelsColorProperty, AxisLabels.ToPlatColor());
                    a.SetCurrentValue(Axes.AxisBase.AxisColorProperty,XAxis.ToPlatColor());
                    a.m_scaleNib.SetCurrentValue(Axes.AxisDragNib.ColorProperty, AxisNibs2D.ToPlatColor());
                }
                // Every line series cursor gets the same LineCursor color; cursors do not cycle
                // through the palette.
                foreach (Views.ViewXY.LineSeriesCursor c in v.m_listCursors ?? EmptyList<Views.ViewXY.LineSeriesCursor>.Value)
                {
                    c.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, LineCursor.ToPlatColor());
                }
                // XY annotations get border, arrow and fill colors only. Unlike the 3D, polar,
                // Smith and pie annotations, their fill gradient and text colors are not set here.
                foreach (Annotations.AnnotationXY a in v.m_listAnnotations ?? EmptyList<Annotations.AnnotationXY>.Value)
                {
                    a.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorder.ToPlatColor());
                    a.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrow.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotFill.ToPlatColor());
                }                
                // line series
                int i2 = 0;
                // i2 counts the series of this kind and picks palette entry i2 % Series.Length, so
                // colors repeat once the palette runs out: with three palette entries, series 0 to
                // 3 get entries 0, 1, 2, 0. Series must not be empty, or the modulo divides by
                // zero. The counter is reset before each series kind, so the first series of every
                // kind gets entry 0.
                foreach (SeriesXY.PointLineSeriesBase s in v.GetAllLineSeries())
                {
                    // With useGradient the palette entry is blended toward ViewPie3DBackground by
                    // 50 first; otherwise it is used as is.
                    if (useGradient) s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                    else s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].ToPlatColor());
                    i2++;
                }
                // block series
                i2 = 0;
                // This list is enumerated without a null fallback, unlike the axis lists, so it is
                // expected to be non-null whenever the XY view exists.
                foreach (SeriesXY.SampleDataBlockSeries s in v.m_listSampleDataBlockSeries)
                {
                    if (useGradient) s.SetCurrentValue(BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                    else s.SetCurrentValue(BindableCharting.SeriesXY.BlockSeriesBase.ColorProperty, Series[i2 % Series.Length].ToPlatColor());
                    i2++;
                }
                // line collection
                i2 = 0;
                // Line collections follow the same palette and blend rule with their own counter.
                foreach (SeriesXY.LineCollection s in v.GetAllLineCollectionSeries())
                {
                    if (useGradient) s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                    else s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].ToPlatColor());
                    i2++;
                }
                //high-low series
                i2 = 0;
                // High-low series set their line color first and then build a fill from it.
                foreach (SeriesXY.HighLowSeriesBase s in v.GetAllHighLowSeries())
                {
                    if (useGradient) s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                    else s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].ToPlatColor());
                    // The fill reads the line style's m_color after the assignment above and
                    // blends it toward Black by 20 for the fill color and toward White by 40 for
                    // the gradient end.
                    s.m_fill.SetCurrentValue(Fill.ColorProperty, s.m_lineStyle.m_color.CalculateGradient(ColorRD.Black, 20).ToPlatColor());
                    s.m_fill.SetCurrentValue(Fill.GradientColorProperty, s.m_lineStyle.m_color.CalculateGradient(ColorRD.White, 40).ToPlatColor());
                    i2++;
                }
                // bar series
                i2 = 0;
                // Bars have no line color. The palette entry, blended toward ViewPie3DBackground
                // first when useGradient is true, becomes a two-stop fill: toward Black by 20 and
                // toward White by 40, the same pair used for the high-low fills.
                foreach (SeriesXY.BarSeries s in v.m_listBarSeries ?? EmptyList<SeriesXY.BarSeries>.Value)
                {
                    if (useGradient)
                    {
                        s.m_fill.SetCurrentValue(Fill.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).CalculateGradient(ColorRD.Black, 20).ToPlatColor());
                        s.m_fill.SetCurrentValue(Fill.GradientColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).CalculateGradient(ColorRD.White, 40).ToPlatColor());
                    }
                    else
                    {
                        s.m_fill.SetCurrentValue(Fill.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ColorRD.Black, 20).ToPlatColor());
                        s.m_fill.SetCurrentValue(Fill.GradientColorProperty, Series[i2 % Series.Length].CalculateGradient(ColorRD.White, 40).ToPlatColor());
                    }
                    i2++;
                }
                // constant line series
                i2 = 0;
                // Constant lines take the palette entry blended toward Black by 20, after the
                // optional ViewPie3DBackground blend. This list is also enumerated without a null
                // fallback.
                foreach (SeriesXY.ConstantLine s in v.m_listConstantLineSeries)
                {
                    if (useGradient) s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ViewPie3DBackground, 50).CalculateGradient(ColorRD.Black, 20).ToPlatColor());
                    else s.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i2 % Series.Length].CalculateGradient(ColorRD.Black, 20).ToPlatColor());
                    i2++;
                }
                // legend box
                foreach (Views.ViewXY.LegendBoxXY lb in v.m_listLegendBoxes ?? EmptyList<Views.ViewXY.LegendBoxXY>.Value)
                {
                    // Null entries in the legend box list are skipped rather than dereferenced.
                    if (lb != null)
                    {
                        lb.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBox.ToPlatColor());
                        lb.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxGradient.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorder.ToPlatColor());
                        lb.SetCurrentValue(Views.ViewXY.LegendBoxXY.CategoryColorProperty, LegendBoxCategory.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendBoxText.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, LegendBoxCheckBox.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, LegendBoxCheckMark.ToPlatColor());
                        lb.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadow.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, LegendBoxValueLabels.ToPlatColor());
                        lb.SetCurrentValue(BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendUnits.ToPlatColor());
                    }
                }
                // DataCursor
                if (v.m_dataCursor != null && v.m_dataCursor.m_results != null)
                {
                    // Only the result table's text color is themed, and only when both the data
                    // cursor and its results object exist.
                    v.m_dataCursor.m_results.SetTextColor(DataCursorTableText.ToPlatColor());
                }
                #endregion
            }
            if (m_view3D != null)
            {
                #region View3D
                Views.View3D.View3D v = m_view3D;
                // Wall materials come from the default Wall3DColors built above, not from the
                // theme. SpecularPower is cast to float for SetWallMaterials.
                SetWallMaterials(v,wc.Ambient,wc.Diffuse,wc.Emissive,wc.Specular,(float)wc.SpecularPower,wc.GridStrip1,wc.GridStrip2);
                foreach (Axes.Axis3DBase a in v.GetAxes())
                {
                    // 3D axes take their line color from AxisTitleRound. They use the 3D tick
                    // color and the alpha-derived 3D grid colors instead of the 2D ones.
                    a.SetCurrentValue(Axes.AxisBase.AxisColorProperty, AxisTitleRound.ToPlatColor());
                    a.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, AxisTitle.ToPlatColor());
                    a.m_majorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AxisMajorDivTick3D.ToPlatColor());
                    a.m_minorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AnnotationText3D2.ToPlatColor());
                    a.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMajorColor3D.ToPlatColor());
                    a.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, AnnotationGridMinorColor3D.ToPlatColor());
                    a.SetCurrentValue(Axes.AxisBase.LabelsColorProperty, AxisLabels.ToPlatColor());
                    a.m_axisDragNib.SetCurrentValue(Axes.AxisDragNib3D.ColorProperty, AxisNibs3D.ToPlatColor());
                }
                // 3D annotations also get a fill gradient and a text color. The list is enumerated
                // without a null fallback.
                foreach (Annotations.Annotation3D a in v.m_listAnnotations)
                {
                    a.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorder.ToPlatColor());
                    a.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrow.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotFill.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotFillGradient.ToPlatColor());
                    a.m_textStyle.SetCurrentValue(Annotations.AnnotationTextStyle.ColorProperty, Annottext.ToPlatColor());
                }
                // The 3D legend box is written without a null check, so it is expected to exist
                // whenever the 3D view does.
                v.m_legendBox3D.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBox.ToPlatColor());
                v.m_legendBox3D.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxGradient.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorder.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(Views.View3D.LegendBox3D.CategoryColorProperty, LegendBoxCategory.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendBoxText.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, LegendBoxCheckBox.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, LegendBoxCheckMark.ToPlatColor());
                v.m_legendBox3D.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadow.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, LegendBoxValueLabels.ToPlatColor());
                v.m_legendBox3D.SetCurrentValue(BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendUnits.ToPlatColor());
                #endregion
            }

            // Colors shared by the polar and Smith views: the Smith axis line and units use
            // PolarAxisNib, and all polar and Smith grid colors are built on PolarGridMajor; both
            // equal PolarAxis.
            ColorRD PolarAxisNib = PolarAxis;
            ColorRD PolarAxisMajorTick = AxisLabels;
            ColorRD PolarGridMajor = PolarAxis;
            // Every polar and Smith tick and grid alpha comes from this one value: the full value
            // for major and angular ticks, and half of it, rounded down, for the major, real,
            // imaginary and angular grids.
            int gridMajAlpha = WM_NCMOUSEMOVE;
            int gridMajAlpha2 = gridMajAlpha / 2;
            int gridMinAlpha = gridMajAlpha2 / 2;
            if (m_viewPolar != null)
            {
                Views.ViewPolar.ViewPolar p = m_viewPolar;
                // As in the XY view, the graph fill is optional.
                if (p.m_fillGraph != null)
                {
                    p.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackground.ToPlatColor());
                    p.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackgroundGradient.ToPlatColor());
                }
                // Only the options object is null-checked here. Its four styles are written
                // directly, so they are expected to exist once the options do.
                ZoomPanOptionsRound o = p.GetZoomPanOptions();
                if (o != null)
                {
                    o.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomLine.ToPlatColor());
                    o.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutLine.ToPlatColor());
                    o.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomFill.ToPlatColor());
                    o.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutFill.ToPlatColor());
                }
                // Polar annotations get the full annotation color set, including fill gradient and
                // text.
                foreach (Annotations.AnnotationPolar a in p.m_listAnnotations)
                {
                    a.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorder.ToPlatColor());
                    a.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrow.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotFill.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotFillGradient.ToPlatColor());
                    a.m_textStyle.SetCurrentValue(Annotations.AnnotationTextStyle.ColorProperty, Annottext.ToPlatColor());
                }
                foreach (Axes.AxisPolar a in p.Axes)
                {
                    // Each polar axis gets its levels through AddAlphaRD on the polar axis color:
                    // major ticks at gridMajAlpha, minor ticks and the major and angular grids at
                    // half, and the minor grid at a quarter. The drag nib is PolarAxis blended
                    // toward White by 30.
                    a.SetCurrentValue(Axes.AxisRoundBase.AxisColorProperty, PolarAxis.ToPlatColor());
                    a.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, AxisLabels.ToPlatColor());
                    a.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha2).ToPlatColor());
                    a.m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, PolarAxis.ToPlatColor());
                    a.m_scaleNib.SetCurrentValue(Axes.AxisDragNib.ColorProperty, PolarAxis.CalculateGradient(ColorRD.White, 30).ToPlatColor());
                    a.m_units.SetCurrentValue(Titles.TitleBase.ColorProperty, AxisTitle.ToPlatColor());
                    a.m_majorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha).ToPlatColor());
                    a.m_minorTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha/2).ToPlatColor());
                    // Major and minor grid labels use PolarAxis, while the angular grid labels
                    // above use AxisLabels.
                    a.m_majorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, PolarAxis.ToPlatColor());
                    a.m_minorGrid.SetCurrentValue(GridOptionsRound.LabelsColorProperty, PolarAxis.ToPlatColor());
                    a.m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha2).ToPlatColor());
                    a.m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha/4).ToPlatColor());
                }
                // point line series
                int l = 0;
                // Polar point line series follow the same palette and useGradient rule, with l as
                // the counter.
                foreach (SeriesPolar.PointLineSeriesPolar l2 in p.PointLineSeries)
                {
                    if (useGradient) l2.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[l % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                    else l2.m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[l % Series.Length].ToPlatColor());
                    l++;
                }
                // area series polar collection
                Views.ViewPolar.AreaSeriesPolarCollection a2 = p.m_listAreaSeriesPolar;
                // Area series are indexed directly, so the loop index is also the palette counter.
                // The fill casts the palette entry to a WPF Color and combines it with alpha
                // through AddAlpha. The outline is the entry blended toward White by 30. Neither
                // step checks useGradient.
                for (int i = 0; i < a2.Count; i++)
                {
                    a2[i].SetCurrentValue(SeriesPolar.AreaSeriesPolar.FillColorProperty, AddAlpha((System.Windows.Media.Color)Series[i % Series.Length], alpha).ToCurrentPlat());
                    a2[i].m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, Series[i % Series.Length].CalculateGradient(ColorRD.White,30).ToPlatColor());
                }
                // legend box
                var l3 = p.m_legendBox;
                // The polar legend box is optional. Unlike the other legend boxes, it gets no
                // value-label or units colors here.
                if (l3 != null)
                {
                    l3.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBox.ToPlatColor());
                    l3.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxGradient.ToPlatColor());
                    l3.SetCurrentValue(BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorder.ToPlatColor());
                    l3.SetCurrentValue(Views.ViewPolar.LegendBoxPolar.CategoryColorProperty, LegendBoxCategory.ToPlatColor());
                    l3.SetCurrentValue(BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendBoxText.ToPlatColor());
                    l3.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, LegendBoxCheckBox.ToPlatColor());
                    l3.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, LegendBoxCheckMark.ToPlatColor());
                    l3.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadow.ToPlatColor());
                }
            }
            if (m_viewSmith != null)
            {
                Views.ViewSmith.ViewSmith v = m_viewSmith;
                // The Smith view repeats the polar pattern: optional graph fill, zoom options with
                // unchecked styles, and then its single axis.
                if (v.m_fillGraph != null)
                {
                    v.m_fillGraph.SetCurrentValue(Fill.ColorProperty, GraphBackground.ToPlatColor());
                    v.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, GraphBackgroundGradient.ToPlatColor());
                }
                ZoomPanOptionsRound o = v.GetZoomPanOptions();
                if (o != null)
                {
                    o.m_zoomRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomLine.ToPlatColor());
                    o.m_zoomOutRectLine.SetCurrentValue(LineStyle.ColorProperty, ZoomOutLine.ToPlatColor());
                    o.m_zoomRectFill.SetCurrentValue(Fill.ColorProperty, ZoomFill.ToPlatColor());
                    o.m_zoomOutRectFill.SetCurrentValue(Fill.ColorProperty, ZoomOutFill.ToPlatColor());
                }
                // Axes
                v.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha2).ToPlatColor());
                // The real, imaginary and angular grids of the Smith axis use half alpha and their
                // labels use AxisLabels. The angular ticks use the full alpha, matching the polar
                // settings.
                v.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha2).ToPlatColor());
                v.m_Axis.m_gridOptionsAngular.SetCurrentValue(GridOptionsRound.LabelsColorProperty, AxisLabels.ToPlatColor());
                v.m_Axis.m_AngularTickStyle.SetCurrentValue(Axes.AxisTickStyle.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha).ToPlatColor());
                v.m_Axis.m_GridOptionsReal.SetCurrentValue(GridOptionsRound.LabelsColorProperty, AxisLabels.ToPlatColor());
                v.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptionsRound.LabelsColorProperty, AxisLabels.ToPlatColor());
                v.m_Axis.m_GridOptionsImg.SetCurrentValue(GridOptions.ColorProperty, AddAlphaRD(PolarGridMajor, gridMajAlpha2).ToPlatColor());
                // The units title and the axis line both take PolarAxisNib.
                v.m_Axis.m_units.SetCurrentValue(Titles.TitleBase.ColorProperty, PolarAxisNib.ToPlatColor());
                v.m_Axis.SetCurrentValue(Axes.AxisRoundBase.AxisColorProperty, PolarAxisNib.ToPlatColor());
                // Annotations
                foreach (Annotations.AnnotationSmith a in m_viewSmith.m_listAnnotations)
                {
                    a.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorder.ToPlatColor());
                    a.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrow.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotFill.ToPlatColor());
                    a.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotFillGradient.ToPlatColor());
                    a.m_textStyle.SetCurrentValue(Annotations.AnnotationTextStyle.ColorProperty, Annottext.ToPlatColor());
                }
                // The Smith legend box is optional and, like the polar one, gets no value-label or
                // units colors.
                if (v.m_legendBox != null)
                {
                    v.m_legendBox.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBox.ToPlatColor());
                    v.m_legendBox.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxGradient.ToPlatColor());
                    v.m_legendBox.SetCurrentValue(BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorder.ToPlatColor());
                    v.m_legendBox.SetCurrentValue(BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendBoxText.ToPlatColor());
                    v.m_legendBox.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, LegendBoxCheckBox.ToPlatColor());
                    v.m_legendBox.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, LegendBoxCheckMark.ToPlatColor());
                    v.m_legendBox.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadow.ToPlatColor());
                }
            }
            if (m_viewPie3D != null)
            {
                Views.ViewPie3D.ViewPie3D v = m_viewPie3D;
                // Pie annotations are themed only when their list exists.
                if (v.m_listAnnotations != null)
                {
                    foreach (Annotations.Annotation3DPie a in v.m_listAnnotations ?? EmptyList<Annotations.Annotation3DPie>.Value)
                    {
                        a.m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, AnnotationBorder.ToPlatColor());
                        a.m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, AnnotationArrow.ToPlatColor());
                        a.m_fill.SetCurrentValue(Fill.ColorProperty, AnnotFill.ToPlatColor());
                        a.m_fill.SetCurrentValue(Fill.GradientColorProperty, AnnotFillGradient.ToPlatColor());
                        a.m_textStyle.SetCurrentValue(Annotations.AnnotationTextStyle.ColorProperty, Annottext.ToPlatColor());
                    }
                }
                // Pie slices each take the next palette entry in list order, with the same
                // optional blend toward ViewPie3DBackground.
                int l = 0;
                if (v.m_listPieItems != null)
                {
                    foreach (var p in v.m_listPieItems ?? EmptyList<BindableCharting.Views.ViewPie3D.PieSlice>.Value)
                    {
                        if (useGradient) p.SetCurrentValue(BindableCharting.Views.ViewPie3D.PieSlice.ColorProperty, Series[l % Series.Length].CalculateGradient(ViewPie3DBackground, 50).ToPlatColor());
                        else p.SetCurrentValue(BindableCharting.Views.ViewPie3D.PieSlice.ColorProperty, Series[l % Series.Length].ToPlatColor());
                        l++;
                    }
                }
                // The pie legend box is optional and gets the full legend color set, including
                // value labels and units.
                if (v.m_legendBox3DPie != null)
                {
                    v.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.ColorProperty, LegendBox.ToPlatColor());
                    v.m_legendBox3DPie.m_fill.SetCurrentValue(Fill.GradientColorProperty, LegendBoxGradient.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.BorderColorProperty, LegendBoxBorder.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.SeriesTitleColorProperty, LegendBoxText.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckBoxColorProperty, LegendBoxCheckBox.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.CheckMarkColorProperty, LegendBoxCheckMark.ToPlatColor());
                    v.m_legendBox3DPie.m_shadow.SetCurrentValue(Shadow.ColorProperty, LegendBoxShadow.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.ValueLabelColorProperty, LegendBoxValueLabels.ToPlatColor());
                    v.m_legendBox3DPie.SetCurrentValue(BindableCharting.Views.LegendBoxBase.UnitsColorProperty, LegendUnits.ToPlatColor());
                }
            }

            
            // Scroll bars are themed whatever views exist. Each bar gets a two-color background
            // fill and a two-color border, plus separate colors for the button shape, the button
            // symbol and the scroll thumb. Both lists are enumerated directly, so they are
            // expected to be non-null.
            foreach (HorizontalScrollBar bar in m_listHorizontalScrollBars)
            {
                bar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ScrollBar_BackgroundColor1.ToPlatColor());
                bar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ScrollBar_BackgroundColor2.ToPlatColor());
                bar.m_border.SetCurrentValue(Border.Color1Property, ScrollBar_Border_Color1.ToPlatColor());
                bar.m_border.SetCurrentValue(Border.Color2Property, ScrollBar_Border_Color2.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ButtonOptions_BorderColor.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ButtonOptions_Color1.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ButtonOptions_Color2.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ButtonOptions_Icon_Color1.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ButtonOptions_Icon_Color2.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ButtonOptions_Icon_BorderColor.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ScrollThumbOptions_BorderColor.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ScrollThumbOptions_Color1.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ScrollThumbOptions_Color2.ToPlatColor());
            }
            // Vertical bars receive the same assignments as horizontal ones.
            foreach (VerticalScrollBar bar in m_listVerticalScrollBars)
            {
                bar.m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ScrollBar_BackgroundColor1.ToPlatColor());
                bar.m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ScrollBar_BackgroundColor2.ToPlatColor());
                bar.m_border.SetCurrentValue(Border.Color1Property, ScrollBar_Border_Color1.ToPlatColor());
                bar.m_border.SetCurrentValue(Border.Color2Property, ScrollBar_Border_Color2.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ButtonOptions_BorderColor.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ButtonOptions_Color1.ToPlatColor());
                bar.m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ButtonOptions_Color2.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ButtonOptions_Icon_Color1.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ButtonOptions_Icon_Color2.ToPlatColor());
                bar.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ButtonOptions_Icon_BorderColor.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.BorderColorProperty, ScrollBar_ScrollThumbOptions_BorderColor.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color1Property, ScrollBar_ScrollThumbOptions_Color1.ToPlatColor());
                bar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<System.Windows.Shapes.Shape>.Color2Property, ScrollBar_ScrollThumbOptions_Color2.ToPlatColor());
            }

            // Recorded only after all colors are applied, and reached only on the non-dynamic
            // path.
            ThemeChanged = theme;        
        }
    }
}
