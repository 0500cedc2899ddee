/*
 * Part of the 3D chart view that reacts to resizes, keeps the frame box in step with mtzbk, turns
 * a box's eight corners into twelve edge lines, and works out the 3D legend box layout (row and
 * column counts, row height and column width) from the visible series and the host
 * LightningChart's limits. It also owns the 3D data cursor and holds the static
 * dependency-property callbacks. Each callback compares the new value with the view's field, hands
 * a changed value to a setter or swaps a collection, and then asks for a redraw through mtvhe(0,
 * null). Collection callbacks detach the old collection from the view before attaching the new one
 * and each item already in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;

using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region Methods (internal)

        /// <summary>
        /// Lets the base class take the new width and height first, then runs five follow-up steps
        /// in this fixed order; each later step may read state the earlier ones set. mtveg(false)
        /// is the same call the bar and orientation-arrow option callbacks make after their
        /// setters.
        /// </summary>
        internal override void mtwrs(int width, int height)
        {
            base.mtwrs(width, height);
            mtxpi();
            mtveg(false);
            mtzdw();
            mtvef();
            mtzdd();
        }

        #endregion // Methods (internal)


        #region Properties (internal)....................................................................

        /// <summary>
        /// Getter returns the backing field m_frameBoxInt. The private setter does nothing when
        /// handed the current value, so mtzbk.mtrzb is written only when the frame box really
        /// changes. The FrameBox callback below is the one shown caller of the setter.
        /// </summary>
        internal FrameBox mtzfl
        {
            get { return m_frameBoxInt; }
            private set
            {
                if (value == m_frameBoxInt)
                    return;

                m_frameBoxInt = value;
                // Pushes the same FrameBox into mtzbk so both hold one value. Unlike SortingDirty,
                // there is no null check here, so mtzbk must already exist whenever a different
                // frame box is set.
                mtzbk.mtrzb = value;
            }
        }

        #endregion // Properties (internal)

        #region Methods (internal)

        /// <summary>
        /// Builds a drawable wireframe of a box: its eight corners become twelve edges, given as 24
        /// endpoints in pairs, drawn in the colour packed into argb. The result is whatever
        /// DrawData the renderer mudwk returns.
        /// </summary>
        internal global::ElvaRo.RenderingEngine.DrawData mtzel(global::jjknw box, int argb)
        {
            // argb is one packed int holding alpha, red, green and blue, which ColorRD.FromArgb
            // splits into a colour.
            ElvaRo.RenderingDefinitions.ColorRD XAppearance_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(argb);

            #region TopPart
            // The code below expects exactly eight corners. The loop copies XBoxPoints.Length
            // entries into an array of fixed size 8. A longer array throws
            // IndexOutOfRangeException; a shorter one leaves the remaining corners at
            // Vector3.Zero.
            PointFloat3D[] XBoxPoints = box.mtsnf;

            Vector3[] voBoxPoints = new Vector3[8];
            for (int i = 0; i < XBoxPoints.Length; i++)
            {
                PointFloat3D XPoint = XBoxPoints[i];
                // Changes each PointFloat3D into a SharpDX Vector3 with the same X, Y and Z,
                // because the renderer takes Vector3 values.
                voBoxPoints[i] = new Vector3(XPoint.X, XPoint.Y, XPoint.Z);
            }

            // Each consecutive pair is one edge: corners 0 to 3 form one closed loop (0-1, 1-2,
            // 2-3, 3-0), corners 4 to 7 form the opposite loop, and the last four pairs join
            // corner i to corner i+4. The box only draws correctly when the corners are ordered
            // this way, with i and i+4 at the two ends of one side edge.
            Vector3[] vaBounds = new[]
            {
                voBoxPoints[0], voBoxPoints[1],
                voBoxPoints[1], voBoxPoints[2],
                voBoxPoints[2], voBoxPoints[3],
                voBoxPoints[3], voBoxPoints[0],
                voBoxPoints[4], voBoxPoints[5],
                voBoxPoints[5], voBoxPoints[6],
                voBoxPoints[6], voBoxPoints[7],
                voBoxPoints[7], voBoxPoints[4],
                voBoxPoints[0], voBoxPoints[4],
                voBoxPoints[1], voBoxPoints[5],
                voBoxPoints[2], voBoxPoints[6],
                voBoxPoints[3], voBoxPoints[7]
            };

            // Hands the 24 endpoints to the renderer held in mtqcj.m_rd, together with a width of
            // 1f, the colour and fixed option values. The true flag and the enum arguments are
            // passed through unchanged to mudwk.
            return mtqcj.m_rd.mudwk(vaBounds, true, 1f, global::jjkmy.mtrab, global::jjkmw.mtsiy, 1, global::jjkmx.mtpzm, XAppearance_color, global::jjkna.mtski);
            #endregion
        }

        /// <summary>
        /// Tells mtzbk that sorting is stale, when it exists, before the base class handles its own
        /// sorting state.
        /// </summary>
        protected override void SortingDirty()
        {
            if (mtzbk != null)
                mtzbk.mtuba();

            base.SortingDirty();
        }

        /// <summary>
        /// Measures the 3D legend box and returns the filled jjkun, or null when the owner mtucu is
        /// not a LightningChart, because its mturc and mturb limits and the final mtxjy call need
        /// that chart. Steps: scan series for legend flags, size the series-title font, measure
        /// surface palette scales, set the column width, add one category header per series kind,
        /// lay items out horizontally or vertically, and finally let jjkvl.mtxjy work out the box
        /// geometry.
        /// </summary>
        internal global::jjkun mtynz(float scale, LightningChart.wjugf device)
        {
            LightningChart XView2D = mtucu as LightningChart;
            if (XView2D == null)
            {
                return null;
            }

            #region Local variable
            // One combined list of every 3D series kind. The layout loops below walk it, while the
            // category-header step reads the per-kind lists.
            List<SeriesBase3D> XSeries3D = GetAll3DSeries();
            // Stays 0 unless some series is shown in the legend. It is then raised to the
            // series-title font height and later sets a lower bound on the column width
            // (titleHeight + 8).
            int titleHeight = 0;
            // Starts true and turns false only when a shown series is not a SurfaceSeries3DBase.
            // With no shown series it stays true.
            bool allSurfaceSeries = true;
            bool anyInLegend = false;
            global::jjkun legendData;
            LegendBox3D XLegendBox3D;
            // measure1 to measure6 are running totals. jjkvl.mtxjr grows them over every surface
            // series, mtxjs reads them once afterwards, and some of them are passed again by ref
            // into LightningChart.mtvkt while items are measured.
            int measure1;
            int measure2;
            int measure3;
            int measure4;
            int measure5;
            int measure6;
            #endregion

            #region LegendBoxSize
            // One pass sets both flags: anyInLegend when any series is shown, and allSurfaceSeries
            // false when any shown series is not a surface series.
            foreach (SeriesBase3D xSeries in XSeries3D)
            {
                if (xSeries.m_bShowInLegendBox == true)
                {
                    anyInLegend = true;

                    if ((xSeries is SurfaceSeries3DBase) == false)
                    {
                        allSurfaceSeries = false;
                    }
                }
            }

            if (anyInLegend == true)
            {
                // The font height depends on the device, so the same legend can measure
                // differently on different output targets.
                int fontHeight = global::jjkul.mtwwm(m_legendBox3D.m_fontSeriesTitle, device);
                if (titleHeight < fontHeight)
                {
                    titleHeight = fontHeight;
                }
            }

            // The jjkun is built before any measuring because every later step reads and writes
            // its fields by ref. mtwxd records whether the legend holds only surface series, and
            // mtxjr and mtvkt read it.
            legendData = new global::jjkun(m_legendBox3D, device, scale, titleHeight);
            legendData.mtwxd = allSurfaceSeries;
            // Local alias for the legend box. m_legendBox3D and XLegendBox3D refer to the same
            // object for the rest of the method.
            XLegendBox3D = m_legendBox3D;

            {
                // Zeroed here so the totals built by mtxjr start from nothing on every call.
                measure1 = 0;
                measure2 = 0;
                measure3 = 0;
                measure4 = 0;
                measure5 = 0;
                measure6 = 0;

                {
                    // The scale border is counted twice, once for each side, and passed as one
                    // width to mtxjr and mtxjs.
                    int doubleBorderWidth = m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;
                    #region Surface series
                    {
                        // Ends true when mtxjw returns true for the palette of any measured
                        // surface series. mtxjs reads it once all series have been measured.
                        bool paletteFlag = false;
                        {
                            {
                                List<SurfaceSeries3DBase> XSurface3DSeries = GetAll3DSurfaceSeries();
                                // mtwxn is true only when there is at least one surface series and
                                // the surface scale is visible. It decides below whether each
                                // series gets a full palette-scale measurement or only a count of
                                // its title lines.
                                legendData.mtwxn = 0 < XSurface3DSeries.Count && 
                                             XLegendBox3D.m_legendBoxSurfaceScale.m_bVisible == true;

                                foreach (SurfaceSeries3DBase xSeries in XSurface3DSeries)
                                {
                                    // Surface series hidden from the legend, or whose mtywz is
                                    // null, add nothing to the scale measurement.
                                    if (xSeries.m_bShowInLegendBox == true && 
                                        xSeries.mtywz != null)
                                    {
                                        BorderedFilledTitle _XTitle = null;
                                        ValueRangePalette _XPalette = null;
                                        // Units text stays empty when mtywz has no m_units object,
                                        // so mtxjr always gets a non-null string.
                                        string _strUnits = "";

                                        SurfaceSeries3DBase xSurfaceSeries = xSeries;
                                        if (xSurfaceSeries != null)
                                        {
                                            _XTitle = xSurfaceSeries.m_title;
                                            _XPalette = xSurfaceSeries.m_palette;
                                            if (xSurfaceSeries.mtywz.m_units != null)
                                            {
                                                _strUnits = xSurfaceSeries.mtywz.m_units.m_strTitleText;
                                            }
                                        }

                                        if (legendData.mtwxn == true)
                                        {
                                            // Measures one series' palette scale, with its title
                                            // and units, and grows the shared totals: the
                                            // legendData fields mtwvt, mtwvu, mtwvv, mtwvw, mtwvz,
                                            // mtwwa and mtwvs, plus measure1 to measure6, all
                                            // passed by ref. Calls run in list order, so each
                                            // series adds to what earlier ones left.
                                            global::jjkvl.mtxjr(XLegendBox3D, 
                                                            XLegendBox3D.m_legendBoxSurfaceScale, 
                                                            legendData.mtwxd,
                                                            XLegendBox3D.m_layout, 
                                                            4,
                                                            legendData.mtwwe,
                                                            legendData.mtwwf,
                                                            legendData.mtwwg,
                                                            (int)doubleBorderWidth,
                                                            xSeries,
                                                            _XPalette,
                                                            _XTitle,
                                                            _strUnits,
                                                            device,
                                                            ref legendData.mtwvt,
                                                            ref legendData.mtwvu,
                                                            ref legendData.mtwvv,
                                                            ref legendData.mtwvw,
                                                            ref measure1,
                                                            ref measure2,
                                                            ref measure3,
                                                            ref measure4,
                                                            ref measure5,
                                                            ref measure6,
                                                            ref legendData.mtwvz,
                                                            ref legendData.mtwwa,
                                                            ref legendData.mtwvs);

                                            // |= keeps the flag true once any palette has set it.
                                            // A later series cannot clear it.
                                            paletteFlag |= global::jjkvl.mtxjw(_XPalette);
                                        }
                                        else
                                        {
                                            // With no scale to draw, only the tallest title
                                            // matters. Example: a title "Temp\nDeg" splits into 2
                                            // lines, raising mtwvs from 1 to 2, while a later
                                            // one-line title leaves it at 2. This branch reads
                                            // _XTitle.m_strTitleText, so the series title must be
                                            // set.
                                            string[] titleLines = _XTitle.m_strTitleText.Split('\n');
                                            if (legendData.mtwvs < (int)titleLines.Length)
                                            {
                                                legendData.mtwvs = (int)titleLines.Length;
                                            } 
                                        }
                                    }
                                }

                                if (legendData.mtwxn == true)
                                {
                                    // Runs once, after every surface series has added to the
                                    // totals, and turns them into the final mtwwh, mtwwi and mtwwj
                                    // values. It is skipped together with the per-series measuring
                                    // when mtwxn is false.
                                    global::jjkvl.mtxjs(XLegendBox3D,
                                                        XLegendBox3D.m_legendBoxSurfaceScale,
                                                        legendData.mtwvt,
                                                        legendData.mtwvu,
                                                        legendData.mtwvv,
                                                        legendData.mtwvw,
                                                        measure1,
                                                        measure2,
                                                        measure3,
                                                        measure4,
                                                        measure5,
                                                        measure6,
                                                        legendData.mtwvz,
                                                        legendData.mtwwa,
                                                        paletteFlag,
                                                        legendData.mtwwf,
                                                        (int)doubleBorderWidth,
                                                        device,
                                                        ref legendData.mtwwh,
                                                        ref legendData.mtwwi,
                                                        ref legendData.mtwwj);
                                }
                                #endregion
                                #region Render series in legend box
                                // With no 3D series at all, column count, row count and column
                                // width keep whatever values the jjkun constructor and the scale
                                // step gave them, and go straight to mtxjy.
                                if (0 < XSeries3D.Count)
                                {
                                    #region Calculate column width
                                    // muehf and muehg run only when mtzeg returns true, and they
                                    // run before the column width is worked out from legendData
                                    // below.
                                    if (mtzeg())
                                    {
                                        muehf();
                                        muehg();
                                    }

                                    // Column width mtwvo becomes the largest of its current value,
                                    // titleHeight + 8, mtwwl plus twice mtwvm, and mtwwa. Example:
                                    // titleHeight 14 gives 22; mtwwl 10 with mtwvm 4 gives 18;
                                    // mtwwa 30; so mtwvo becomes 30 if it was smaller. The column
                                    // count is reset to 1.
                                    legendData.mtwvn = 1;
                                    legendData.mtwvo = Math.Max(legendData.mtwvo, titleHeight + 8);  //New column width where key is placed.
                                    legendData.mtwvo = Math.Max(legendData.mtwvo, legendData.mtwwl + legendData.mtwvm * 2);  //New column width where key is placed.
                                    legendData.mtwvo = Math.Max(legendData.mtwvo, legendData.mtwwa);
                                    // Row height starts as the measured mtwvz with its fraction
                                    // dropped.
                                    legendData.mtwvq = (int)legendData.mtwvz;

                                    // rowHeight, itemWidth and the two item extents are updated in
                                    // place by LightningChart.mtvkt for each legend item. After a
                                    // loop, rowHeight holds the value from the last item measured.
                                    float rowHeight = legendData.mtwvz;
                                    int itemWidth = 0;
                                    int rowExtent = 0;
                                    int itemExtentA = 0;
                                    int itemExtentB = 0;
                                    // itemCount counts both category headers added by mtxnx and
                                    // the series items counted in the horizontal loop. It becomes
                                    // the row count in horizontal layouts.
                                    int itemCount = 0;

                                    // With SeriesType categorization, each series kind gets at
                                    // most one header: mtxnx is called for the first series of
                                    // that kind that is shown, and the break stops it from being
                                    // added twice. The bool passed by ref (mtwxj, mtwwu, mtwxk,
                                    // mtwxl, mtwxm) is read again by the vertical layout to
                                    // reserve one column per header.
                                    if (XLegendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                                    {
                                        // The point-line and bar lists are null-checked. The
                                        // waterfall, surface-grid and surface-mesh lists are
                                        // enumerated directly, so those three are expected to be
                                        // non-null here.
                                        if (m_listPointLineSeries3D != null)
                                        {
                                            #region PointLine3D

                                            foreach (PointLineSeries3D xSeries in m_listPointLineSeries3D)
                                            {
                                                if (xSeries.m_bShowInLegendBox == true)
                                                {
                                                    ViewBase.mtxnx(device, XLegendBox3D.mtyvh, legendData, ref legendData.mtwxj, ref itemCount);
                                                    break;
                                                }

                                            }
                                            #endregion
                                        }

                                        if (m_listBarSeries3D != null)
                                        {
                                            #region Bar3D

                                            foreach (BarSeries3D xSeries in m_listBarSeries3D)
                                            {
                                                if (xSeries.m_bShowInLegendBox == true)
                                                {
                                                    ViewBase.mtxnx(device, XLegendBox3D.mtyvg, legendData, ref legendData.mtwwu, ref itemCount);
                                                    break;
                                                }
                                            }
                                            #endregion
                                        }

                                        #region Waterfall3D

                                        foreach (WaterfallSeries3D xSeries in m_listWaterfallSeries3D)
                                        {
                                            if (xSeries.m_bShowInLegendBox == true)
                                            {
                                                ViewBase.mtxnx(device, XLegendBox3D.mtyvf, legendData, ref legendData.mtwxk, ref itemCount);
                                                break;
                                            }
                                        }
                                        #endregion

                                        #region SurfaceGrid3D

                                        foreach (SurfaceGridSeries3D xSeries in m_listSurfaceGridSeries3D)
                                        {
                                            if (xSeries.m_bShowInLegendBox == true)
                                            {
                                                ViewBase.mtxnx(device, XLegendBox3D.mtyvi, legendData, ref legendData.mtwxl, ref itemCount);
                                                break;
                                            }
                                        }
                                        #endregion

                                        #region SurfaceMesh3D

                                        foreach (SurfaceMeshSeries3D xSeries in m_listSurfaceMeshSeries3D)
                                        {
                                            if (xSeries.m_bShowInLegendBox == true)
                                            {
                                                ViewBase.mtxnx(device, XLegendBox3D.mtyvj, legendData, ref legendData.mtwxm, ref itemCount);
                                                break;
                                            }
                                        }
                                        #endregion

                                        if (0 < rowExtent)
                                        {
                                            rowExtent += 8;
                                        }
                                    }

                                    // Horizontal layouts stack one item per row. HorizontalRowSpan
                                    // also splits the items into several columns when the stack is
                                    // taller than the chart allows.
                                    if (XLegendBox3D.m_layout == LegendBoxLayout.Horizontal ||
                                        XLegendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
                                    {
                                    #region Horizontal layouts

                                    foreach (SeriesBase3D xSeries in XSeries3D)
                                    {
                                        SeriesTitle3DBase xTitle = null;

                                        // Picks the title by concrete type. SurfaceSeries3DBase is
                                        // tested first, so any surface-derived series takes its
                                        // surface title.
                                        if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase).m_title;
                                        }
                                        else if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D).m_title;
                                        }
                                        else if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D).m_title;
                                        }

                                        if (xSeries.m_bShowInLegendBox == true)
                                        {
                                            // Counted before measuring. Added to any category
                                            // headers already counted, this total becomes the row
                                            // count.
                                            itemCount++;
                                            // mtxnw measures the title text together with its
                                            // legend symbol. mtvkt may change this rectangle
                                            // through the ref parameter.
                                            RectangleRD XSeriesTitleWithSym = ViewBase.mtxnw(device, XLegendBox3D, legendData, xTitle.m_strTitleText);

                                            // Reset before each item so that mtvkt starts from at
                                            // least one row's height rather than from the previous
                                            // item's result.
                                            rowHeight = (int)legendData.mtwvz; // at least the height of one row

                                            LightningChart.mtvkt(XLegendBox3D,
                                                           device,
                                                           legendData.mtwxd,
                                                           ref rowHeight, ref itemWidth, ref itemExtentA, ref itemExtentB, ref measure3, ref measure4, ref measure5,
                                                           ref measure2,
                                                           xSeries, ref XSeriesTitleWithSym);
                                        }
                                    }

                                    // Row height is the larger of the last measured item height
                                    // and rowExtent. Every row uses this one height.
                                    legendData.mtwvq = Math.Max((int)rowHeight, rowExtent);
                                    legendData.mtwvp = itemCount;  // Row count.
                                    legendData.mtwvn = 1;  // Column count.

                                    // Total height is row height times item count. It is compared
                                    // with the chart's mturc limit, and wrapping happens only with
                                    // HorizontalRowSpan.
                                    if ((legendData.mtwvq * itemCount) > XView2D.mturc && XLegendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
                                    {
                                        // Example: row height 20, 10 items, mturc 70: 200 / 70 =
                                        // 2.86, rounded up to 3 columns, which is not above 10 so
                                        // it stays. Rows = floor(10 / 3) = 3; 3 × 3 = 9 < 10, so
                                        // columns become 4; 3 × 4 = 12 >= 10 stops the loop,
                                        // giving 4 columns of 3 rows.
                                        legendData.mtwvn = (int)Math.Ceiling((float)legendData.mtwvq * (float)itemCount / (float)XView2D.mturc);
                                        // More columns than items would leave empty columns, so
                                        // the count is capped at itemCount, which then gives one
                                        // row.
                                        if (legendData.mtwvn > itemCount)
                                        {
                                            legendData.mtwvn = itemCount;
                                        }

                                        legendData.mtwvp = (int)Math.Floor((float)itemCount / (float)legendData.mtwvn);
                                        // Without this guard, zero rows would make the while
                                        // condition stay true forever.
                                        if (0 < legendData.mtwvp)
                                        {
                                            while ((legendData.mtwvp * legendData.mtwvn) < itemCount)
                                            {
                                                legendData.mtwvn++;
                                            }
                                        }
                                    }
                                    #endregion
                                    }
                                    else
                                    {
                                    #region Vertical layouts
                                    // In vertical layouts the items sit side by side. totalWidth
                                    // adds the width of each shown item, counting each at least
                                    // one column width.
                                    int totalWidth = 0;
                                    foreach (SeriesBase3D xSeries in XSeries3D)
                                    {
                                        SeriesTitle3DBase xTitle = null;

                                        if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase).m_title;
                                        }
                                        else if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D).m_title;
                                        }
                                        else if (xSeries is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
                                        {
                                            xTitle = (xSeries as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D).m_title;
                                        }

                                        if (xSeries.m_bShowInLegendBox == true)
                                        {
                                            RectangleRD XSeriesTitleWithSym = ViewBase.mtxnw(device, XLegendBox3D, legendData, xTitle.m_strTitleText);

                                            // Same per-item reset as in the horizontal loop, so
                                            // each measurement starts from at least one row.
                                            rowHeight = (int)legendData.mtwvz; // at least the height of one row

                                            LightningChart.mtvkt(XLegendBox3D,
                                                           device,
                                                           legendData.mtwxd,
                                                           ref rowHeight, ref itemWidth, ref itemExtentA, ref itemExtentB,
                                                           ref measure3, ref measure4, ref measure5, ref measure5,
                                                           xSeries, ref XSeriesTitleWithSym);
                                            // Each item counts as the larger of its measured width
                                            // and the column width. Example: with mtwvo 30, items
                                            // 25 and 40 wide add 30 + 40 = 70.
                                            if (itemWidth < legendData.mtwvo)
                                            {
                                                totalWidth += (int)legendData.mtwvo;
                                            }
                                            else
                                            {
                                                totalWidth += (int)itemWidth;
                                            }
                                        }
                                    }

                                    // Each category header added earlier also takes one column
                                    // width. Example: bar and surface-grid headers with mtwvo 30
                                    // add 60.
                                    if (XLegendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                                    {
                                        int categoryWidth = 0;
                                        if (m_listPointLineSeries3D != null &&
                                            0 < m_listPointLineSeries3D.Count)
                                        {
                                            // The flag is the one mtxnx set above, so a kind whose
                                            // series are all hidden from the legend adds no width.
                                            if (legendData.mtwxj == true)
                                            {
                                                categoryWidth += (int)legendData.mtwvo;
                                            }
                                        }

                                        if (m_listBarSeries3D != null &&
                                            0 < m_listBarSeries3D.Count)
                                        {
                                            if (legendData.mtwwu == true)
                                            {
                                                categoryWidth += (int)legendData.mtwvo;
                                            }
                                        }

                                        if (m_listWaterfallSeries3D.Count > 0)
                                        {
                                            if (legendData.mtwxk == true)
                                            {
                                                categoryWidth += (int)legendData.mtwvo;
                                            }
                                        }

                                        if (m_listSurfaceGridSeries3D.Count > 0)
                                        {
                                            if (legendData.mtwxl == true)
                                            {
                                                categoryWidth += (int)legendData.mtwvo;
                                            }
                                        }

                                        if (m_listSurfaceMeshSeries3D.Count > 0)
                                        {
                                            if (legendData.mtwxm == true)
                                            {
                                                categoryWidth += (int)legendData.mtwvo;
                                            }
                                        }

                                        totalWidth += categoryWidth;
                                    }

                                    // Column count is totalWidth divided by column width,
                                    // truncated. Example: 70 / 30 gives 2 columns on one row.
                                    legendData.mtwvq = Math.Max((int)rowHeight, rowExtent);
                                    legendData.mtwvn = (int)((float)totalWidth / (float)legendData.mtwvo);
                                    // Wrapping happens only with VerticalColumnSpan and only when
                                    // the total width is larger than the chart's mturb limit.
                                    if (totalWidth > XView2D.mturb && XLegendBox3D.m_layout == LegendBoxLayout.VerticalColumnSpan)
                                    {
                                        // Example: totalWidth 240, mturb 100, mtwvo 30: rows =
                                        // ceil(2.4) = 3; columns = (int)(240 / 3 / 30) = 2; 3 × 2
                                        // = 6 < 8 items' worth, so rows become 4; 4 × 2 = 8 is not
                                        // below 8, giving 4 rows of 2 columns.
                                        legendData.mtwvp = (int)Math.Ceiling((float)totalWidth / (float)XView2D.mturb);
                                        legendData.mtwvn =
                                            (int)((float)totalWidth / (float)legendData.mtwvp / (float)legendData.mtwvo);
                                        // Guards the loop below: with zero columns the product
                                        // stays 0, so the rows would keep growing forever.
                                        if (0 < legendData.mtwvn)
                                        {
                                            while ((legendData.mtwvp * legendData.mtwvn) < (totalWidth / legendData.mtwvo))
                                            {
                                                ++legendData.mtwvp;
                                            }
                                        }
                                    }
                                    #endregion
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                }

            }
            #endregion

            // Uses the final row count, row height, column count, column width and mtwvm to fill
            // the four out fields of legendData. The same LightningChart checked at the top is
            // passed again.
            global::jjkvl.mtxjy(mtucu as LightningChart, XLegendBox3D, 
                          legendData.mtwvp, legendData.mtwvq, legendData.mtwvn, legendData.mtwvo,
                          out legendData.mtwgg, out legendData.mtwvj,
                          out legendData.mtwvk, out legendData.mtwvl, legendData.mtwvm);

            return legendData;
        }

        #endregion // Methods (internal)

        #region Methods (public)

        /// <summary>
        /// The text comes from jjkxj.mudtt with a fixed argument instead of a literal in this file.
        /// </summary>
        public override string ToString()
        {
            return global::jjkxj.mudtt(44508);
        }

        #endregion // Methods (public)
        #region Methods (internal)

        /// <summary>
        /// Creates a new cursor bound to this view. SetCurrentValue changes the property's
        /// effective value without replacing an existing binding or style source.
        /// </summary>
        internal override void muehd()
        {
            m_dataCursor = new DataCursor3D(this);
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }

        /// <summary>
        /// The old cursor is disposed only when it is a different instance, so assigning the
        /// current cursor again keeps it alive. Passing null disposes the old one and leaves the
        /// view with no cursor. A non-null new cursor is then attached to this view through muegn.
        /// </summary>
        internal void mtyca(DataCursor3D dataCursor)
        {
            if (m_dataCursor != null && m_dataCursor != dataCursor)
                m_dataCursor.Dispose();

            m_dataCursor = dataCursor;

            if (m_dataCursor != null)
                m_dataCursor.muegn(this);
        }

        /// <summary>
        /// Returns the cursor held by this view, which can be null after mtyca(null).
        /// </summary>
        internal override ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor muehh()
        {
            return m_dataCursor;
        }

        #endregion

        #region Methods (private)

        /// <summary>
        /// Passes the flag on to the current cursor and does nothing when there is none.
        /// </summary>
        private void mtycb(bool value)
        {
            if (m_dataCursor != null)
                m_dataCursor.muekr(value);
        }

        #endregion

        #region Callback handlers (private)

        /// <summary>
        /// Every axis callback follows the same pattern: a direct cast that throws when the sender
        /// is not a View3D, an early return when the new axis is the one already held, otherwise
        /// the matching setter and then a redraw request.
        /// </summary>
        private static void mtzem(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisX3D XNewXAxis3D = (AxisX3D)args.NewValue;

            if (XRef.m_XAxisPrimary3D == XNewXAxis3D)
                return;

            XRef.mtzcd(XNewXAxis3D);
            XRef.mtvhe(0, null);
        }
        private static void mtzen(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisX3D XNewXAxis3D = (AxisX3D)args.NewValue;

            if (XRef.m_XAxisSecondary3D == XNewXAxis3D)
                return;

            XRef.mtzce(XNewXAxis3D);
            XRef.mtvhe(0, null);
        }
        private static void mtzeo(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisY3D XNewYAxis3D = (AxisY3D)args.NewValue;

            if (XRef.m_YAxisPrimary3D == XNewYAxis3D)
                return;

            XRef.mtzcf(XNewYAxis3D);
            XRef.mtvhe(0, null);
        }
        private static void mtzep(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisY3D XNewYAxis3D = (AxisY3D)args.NewValue;

            if (XRef.m_YAxisSecondary3D == XNewYAxis3D)
                return;

            XRef.mtzcg(XNewYAxis3D);
            XRef.mtvhe(0, null);
        }
        private static void mtzeq(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisZ3D XNewZAxis3D = (AxisZ3D)args.NewValue;

            if (XRef.m_ZAxisPrimary3D == XNewZAxis3D)
                return;

            XRef.mtzch(XNewZAxis3D);
            XRef.mtvhe(0, null);
        }
        private static void mtzer(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            AxisZ3D XNewZAxis3D = (AxisZ3D)args.NewValue;

            if (XRef.m_ZAxisSecondary3D == XNewZAxis3D)
                return;

            XRef.mtzci(XNewZAxis3D);
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// The wall and legend-box callbacks return early only when the value is unchanged and also
        /// non-null. Setting null therefore always reaches the setter, even when the field is
        /// already null.
        /// </summary>
        private static void mtzes(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallYZ _XWallLeft = (WallYZ)args.NewValue;

            if (XRef.m_wallLeft == _XWallLeft && _XWallLeft != null)
                return;

            XRef.mtzck(_XWallLeft);
            XRef.mtvhe(0, null);
        }
        private static void mtzet(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallYZ _XWallRight = (WallYZ)args.NewValue;

            if (XRef.m_wallRight == _XWallRight && _XWallRight != null)
                return;

            XRef.mtzcl(_XWallRight);
            XRef.mtvhe(0, null);
        }
        private static void mtzeu(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallXY _XWallBack = (WallXY)args.NewValue;

            if (XRef.m_wallBack == _XWallBack && _XWallBack != null)
                return;

            XRef.mtzcm(_XWallBack);
            XRef.mtvhe(0, null);
        }
        private static void mtzev(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallXY _XWallFront = (WallXY)args.NewValue;

            if (XRef.m_wallFront == _XWallFront && _XWallFront != null)
                return;

            XRef.mtzcn(_XWallFront);
            XRef.mtvhe(0, null);
        }
        private static void mtzew(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallXZ _XWallTop = (WallXZ)args.NewValue;

            if (XRef.m_wallTop == _XWallTop && _XWallTop != null)
                return;

            XRef.mtzco(_XWallTop);
            XRef.mtvhe(0, null);
        }
        private static void mtzex(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            WallXZ _XWallBottom = (WallXZ)args.NewValue;

            if (XRef.m_wallBottom == _XWallBottom && _XWallBottom != null)
                return;

            XRef.mtzcp(_XWallBottom);
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// The flag is stored before mtzdf runs, so mtzdf already sees the new clipping setting,
        /// and the redraw comes last.
        /// </summary>
        private static void mtzey(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            bool clip = (bool)args.NewValue;
            if (XRef.m_bClipDrawingOnAxesRange == clip)
                return;

            XRef.m_bClipDrawingOnAxesRange = clip;

            XRef.mtzdf();
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// No redraw is requested here; the property setter stores the frame box and passes it on
        /// to mtzbk.
        /// </summary>
        private static void mtzez(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            FrameBox XFB = (FrameBox)args.NewValue;

            if (XRef.mtzfl == XFB)
                return;

            XRef.mtzfl = XFB;
        }

        /// <summary>
        /// Collection callbacks all work the same way: the field is pointed at the new collection,
        /// the old one is unhooked (mtugn.Target cleared, muegp called), and the new one is hooked
        /// (mtugn.Target set to this view, muego called), each item already in it is attached with
        /// muegn, and a redraw is requested. With a null new value the field becomes null and
        /// nothing is attached.
        /// </summary>
        private static void mtzfa(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            SurfaceMeshSeries3DCollection XNew = args.NewValue as SurfaceMeshSeries3DCollection;
            SurfaceMeshSeries3DCollection XOld = args.OldValue as SurfaceMeshSeries3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listSurfaceMeshSeries3D = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (SurfaceMeshSeries3D xSeries in XNew)
                    xSeries.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzfb(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            SurfaceGridSeries3DCollection XNew = args.NewValue as SurfaceGridSeries3DCollection;
            SurfaceGridSeries3DCollection XOld = args.OldValue as SurfaceGridSeries3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listSurfaceGridSeries3D = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null; 
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (SurfaceGridSeries3D xSeries in XNew)
                    xSeries.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzfc(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            WaterfallSeries3DCollection XNew = args.NewValue as WaterfallSeries3DCollection;
            WaterfallSeries3DCollection XOld = args.OldValue as WaterfallSeries3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listWaterfallSeries3D = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (WaterfallSeries3D xSeries in XNew)
                    xSeries.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// The only collection callback that also returns early when the sender is not a View3D.
        /// </summary>
        private static void mtzfd(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            PointLineSeries3DCollection XNew = args.NewValue as PointLineSeries3DCollection;
            PointLineSeries3DCollection XOld = args.OldValue as PointLineSeries3DCollection;

            if (XOld == XNew)
                return;
            if (XRef == null)
                return;

            XRef.m_listPointLineSeries3D = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (PointLineSeries3D xSeries in XNew)
                    xSeries.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzfe(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            BarSeries3DCollection XNew = args.NewValue as BarSeries3DCollection;
            BarSeries3DCollection XOld = args.OldValue as BarSeries3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listBarSeries3D = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (BarSeries3D xSeries in XNew)
                    xSeries.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzff(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            MeshModelCollection XNew = args.NewValue as MeshModelCollection;
            MeshModelCollection XOld = args.OldValue as MeshModelCollection;

            if (XOld == XNew)
                return;

            XRef.m_listMeshModels = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (MeshModel xMeshModel in XNew)
                    xMeshModel.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzfg(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            Rectangle3DCollection XNew = args.NewValue as Rectangle3DCollection;
            Rectangle3DCollection XOld = args.OldValue as Rectangle3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listRectangles = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (Rectangle3D xRectangle in XNew)
                    xRectangle.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtycg(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            Annotation3DCollection XNew = args.NewValue as Annotation3DCollection;
            Annotation3DCollection XOld = args.OldValue as Annotation3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listAnnotations = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D xAnnotation in XNew)
                    xAnnotation.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        private static void mtzfh(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            Polygon3DCollection XNew = args.NewValue as Polygon3DCollection;
            Polygon3DCollection XOld = args.OldValue as Polygon3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listPolygons = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (Polygon3D xPolygon in XNew)
                    xPolygon.muegn(XRef);
            }
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// After the lights are swapped, mtzhu is set true before the redraw request. Unlike the
        /// other callbacks this one is internal, not private.
        /// </summary>
        internal static void mtzfi(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = sender as View3D;
            Light3DCollection XNew = args.NewValue as Light3DCollection;
            Light3DCollection XOld = args.OldValue as Light3DCollection;

            if (XOld == XNew)
                return;

            XRef.m_listLights = XNew;
            if (XOld != null)
            {
                XOld.mtugn.Target = null;
                XOld.muegp();
            }
            if (XNew != null)
            {
                XNew.mtugn.Target = XRef;
                XNew.muego();
                foreach (Light3D xLight in XNew)
                    xLight.muegn(XRef);
            }
            XRef.mtzhu = true;

            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// After the setter stores the new bar options, mtveg(false) runs, the same step the resize
        /// path takes, and then the redraw is requested.
        /// </summary>
        private static void mtycc(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            BarViewOptions3D _bvo = (BarViewOptions3D)args.NewValue;

            if (XRef.m_barViewOptions == _bvo)
                return;

            XRef.mtxyr(_bvo);
            XRef.mtveg(false);
            XRef.mtvhe(0, null);
        }
        private static void mtzfj(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            OrientationArrowsOptions3D _oao = (OrientationArrowsOptions3D)args.NewValue;

            if (XRef.m_orientationArrowsOptions == _oao)
                return;

            XRef.mtzcq(_oao);
            XRef.mtveg(false);
            XRef.mtvhe(0, null);
        }
        /// <summary>
        /// Same pattern as the walls: a null legend box always reaches mtzcr, and a non-null one
        /// only when it differs from the current box.
        /// </summary>
        private static void mtykd(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            View3D XRef = (View3D)sender;
            LegendBox3D _XLegendBox3D = (LegendBox3D)args.NewValue;

            if (XRef.m_legendBox3D == _XLegendBox3D && _XLegendBox3D != null)
                return;

            XRef.mtzcr(_XLegendBox3D);
            XRef.mtvhe(0, null);
        }
        #endregion
    }
}
