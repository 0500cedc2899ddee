/*
 * Keeps ViewXY's private fields in step with its dependency properties and manages the chart's
 * data cursor. Each static handler has the signature of a WPF property-changed callback: it casts
 * the DependencyObject to ViewXY and copies the new value into a matching field. Most collection
 * handlers pass the old and new collections, and the field by ref, to ChartNode.mtudd. The axis,
 * border, layout, map and cursor handlers then call further ViewXY members and finish with mtvhe.
 * Other members read those same fields later, so a field updated here is what the rest of the
 * class sees. The public properties at the end wrap GetValue and SetValue, and the static
 * factories build one-item default collections.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.LanneRenNET;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.PointLabelers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Shapes;
using ElvaRo.WPF.ChartingMVVM.Templates;

// Disable XML-comment warnings. There is a lot of methods, which are not documented using XML-comments yet.
#pragma warning disable 1591


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
        public partial class ViewXY : ElvaRo.WPF.ChartingMVVM.Views.CommonUtils.View2D
        {
            /// <summary>
            /// Reports whether any X axis has a user scale-break count that differs from its cached
            /// count muddh. It stops at the first mismatch, updates that axis's cache and returns
            /// true. For example, axis 0 with muddh 2 and three user breaks gets muddh set to 3 and
            /// returns true. Axes after it are not checked on that call, even if they also differ,
            /// so they are only caught by a later call. It returns false when m_listXAxes is null
            /// or every count matches. Y axes are never examined.
            /// </summary>
            internal bool mtyby()
            {
                bool bHasScaleBreaksBeenAdded = false;
    
                if (m_listXAxes != null)
                {
                    for (int iAx = 0; iAx < m_listXAxes.Count; iAx++)
                    {
                        // An axis with a null user list is skipped, so its cached muddh keeps
                        // whatever value it had.
                        if (m_listXAxes[iAx].m_listScaleBreaksFromUser != null)
                        {
                            // This compares counts only, so replacing one break with another at
                            // the same count is not reported.
                            if (m_listXAxes[iAx].m_listScaleBreaksFromUser.Count != m_listXAxes[iAx].muddh)
                            {
                                m_listXAxes[iAx].muddh = m_listXAxes[iAx].m_listScaleBreaksFromUser.Count;
                                
                                bHasScaleBreaksBeenAdded = true;
                                
                                // Leaving the loop here is why at most one axis cache changes per
                                // call.
                                break;
                            }
                        }
                    }
                }
    
                // Still false if the loop finished without a mismatch or never ran.
                return bHasScaleBreaksBeenAdded;
            }

            /// <summary>
            ///   Zooming is about to start.
            /// </summary>
            [Category("Chart")]
            [Description("Zooming is about to start.")]
            public event BeforeZoomingEventHandler BeforeZooming;

            /// <summary>
            ///   Panning is about to start.
            /// </summary>
            [Category("Chart")]
            [Description("Panning is about to start.")]
            public event BeforePanningEventHandler BeforePanning;
            
            /// <summary>
            ///   Zooming has ended.
            /// </summary>
            [Category("Chart")]
            [Description("Zooming has ended.")]
            public event ZoomedEventHandler Zoomed;

            /// <summary>
            ///   Panning has ended.
            /// </summary>
            [Category("Chart")]
            [Description("Panning has ended.")]
            public event PannedEventHandler Panned;

            /// <summary>
            /// Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.
            /// </summary>
            [Category("Chart")]
            [Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
            public event YAxisGapChangedEventHandler YAxisGapChanged;

            /// <summary>
            /// Creates X axes collection with default X axis. 
            /// E.g. used if no X axes are defined.
            /// </summary>
            /// <returns>Automatically created default X axes collection.</returns> 
            public static AxisXCollection CreateDefaultXAxes()
            {
                // Each call builds a new collection and a new axis, so two charts given these
                // defaults never share an axis instance.
                return new AxisXCollection { new AxisX() };
            }

            /// <summary>
            /// Creates Y axes collection with default Y axis. 
            /// E.g. used if no Y axes are defined.
            /// </summary>
            /// <returns>Automatically created default Y axes collection.</returns>
            public static AxisYCollection CreateDefaultYAxes()
            {
                // As with X, each call returns a fresh collection holding exactly one new AxisY.
                return new AxisYCollection { new AxisY() };
            }

            /// <summary>
            /// Creates legend boxes collection with default legend box. 
            /// E.g. used for automatic control generation.
            /// </summary>
            /// <returns>Automatically created default legend boxes collection.</returns>
            public static LegendBoxXYCollection CreateDefaultLegendBoxes()
            {
                // The returned collection always holds one new LegendBoxXY, never an empty list.
                return new LegendBoxXYCollection { new LegendBoxXY() };
            }

            /// <summary>
            /// Sets mudin on each Y axis and muddi on each X axis to 0f, and sets all four
            /// m_iDataMinExtThickness fields to 0. A null axis list only skips its own loop; the
            /// thickness fields are cleared either way.
            /// </summary>
            internal void mtybz()
            {
                if (m_listYAxes != null)
                {
                    // The count is read once into iAx at loop start, so the bound is fixed for the
                    // whole loop.
                    for (int iAx = m_listYAxes.Count, iAxIdx = 0; iAxIdx < iAx; iAxIdx++)
                    {
                        m_listYAxes[iAxIdx].mudin = 0f;
                    }
                }

                // The left and right thickness fields are cleared after the Y-axis loop.
                m_iDataMinExtThicknessLeft = 0;
                m_iDataMinExtThicknessRight = 0;


                if (m_listXAxes != null)
                {
                    for (int iAx = m_listXAxes.Count, iAxIdx = 0; iAxIdx < iAx; iAxIdx++)
                    {
                        m_listXAxes[iAxIdx].muddi = 0f;
                    }
                }

                // The top and bottom thickness fields are cleared after the X-axis loop.
                m_iDataMinExtThicknessTop = 0;
                m_iDataMinExtThicknessBot = 0;
            }

            /// <summary>
            /// Disposes any current cursor, then creates a new DataCursorXY for this view and
            /// publishes it through the dependency property. The field is assigned before
            /// SetCurrentValue. A changed-callback that compares against m_dataCursor, as mtydi
            /// does, therefore finds no change and returns early. SetCurrentValue changes the
            /// effective value without replacing an existing binding on the property.
            /// </summary>
            internal override void muehd()
            {
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
                
                // A fresh instance is always created here, even when the old cursor was null.
                m_dataCursor = new DataCursorXY(this);
    
                SetCurrentValue(DataCursorProperty, m_dataCursor);
            }

            /// <summary>
            /// Replaces the cursor with the given one. The old cursor is disposed only when it is a
            /// different instance, so passing the current cursor again keeps it alive. Passing null
            /// disposes the old cursor and leaves the field null. Unlike muehd, this does not touch
            /// the dependency property value.
            /// </summary>
            internal void mtyca(DataCursorXY dataCursor)
            {
                if (m_dataCursor != null && m_dataCursor != dataCursor)
                {
                    m_dataCursor.Dispose();
                }
                
                m_dataCursor = dataCursor;
                
                if (m_dataCursor != null)
                {
                    // muegn is called only on a non-null cursor.
                    m_dataCursor.muegn(this);
                }
            }

            /// <summary>
            /// Returns the field directly rather than reading the dependency property, so it
            /// reflects the last mtyca, muehd or mtydi assignment.
            /// </summary>
            internal override DataCursor.DataCursor muehh()
            {
                return m_dataCursor;
            }

            /// <summary>
            /// Forwards the flag to the cursor's muekr. When there is no cursor it does nothing,
            /// and the value is not stored for a cursor assigned later.
            /// </summary>
            private void mtycb(bool value)
            {
                if (m_dataCursor != null)
                {
                    m_dataCursor.muekr(value);
                } 
            }



            /// <summary>
            /// Border handler. When the new value is the same reference as the stored border, it
            /// returns without any update call. Otherwise it stores the new ThinBorderXY, which may
            /// be null, and calls mtvhe with 0x0.
            /// </summary>
            internal static void mtwrt(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                // This is a reference comparison between object and ThinBorderXY, so an equal but
                // distinct border object still counts as a change.
                if (ch.m_tbMarginBorder == e.NewValue)
                {
                    return;
                }

                // A value of another type would make this cast throw; null casts through and is
                // stored.
                ch.m_tbMarginBorder = (ThinBorderXY)e.NewValue;

                ch.mtvhe(0x0, null);
            }

            /// <summary>
            /// Passes the new BarViewOptions straight to mtxyr with no same-value check of its own.
            /// </summary>
            internal static void mtycc(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((ViewXY)d).mtxyr((BarViewOptions)(e.NewValue));
            }

            /// <summary>
            /// Like the bar options handler, it forwards the new ZoomPanOptions to mtxyu without
            /// comparing old and new.
            /// </summary>
            internal static void mtycd(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ((ViewXY)d).mtxyu((ZoomPanOptions)(e.NewValue));
            }

            /// <summary>
            /// Y-axes handler. It hands the collections to mtudd with the flag false, which it
            /// shares with the X-axes handler but not with the series handlers. When the instance
            /// has changed, it then calls mtqcj.mtver for a non-null new collection, followed by
            /// mtybs, mtybu and mtvhe. The field goes by ref, so mtudd can replace m_listYAxes
            /// before those follow-up calls read it.
            /// </summary>
            internal static void mtyce(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                // The as casts give null for a null or mistyped value instead of throwing.
                AxisYCollection newCollection = e.NewValue as AxisYCollection;
                
                AxisYCollection oldCollection = e.OldValue as AxisYCollection;
                
                ChartNode.mtudd<AxisYCollection, AxisY>(ch, newCollection, oldCollection, ref ch.m_listYAxes, false);
                
                
                // This is a reference check, so setting the same collection instance again runs
                // mtudd but skips every follow-up call.
                if (oldCollection != newCollection)
                {
                    if (newCollection != null)
                    {
                        if (ch.mtqcj != null)
                        {
                            ch.mtqcj.mtver();
                        }
                    }
                    
                    // mtybs and mtybu run in this order and before mtvhe, and they run even when
                    // the new collection is null.
                    ch.mtybs();
                    
                    ch.mtybu();
                    
                    ch.mtvhe(0x0, null);
                }
            }

            /// <summary>
            /// X-axes handler. It mirrors the Y-axes handler, but after the optional mtqcj.mtver
            /// call it runs only mtybr before mtvhe.
            /// </summary>
            internal static void mtycf(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                AxisXCollection newCollection = e.NewValue as AxisXCollection;
                
                AxisXCollection oldCollection = e.OldValue as AxisXCollection;
                
                ChartNode.mtudd<AxisXCollection, AxisX>(ch, newCollection, oldCollection, ref ch.m_listXAxes, false);
                
                
                // As for Y axes, reassigning the same instance skips the follow-up calls.
                if (oldCollection != newCollection)
                {
                    if (newCollection != null)
                    {
                        if (ch.mtqcj != null)
                        {
                            ch.mtqcj.mtver();
                        }
                    }

                    ch.mtybr();
                
                    ch.mtvhe(0x0, null);
                }
            }

            /// <summary>
            /// Annotations handler. It passes true to mtudd and, like every handler from here down
            /// to the legend boxes, makes no follow-up call after it.
            /// </summary>
            internal static void mtycg(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                AnnotationXYCollection newCollection = e.NewValue as AnnotationXYCollection;
                
                AnnotationXYCollection oldCollection = e.OldValue as AnnotationXYCollection;
                
                // The field is passed by ref so mtudd can point m_listAnnotations at the new
                // collection.
                ChartNode.mtudd<AnnotationXYCollection, AnnotationXY>(ch, newCollection, oldCollection, ref ch.m_listAnnotations, true);
            }

            /// <summary>
            /// Point line series handler. It follows the same pattern, with m_listPointLineSeries
            /// as the field.
            /// </summary>
            internal static void mtych(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                PointLineSeriesCollection newCollection = e.NewValue as PointLineSeriesCollection;
                
                PointLineSeriesCollection oldCollection = e.OldValue as PointLineSeriesCollection;
                
                ChartNode.mtudd<PointLineSeriesCollection, PointLineSeries>(ch, newCollection, oldCollection, ref ch.m_listPointLineSeries, true);
            }

            /// <summary>
            /// Freeform point line series handler, using m_listFreeformPointLineSeries and the true
            /// flag.
            /// </summary>
            internal static void mtyci(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                FreeformPointLineSeriesCollection newCollection = e.NewValue as FreeformPointLineSeriesCollection;
                
                FreeformPointLineSeriesCollection oldCollection = e.OldValue as FreeformPointLineSeriesCollection;
                
                ChartNode.mtudd<FreeformPointLineSeriesCollection, FreeformPointLineSeries>(ch, newCollection, oldCollection, ref ch.m_listFreeformPointLineSeries, true);
            }

            /// <summary>
            /// Axis layout handler. It skips the update when the new value is the same reference as
            /// m_axisLayout. Otherwise it calls mtxyq with the new layout and then mtvhe with 0x0.
            /// </summary>
            internal static void mtycj(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                if (ch.m_axisLayout == e.NewValue)
                {
                    return;
                }

                // mtxyq receives the new value here; this handler itself does not assign
                // m_axisLayout.
                ch.mtxyq((AxisLayout)(e.NewValue));
                
                ch.mtvhe(0x0, null);
            }

            /// <summary>
            /// Copies the flag into m_bDropOldSeriesData without calling mtvhe, so the new value
            /// only matters where that field is next read.
            /// </summary>
            internal static void mtyck(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                ch.m_bDropOldSeriesData = (bool)e.NewValue;
            }

            /// <summary>
            /// Same as the series-data flag, but for m_bDropOldEventMarkers; again there is no
            /// update call.
            /// </summary>
            internal static void mtycl(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                ch.m_bDropOldEventMarkers = (bool)e.NewValue;
            }

            /// <summary>
            /// Sample data series handler. The remaining collection handlers through the legend
            /// boxes differ only in their collection type and target field.
            /// </summary>
            internal static void mtycm(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                SampleDataSeriesCollection newCollection = e.NewValue as SampleDataSeriesCollection;
                
                SampleDataSeriesCollection oldCollection = e.OldValue as SampleDataSeriesCollection;
                
                ChartNode.mtudd<SampleDataSeriesCollection, SampleDataSeries>(ch, newCollection, oldCollection, ref ch.m_listSampleDataSeries, true);
            }

            /// <summary>
            /// Sample data block series, synchronised into m_listSampleDataBlockSeries.
            /// </summary>
            internal static void mtycn(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                SampleDataBlockSeriesCollection newCollection = e.NewValue as SampleDataBlockSeriesCollection;
                
                SampleDataBlockSeriesCollection oldCollection = e.OldValue as SampleDataBlockSeriesCollection;
                
                ChartNode.mtudd<SampleDataBlockSeriesCollection, SampleDataBlockSeries>(ch, newCollection, oldCollection, ref ch.m_listSampleDataBlockSeries, true);
            }

            /// <summary>
            /// Lite line series, synchronised into m_listLiteLineSeries.
            /// </summary>
            internal static void mtyco(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                LiteLineSeriesCollection newCollection = e.NewValue as LiteLineSeriesCollection;
                
                LiteLineSeriesCollection oldCollection = e.OldValue as LiteLineSeriesCollection;
                
                ChartNode.mtudd<LiteLineSeriesCollection, LiteLineSeries>(ch, newCollection, oldCollection, ref ch.m_listLiteLineSeries, true);
            }

            /// <summary>
            /// Lite freeform line series, synchronised into m_listLiteFreeformLineSeries.
            /// </summary>
            internal static void mtycp(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                LiteFreeformLineSeriesCollection newCollection = e.NewValue as LiteFreeformLineSeriesCollection;
                
                LiteFreeformLineSeriesCollection oldCollection = e.OldValue as LiteFreeformLineSeriesCollection;
                
                ChartNode.mtudd<LiteFreeformLineSeriesCollection, LiteFreeformLineSeries>(ch, newCollection, oldCollection, ref ch.m_listLiteFreeformLineSeries, true);
            }

            /// <summary>
            /// Digital line series, synchronised into m_listDigitalLineSeries.
            /// </summary>
            internal static void mtycq(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                DigitalLineSeriesCollection newCollection = e.NewValue as DigitalLineSeriesCollection;
                
                DigitalLineSeriesCollection oldCollection = e.OldValue as DigitalLineSeriesCollection;
                
                ChartNode.mtudd<DigitalLineSeriesCollection, DigitalLineSeries>(ch, newCollection, oldCollection, ref ch.m_listDigitalLineSeries, true);
            }

            /// <summary>
            /// Stock series are stored in m_listStockStickSeries.
            /// </summary>
            internal static void mtycr(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                StockSeriesCollection newCollection = e.NewValue as StockSeriesCollection;
                
                StockSeriesCollection oldCollection = e.OldValue as StockSeriesCollection;
                
                ChartNode.mtudd<StockSeriesCollection, StockSeries>(ch, newCollection, oldCollection, ref ch.m_listStockStickSeries, true);
            }

            /// <summary>
            /// Line collections, synchronised into m_listLineCollections.
            /// </summary>
            internal static void mtycs(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                LineCollectionCollection newCollection = e.NewValue as LineCollectionCollection;
                
                LineCollectionCollection oldCollection = e.OldValue as LineCollectionCollection;
                
                ChartNode.mtudd<LineCollectionCollection, LineCollection>(ch, newCollection, oldCollection, ref ch.m_listLineCollections, true);
            }

            /// <summary>
            /// Intensity grid series handler. It is private, so unlike most handlers here it is
            /// reachable only inside ViewXY.
            /// </summary>
            private static void mtyct(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                IntensityGridSeriesCollection newCollection = e.NewValue as IntensityGridSeriesCollection;
                
                IntensityGridSeriesCollection oldCollection = e.OldValue as IntensityGridSeriesCollection;
                
                ChartNode.mtudd<IntensityGridSeriesCollection, IntensityGridSeries>(ch, newCollection, oldCollection, ref ch.m_listIntensityGridSeries, true);
            }

            /// <summary>
            /// Intensity mesh series handler, also private.
            /// </summary>
            private static void mtycu(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                IntensityMeshSeriesCollection newCollection = e.NewValue as IntensityMeshSeriesCollection;
                
                IntensityMeshSeriesCollection oldCollection = e.OldValue as IntensityMeshSeriesCollection;
                
                ChartNode.mtudd<IntensityMeshSeriesCollection, IntensityMeshSeries>(ch, newCollection, oldCollection, ref ch.m_listIntensityMeshSeries, true);
            }

            /// <summary>
            /// High-low series, synchronised into m_listHighLowSeries.
            /// </summary>
            internal static void mtycv(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                HighLowSeriesCollection newCollection = e.NewValue as HighLowSeriesCollection;
                
                HighLowSeriesCollection oldCollection = e.OldValue as HighLowSeriesCollection;
                
                ChartNode.mtudd<HighLowSeriesCollection, HighLowSeries>(ch, newCollection, oldCollection, ref ch.m_listHighLowSeries, true);
            }

            /// <summary>
            /// Area series, synchronised into m_listAreaSeries.
            /// </summary>
            internal static void mtycw(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                AreaSeriesCollection newCollection = e.NewValue as AreaSeriesCollection;
                
                AreaSeriesCollection oldCollection = e.OldValue as AreaSeriesCollection;
                
                ChartNode.mtudd<AreaSeriesCollection, AreaSeries>(ch, newCollection, oldCollection, ref ch.m_listAreaSeries, true);
            }

            /// <summary>
            /// Constant lines are stored in m_listConstantLineSeries.
            /// </summary>
            internal static void mtycx(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                ConstantLineCollection newCollection = e.NewValue as ConstantLineCollection;
                
                ConstantLineCollection oldCollection = e.OldValue as ConstantLineCollection;
                
                ChartNode.mtudd<ConstantLineCollection, ConstantLine>(ch, newCollection, oldCollection, ref ch.m_listConstantLineSeries, true);
            }

            /// <summary>
            /// Bands, synchronised into m_listBands.
            /// </summary>
            internal static void mtycy(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                BandCollection newCollection = e.NewValue as BandCollection;
                
                BandCollection oldCollection = e.OldValue as BandCollection;
                
                ChartNode.mtudd<BandCollection, Band>(ch, newCollection, oldCollection, ref ch.m_listBands, true);
            }

            /// <summary>
            /// Bar series, synchronised into m_listBarSeries.
            /// </summary>
            internal static void mtycz(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                BarSeriesCollection newCollection = e.NewValue as BarSeriesCollection;
                
                BarSeriesCollection oldCollection = e.OldValue as BarSeriesCollection;
                
                ChartNode.mtudd<BarSeriesCollection, BarSeries>(ch, newCollection, oldCollection, ref ch.m_listBarSeries, true);
            }

            /// <summary>
            /// Polygon series, synchronised into m_listPolygonSeries.
            /// </summary>
            internal static void mtyda(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                PolygonSeriesCollection newCollection = e.NewValue as PolygonSeriesCollection;
                
                PolygonSeriesCollection oldCollection = e.OldValue as PolygonSeriesCollection;
                
                ChartNode.mtudd<PolygonSeriesCollection, PolygonSeries>(ch, newCollection, oldCollection, ref ch.m_listPolygonSeries, true);
            }

            /// <summary>
            /// Line series cursors are stored in m_listCursors.
            /// </summary>
            internal static void mtydb(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                LineSeriesCursorCollection newCollection = e.NewValue as LineSeriesCursorCollection;
                
                LineSeriesCursorCollection oldCollection = e.OldValue as LineSeriesCursorCollection;
                
                ChartNode.mtudd<LineSeriesCursorCollection, LineSeriesCursor>(ch, newCollection, oldCollection, ref ch.m_listCursors, true);
            }

            /// <summary>
            /// Chart event markers, synchronised into m_listChartEventMarkers.
            /// </summary>
            internal static void mtydc(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                ChartEventMarkerCollection newCollection = e.NewValue as ChartEventMarkerCollection;
                
                ChartEventMarkerCollection oldCollection = e.OldValue as ChartEventMarkerCollection;
                
                ChartNode.mtudd<ChartEventMarkerCollection, ChartEventMarker>(ch, newCollection, oldCollection, ref ch.m_listChartEventMarkers, true);
            }

            /// <summary>
            /// Map handler. A non-null map is stored and bound with muegn. A null value is never
            /// kept in m_map; a replacement is built from axes chosen by the zoom-pan aspect-ratio
            /// indexes, which default to 0 and 0. For example, with X index 1, Y index 0, two X
            /// axes and one Y axis, it builds Map(ch, XAxes[1], YAxes[0]). With X index 2 and only
            /// two X axes, it falls back to the parameterless Map.
            /// </summary>
            private static void mtydd(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                Map newMap = (Map)e.NewValue;

                // Reassigning the current map returns before muegn or mtvhe runs.
                if (ch.m_map == newMap)
                {
                    return;
                }

                ch.m_map = newMap;

                if (ch.m_map != null)
                {
                    ch.m_map.muegn(ch);
                }
                else
                {
                    // Both indexes stay 0 when there are no zoom-pan options or no aspect ratio.
                    int iAx = 0;
                    
                    int iAy = 0;
                    
                    if (ch.m_zoomPanOptions != null && ch.m_zoomPanOptions.m_aspectRatio != null)
                    {
                        iAx = ch.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;

                        iAy = ch.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                    }

                    // Each index is checked only against its list's count before indexing.
                    if (ch.m_listXAxes != null && ch.m_listYAxes != null && iAx < ch.m_listXAxes.Count && iAy < ch.m_listYAxes.Count)
                    {
                        ch.m_map = new Map(ch, ch.m_listXAxes[iAx], ch.m_listYAxes[iAy]);
                    }
                    else
                    {
                        // The replacement map goes into m_map only; the dependency property keeps
                        // the null that was set.
                        ch.m_map = new Map();
                    }
                }
                
                // This runs for both a supplied map and a built replacement.
                ch.mtvhe(0x0, null);
            }

            /// <summary>
            /// Auto label locator handler. It works like the axis layout handler: a reference-equal
            /// value returns early, otherwise it calls mtxyt and then mtvhe with 0x0.
            /// </summary>
            internal static void mtyde(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                if (ch.m_autoLabelLocator == e.NewValue)
                {
                    return;
                }

                ch.mtxyt((AutoLabelLocator)(e.NewValue));
                
                ch.mtvhe(0x0, null);
            }

            /// <summary>
            /// Legend boxes handler, the last collection synchronised through mtudd with the true
            /// flag.
            /// </summary>
            internal static void mtydf(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (d) as ViewXY;

                LegendBoxXYCollection newCollection = e.NewValue as LegendBoxXYCollection;
                
                LegendBoxXYCollection oldCollection = e.OldValue as LegendBoxXYCollection;
                
                ChartNode.mtudd<LegendBoxXYCollection, LegendBoxXY>(ch, newCollection, oldCollection, ref ch.m_listLegendBoxes, true);
            }

            /// <summary>
            /// Auto-space legend boxes handler. The bool values are compared by value, so setting
            /// the same flag again does nothing.
            /// </summary>
            internal static void mtydg(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                bool newValue = (bool)e.NewValue;

                if (ch.m_bAutoSpaceLegendBoxes == newValue)
                {
                    return;
                }

                ch.m_bAutoSpaceLegendBoxes = newValue;

                // mtxxa is raised before the update call. This is the only handler here that
                // passes 0x1 to mtvhe instead of 0x0.
                ch.mtxxa = true;
                
                ch.mtvhe(0x1, null);
            }

            /// <summary>
            /// Block-series multithreading flag. It stores the value and calls mtvhe with 0x0 only
            /// when the flag actually changes.
            /// </summary>
            internal static void mtydh(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                bool newValue = (bool)e.NewValue;

                if (ch.m_bUseMultithreadingForBlockSeries == newValue)
                {
                    return;
                }

                ch.m_bUseMultithreadingForBlockSeries = newValue;
                
                ch.mtvhe(0x0, null);
            }

            /// <summary>
            /// Stores a cursor set through the property and, like the map handler, calls muegn on
            /// the new one, then triggers an update. The previous cursor is not disposed, since
            /// the caller may set it again. Null is
            /// accepted and leaves no cursor.
            /// </summary>
            internal static void mtydi(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                ViewXY ch = (ViewXY)d;

                DataCursorXY newCursor = (DataCursorXY)e.NewValue;

                // Because muehd assigns m_dataCursor before SetCurrentValue, its new cursor
                // reaches this check as unchanged and returns here.
                if (ch.m_dataCursor == newCursor)
                {
                    return;
                }

                ch.m_dataCursor = newCursor;

                if (ch.m_dataCursor != null)
                {
                    ch.m_dataCursor.muegn(ch);
                }
                
                // mtvhe runs even when the new cursor is null.
                ch.mtvhe(0x0, null);
            }





            /// <summary>
            ///   Gets or sets bar view options for Bar series. This is a dependency property.
            /// </summary>
            [Category("Chart")]
            [Description("Gets or sets bar view options for Bar series. This is a dependency property.")]
            public BarViewOptions BarViewOptions
            {
                get
                {
                    // Reading through GetValue returns the effective value, which a binding or
                    // style can supply, not necessarily the last value passed to the setter.
                    return (BarViewOptions)GetValue(BarViewOptionsProperty);
                }
                set
                {
                    // SetValue goes through the dependency property system, and WPF invokes a
                    // property's changed callback only when the effective value actually changes.
                    SetValue(BarViewOptionsProperty, value);
                }
            }

            /// <summary>
            ///   Gets or sets Border Values ViewXY. This is a dependency property.
            /// </summary>
            [Category("Chart")]
            [Description("Gets or sets Border Values ViewXY. This is a dependency property.")]
            public ThinBorderXY Border
            {
                get
                {
                    // The direct cast throws if the stored value is not a ThinBorderXY; null
                    // passes through.
                    return (ThinBorderXY)GetValue(BorderProperty);
                }
                set
                {
                    SetValue(BorderProperty, value);
                }
            }

            /// <summary>
            ///   Gets or sets zoom, pan and auto-fit options. This is a dependency property.
            /// </summary>
            [Category("Chart")]
            [Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
            public ZoomPanOptions ZoomPanOptions
            {
                get
                {
                    // This getter also uses a direct cast, unlike the axis getters below.
                    return (ZoomPanOptions)GetValue(ZoomPanOptionsProperty);
                }
                set
                {
                    SetValue(ZoomPanOptionsProperty, value);
                }
            }

            /// <summary>
            ///   Gets or sets Y axis collection. This is a dependency property.
            /// </summary>
            [Category("Chart")]
            [Description("Gets or sets Y axis collection. This is a dependency property.")]
            public AxisYCollection YAxes
            {
                get
                {
                    // The as cast yields null rather than throwing when the stored value is not an
                    // AxisYCollection.
                    return GetValue(YAxesProperty) as AxisYCollection;
                }
                set
                {
                    // The collection instance passed here is what the Y-axes handler compares by
                    // reference to decide on its follow-up calls.
                    SetValue(YAxesProperty, value);
                }
            }

            /// <summary>
            ///   Gets or sets X axis collection. This is a dependency property.
            /// </summary>
            [Category("Chart")]
            [Description("Gets or sets X axis collection. This is a dependency property.")]
            public AxisXCollection XAxes
            {
                get
                {
                    // As with Y axes, a value of another type reads back as null.
                    return GetValue(XAxesProperty) as AxisXCollection;
                }
                set
                {
                    // Assigning a different collection instance leads the X-axes handler to call
                    // mtybr and mtvhe. Reassigning the same instance runs only mtudd.
                    SetValue(XAxesProperty, value);
                }
            }
        }
}
#pragma warning restore 1591
