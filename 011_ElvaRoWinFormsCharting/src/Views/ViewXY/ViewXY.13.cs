using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.EventMarkers;


namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// <para>
    /// XY graph view. Allows super-fast data visualization in XY graph. 
    /// </para>
    /// 
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Public members

        /// <summary>
        /// List of Y Axes.
        /// </summary>
        [Category("Chart")]
        [Description("List of Y Axes")]
        public List<AxisY> YAxes
        {
            get
            {
                // This returns the live list. Items added through it later get no owner, and no
                // change is signalled until the property is set again.
                return m_listYAxes;
            }

            set
            {
                m_listYAxes = value;
                // A null list and an empty list both take the default branch. An empty Y axis list
                // is therefore never left in place, unlike the other list setters, which keep an
                // empty list as given.
                if (m_listYAxes != null && m_listYAxes.Count > 0)
                {
                    // Null entries are skipped, not removed. They stay in the stored list and get
                    // no owner.
                    foreach (AxisY yAxis in m_listYAxes)
                    {
                        if (yAxis != null)
                        {
                            yAxis.SetOwner(this);
                        }
                    }

                    // This runs after the ownership loop, so every non-null axis already refers to
                    // this view when positions are adjusted.
                    AdjustAxisPositioning();
                }
                else
                {
                    // m_listYAxes already holds the null or empty value assigned above while this
                    // call runs.
                    SetupDefaultYAxes();
                }

                // A change is signalled on both branches, including when the defaults are set up.
                ChangesMade(this, this,  0, "");
            }
        }

        /// <summary>
        /// <para>
        /// Zoom, pan and auto-fit options. This group contains options for zooming, panning and auto-fit features of an XY graph.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptions ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }

            set
            {
                // All work is left to SetZoomPanOptions. This setter calls ChangesMade itself on
                // no path, unlike AxisLayout.
                SetZoomPanOptions(value);
            }
        }

        /// <summary>
        /// List of annotations.
        /// </summary>
        [Category("Chart")]
        [Description("List annotations")]
        public List<AnnotationXY> Annotations
        {
            get
            {
                return m_listAnnotations;
            }

            set
            {
                // The caller's list is stored by reference, not copied. As in every list setter
                // here, later edits to that list bypass SetOwner and ChangesMade.
                m_listAnnotations = value;

                // Null entries are skipped, not removed, so callers iterating the list must still
                // expect nulls.
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationXY annot in m_listAnnotations)
                    {
                        if (annot != null)
                        {
                            annot.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listAnnotations = new List<AnnotationXY>();
                }

                // This is signalled only after ownership is set and a null list has been replaced,
                // so handlers reading Annotations see a non-null list whose items are attached.
                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// Axis layout. This serialized
        /// object group defines the outer margins of the chart area. It also makes it possible to position X Axes
        ///  at the top of the chart area and Y axes at the right side of the chart area. By default X axes are positioned
        /// at the bottom of the chart area and Y axes at the left side of the chart area.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Axis layout")]
        public AxisLayout AxisLayout
        {
            get
            {
                return m_axisLayout;
            }

            set
            {
                // The layout is applied before the change is signalled, so handlers see the new
                // layout.
                SetAxisLayout(value);
                ChangesMade(this, this,  0, "");
            }
        }

        /// <summary>
        /// Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.<br/>
        /// Also destroys out-scrolled bar series values. <br/>
        /// Improves real-time display performance and prevents memory from filling up.<br/>
        /// Use this to improve performance when recording data endlessly.
        /// </summary>
        [Category("Chart")]
        [Description("Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
        [DefaultValue(false)]
        public bool DropOldSeriesData
        {
            get
            {
                return m_bDropOldSeriesData;
            }

            set
            {
                // This stores the flag only. Unlike the list setters, no change is signalled, so
                // nothing is redrawn by this assignment alone.
                m_bDropOldSeriesData = value;
            }
        }

        /// <summary>
        /// Destroy chart event markers and series event markers that are scrolled out of X axis minimum.<br/>        
        /// Improves real-time display performance and prevents memory from filling up.<br/>       
        /// </summary>
        [Category("Chart")]
        [Description("Destroy chart event markers and series event markers that are scrolled out of X axis minimum.\nImproves real-time display performance and prevents memory from filling up.")]
        [DefaultValue(false)]
        public bool DropOldEventMarkers
        {
            get
            {
                return m_bDropOldEventMarkers;
            }

            set
            {
                // This stores the flag only and signals no change.
                m_bDropOldEventMarkers = value;
            }
        }

        // *** SERIES COLLECTIONS ***

        /// <summary>
        /// <para>
        /// List of PointLineSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Point line series list")]
        public List<PointLineSeries> PointLineSeries
        {
            get
            {
                return m_listPointLineSeries;
            }

            set
            {
                // This follows the same rules as Annotations: stored by reference, null entries
                // kept but not attached, and a null list replaced by an empty one.
                m_listPointLineSeries = value;

                if (m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries panelEmbeededData in m_listPointLineSeries)
                    {
                        if (panelEmbeededData != null)
                        {
                            panelEmbeededData.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listPointLineSeries = new List<PointLineSeries>();
                }


                // This is signalled even when the new list is empty or equals the old one. No
                // comparison is made first.
                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of FreeformPointLineSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Freeform point line series list")]
        public List<FreeformPointLineSeries> FreeformPointLineSeries
        {
            get
            {
                return m_listFreeformPointLineSeries;
            }

            set
            {
                m_listFreeformPointLineSeries = value;

                if (m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries series in m_listFreeformPointLineSeries)
                    {
                        if (series != null)
                        {
                            series.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // A null list becomes an empty one, so the getter does not return null after
                    // this setter has run.
                    m_listFreeformPointLineSeries = new List<FreeformPointLineSeries>();
                }


                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of SampleDataSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Sample data series list")]
        public List<SampleDataSeries> SampleDataSeries
        {
            get
            {
                return m_listSampleDataSeries;
            }

            set
            {
                // This follows the same rules as the other series lists. An empty list is kept,
                // unlike with YAxes.
                m_listSampleDataSeries = value;

                if (m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries panelEmbeededData in m_listSampleDataSeries)
                    {
                        if (panelEmbeededData != null)
                        {
                            panelEmbeededData.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listSampleDataSeries = new List<SampleDataSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of SampleDataBlockSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("SampleDataBlockSeries line series list")]
        public List<SampleDataBlockSeries> SampleDataBlockSeries
        {
            get
            {
                return m_listSampleDataBlockSeries;
            }

            set
            {
                // Block series follow the same attach-then-signal order as the other series lists.
                m_listSampleDataBlockSeries = value;

                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries panelEmbeededData in m_listSampleDataBlockSeries)
                    {
                        if (panelEmbeededData != null)
                        {
                            panelEmbeededData.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listSampleDataBlockSeries = new List<SampleDataBlockSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }
        
        /// <summary>
        /// <para>
        /// List of LiteLineSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("LiteLineSeries line series list")]
        public List<LiteLineSeries> LiteLineSeries
        {
            get
            {
                return m_listLiteLineSeries;
            }

            set
            {
                m_listLiteLineSeries = value;

                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries panelEmbeededData in m_listLiteLineSeries)
                    {
                        if (panelEmbeededData != null)
                        {
                            panelEmbeededData.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listLiteLineSeries = new List<LiteLineSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of LiteFreeformLineSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("LiteFreeformLineSeries line series list")]
        public List<LiteFreeformLineSeries> LiteFreeformLineSeries
        {
            get
            {
                return m_listLiteFreeformLineSeries;
            }

            set
            {
                m_listLiteFreeformLineSeries = value;

                if (m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries series in m_listLiteFreeformLineSeries)
                    {
                        if (series != null)
                        {
                            series.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listLiteFreeformLineSeries = new List<LiteFreeformLineSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of DigitalLineSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("DigitalLineSeries line series list")]
        public List<DigitalLineSeries> DigitalLineSeries
        {
            get
            {
                return m_listDigitalLineSeries;
            }

            set
            {
                m_listDigitalLineSeries = value;

                if (m_listDigitalLineSeries != null)
                {
                    foreach (DigitalLineSeries series in m_listDigitalLineSeries)
                    {
                        if (series != null)
                        {
                            series.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listDigitalLineSeries = new List<DigitalLineSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of StockSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Stock data series list")]
        public List<StockSeries> StockSeries
        {
            get
            {
                return m_listStockStickSeries;
            }

            set
            {
                // The field name differs from the property name, but this is the list returned by
                // StockSeries.
                m_listStockStickSeries = value;

                if (m_listStockStickSeries != null)
                {
                    foreach (StockSeries stock in m_listStockStickSeries)
                    {
                        if (stock != null)
                        {
                            stock.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listStockStickSeries = new List<StockSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of LineCollection objects.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Line segment collection list")]
        public List<LineCollection> LineCollections
        {
            get
            {
                return m_listLineCollections;
            }

            set
            {
                m_listLineCollections = value;

                if (m_listLineCollections != null)
                {
                    foreach (LineCollection lineCollection in m_listLineCollections)
                    {
                        if (lineCollection != null)
                        {
                            lineCollection.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listLineCollections = new List<LineCollection>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of IntensityGridSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Intensity grid series list")]
        public List<IntensityGridSeries> IntensityGridSeries
        {
            get
            {
                return m_listIntensityGridSeries;
            }

            set
            {
                // Intensity grids attached here are drawn with the shared scratch data held in
                // IntensityIntermediateData.
                m_listIntensityGridSeries = value;

                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries intensityGrid in m_listIntensityGridSeries)
                    {
                        if (intensityGrid != null)
                        {
                            intensityGrid.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listIntensityGridSeries = new List<IntensityGridSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of IntensityMeshSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Intensity mesh series list")]
        public List<IntensityMeshSeries> IntensityMeshSeries
        {
            get
            {
                return m_listIntensityMeshSeries;
            }

            set
            {
                m_listIntensityMeshSeries = value;

                if (m_listIntensityMeshSeries != null)
                {
                    foreach (IntensityMeshSeries intensityMesh in m_listIntensityMeshSeries)
                    {
                        if (intensityMesh != null)
                        {
                            intensityMesh.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listIntensityMeshSeries = new List<IntensityMeshSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }
        
        /// <summary>
        /// <para>
        /// List of HighLowSeries
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("High-low series list")]
        public List<HighLowSeries> HighLowSeries
        {
            get
            {
                return m_listHighLowSeries;
            }

            set
            {
                m_listHighLowSeries = value;

                if (m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries hlSeries in m_listHighLowSeries)
                    {
                        if (hlSeries != null)
                        {
                            hlSeries.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listHighLowSeries = new List<HighLowSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of AreaSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Area series list")]
        public List<AreaSeries> AreaSeries
        {
            get
            {
                return m_listAreaSeries;
            }

            set
            {
                m_listAreaSeries = value;

                if (m_listAreaSeries != null)
                {
                    foreach (AreaSeries areaSeries in m_listAreaSeries)
                    {
                        if (areaSeries != null)
                        {
                            areaSeries.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listAreaSeries = new List<AreaSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of ConstantLine object.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Constant lines list")]
        public List<ConstantLine> ConstantLines
        {
            get
            {
                return m_listConstantLineSeries;
            }

            set
            {
                m_listConstantLineSeries = value;

                if (m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine series in m_listConstantLineSeries)
                    {
                        if (series != null)
                        {
                            series.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listConstantLineSeries = new List<ConstantLine>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of Band object.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Bands list")]
        public List<Band> Bands
        {
            get
            {
                return m_listBands;
            }

            set
            {
                m_listBands = value;

                if (m_listBands != null)
                {
                    foreach (Band series in m_listBands)
                    {
                        if (series != null)
                        {
                            series.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listBands = new List<Band>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of BarSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Bar series list")]
        public List<BarSeries> BarSeries
        {
            get
            {
                return m_listBarSeries;
            }

            set
            {
                m_listBarSeries = value;

                if (m_listBarSeries != null)
                {
                    foreach (BarSeries barSeries in m_listBarSeries)
                    {
                        if (barSeries != null)
                        {
                            barSeries.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listBarSeries = new List<BarSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// List of PolygonSeries.
        /// </para>
        /// </summary>
        [Category("ChartSeries")]
        [Description("Polygon series list")]
        public List<PolygonSeries> PolygonSeries
        {
            get
            {
                return m_listPolygonSeries;
            }

            set
            {
                m_listPolygonSeries = value;

                if (m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygonSeries in m_listPolygonSeries)
                    {
                        if (polygonSeries != null)
                        {
                            polygonSeries.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listPolygonSeries = new List<PolygonSeries>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// LineSeriesCursor list. LineSeriesCursors are used for tracking points and values in line series.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Line series tracking cursors")]
        public List<LineSeriesCursor> LineSeriesCursors
        {
            get
            {
                return m_listCursors;
            }

            set
            {
                // Cursors are stored by reference like the series lists. Only cursors present at
                // assignment time get this view as owner.
                m_listCursors = value;
                if (m_listCursors != null)
                {
                    foreach (LineSeriesCursor cursor in m_listCursors)
                    {
                        if (cursor != null)
                        {
                            cursor.SetOwner(this);
                        }
                    }
                }
                else
                {
                    //Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listCursors = new List<LineSeriesCursor>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        // *** OTHER ***

        /// <summary>
        /// <para>
        /// List of ChartEventMarker objects. 
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Chart event markers")]
        public List<ChartEventMarker> ChartEventMarkers
        {
            get
            {
                return m_listChartEventMarkers;
            }

            set
            {
                // This is stored by reference. Whether DropOldEventMarkers later removes items
                // from this list is not decided here.
                m_listChartEventMarkers = value;

                if (m_listChartEventMarkers != null)
                {
                    foreach (ChartEventMarker eventMarker in m_listChartEventMarkers)
                    {
                        if (eventMarker != null)
                        {
                            eventMarker.SetOwner(this);
                        }
                    }
                }
                else
                {
                    //Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listChartEventMarkers = new List<ChartEventMarker>();
                }

                ChangesMade(this, this, 0, "");

            }
        }

        /// <summary>
        /// <para>
        /// Map. If set to null, a new map is created on the X and Y axes indicated by the aspect ratio settings of zoomPanOptions.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Maps.")]
        public Map Maps
        {
            get
            {
                return m_map;                
            }

            set
            {
                // Only a different instance is disposed. Assigning the map already held keeps it
                // alive. The old map is disposed before the new value is stored, so any other
                // holder of the old map is left with a disposed object.
                if(m_map != value && m_map != null)
                {
                    m_map.Dispose();
                }
                m_map = value;

                // A non-null map is given this view as owner. Assigning null instead builds a
                // replacement map in the branch below, so after this setter returns the view still
                // holds a map, unless the index lookup below throws.
                if (m_map != null)
                {
                    m_map.SetOwner(this);

                }
                else
                {
                    // Both indices fall back to 0 when the zoom-pan options or their aspect ratio
                    // settings are missing. The replacement map then uses the first X axis and the
                    // first Y axis.
                    int ixi = 0, iyi = 0;
                    if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
                    {
                        ixi = m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
                        iyi = m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                    }

                    // Precondition: m_listXAxes must hold index ixi and m_listYAxes must hold
                    // index iyi. If the aspect ratio points at Y axis 3 while only two Y axes
                    // exist, the indexer throws ArgumentOutOfRangeException. By then m_map already
                    // holds null.
                    m_map = new Map(this, m_listXAxes[ixi] , m_listYAxes[iyi]);
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// Specifies automatic title placement settings.
        /// </summary>
        [Category("Chart")]
        [Description("Automatic title placement settings.")]
        public AutoLabelLocator TitlesAutoPlacement
        {
            get
            {
                return m_autoLabelLocator;
            }

            set
            {
                // The locator is applied first, then the change is signalled.
                SetAutoLabelLocator(value);
                ChangesMade(this, this, 0, "");
            }
        }
              
        /// <summary>
        /// <para>
        /// LegendBoxes
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("ViewXY LegendBoxes.")]
        public List<LegendBoxXY> LegendBoxes
        {
            get
            {
                return m_listLegendBoxes;
            }
            set
            {
                // Null legend boxes are kept in the list and left without an owner.
                m_listLegendBoxes = value;

                if (m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY b in m_listLegendBoxes)
                    {
                        if (b != null)
                        {
                            b.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // Could be null, if class object is de-serialized into the design surface for some reason, and constructor not used.
                    m_listLegendBoxes = new List<LegendBoxXY>();
                }

                ChangesMade(this, this, 0, "");
            }
        }

        /// <summary>
        /// <para>
        /// Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.")]
        [DefaultValue(false)]
        public bool AutoSpaceLegendBoxes
        {
            get
            {
                return m_bAutoSpaceLegendBoxes;
            }

            set
            {
                // A change is signalled only when the value actually differs, and it passes 1024
                // as the third argument where the other setters here pass 0.
                if (m_bAutoSpaceLegendBoxes != value)
                {
                    m_bAutoSpaceLegendBoxes = value;
                    ChangesMade(this, this, 1024, "");
                }
            }
        }


        /// <summary>
        /// <para>
        /// Use multithreading for block series types.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Use multithreading for block series types.")]
        public bool UseMultithreadingForBlockSeries
        {
            get
            {
                return m_bUseMultithreadingForBlockSeries;
            }

            set
            {
                // Setting the current value again does nothing. Only a real change signals a
                // redraw.
                if (value != m_bUseMultithreadingForBlockSeries)
                {
                    m_bUseMultithreadingForBlockSeries = value;
                    ChangesMade(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// <para>
        /// Data cursor. Data cursor shows series data value at or near mouse position.
        /// </para>
        /// </summary>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursor.DataCursorXY DataCursor
        {
            get
            {
                return m_dataCursor;
            }

            set
            {
                // The cursor is set before signalling, so a redraw triggered by ChangesMade sees
                // the new cursor.
                SetDataCursor(value);
                ChangesMade(this, this, 0, "");
            }
        }



        #endregion // Public members

        private void ResetIntensityIntermediateData()
        {
            // This clears only the four index bounds and the render mode. The range points, both
            // axes and m_bValid keep their previous values, unlike ResetValues.
            m_intensityIntermediateData.m_iMinVcolumn = m_intensityIntermediateData.m_iMinVrow = m_intensityIntermediateData.m_iMaxVcolumn = m_intensityIntermediateData.m_iMaxVrow = 0;
            m_intensityIntermediateData.m_renderMode = IntensityRenderMode.None;
        }

        /// <summary>
        /// This is scratch state for drawing intensity grids. It holds column and row index bounds,
        /// two range points, the axes in use, a render mode and a validity flag.
        /// </summary>
        internal class IntensityIntermediateData
        {
            public int m_iMinVcolumn;
            public int m_iMaxVcolumn;

            public int m_iMinVrow;
            public int m_iMaxVrow;

            public PointFloat m_ptXVatrange;
            public PointFloat m_ptYVatrange;

            public AxisY m_yAxis;
            public AxisX m_xAxis;

            public IntensityRenderMode m_renderMode;
            public bool m_bValid;

            /// <summary>
            /// Fields start at their defaults: bounds 0, axes null, m_bValid false. The bounds only
            /// become sentinels once SetInitialValues is called.
            /// </summary>
            public IntensityIntermediateData()
            {
            }

            internal void SetInitialValues()
            {
                // These are sentinel starting values: the min is int.MaxValue and the max is
                // int.MinValue, so any real index is below the min and above the max. Until an
                // index is recorded, min > max marks an empty range. If only column 7 is then
                // compared in, both column bounds become 7.
                m_iMinVcolumn = m_iMinVrow = int.MaxValue;
                m_iMaxVcolumn = m_iMaxVrow = int.MinValue;
            }

            internal void ResetValues()
            {
                // Unlike SetInitialValues, this leaves min == max == 0, which is not empty by the
                // min > max test. Validity is cleared separately below.
                m_iMinVcolumn = 0;
                m_iMaxVcolumn = 0;
                m_iMinVrow = 0;
                m_iMaxVrow = 0;

                // Both range points go back to the origin.
                m_ptXVatrange.X = 0;
                m_ptXVatrange.Y = 0;
                m_ptYVatrange.X = 0;
                m_ptYVatrange.Y = 0;
                // Axis references are dropped, so the scratch data refers to no axis after a
                // reset.
                m_yAxis = null;
                m_xAxis = null;
                m_renderMode = IntensityRenderMode.None;
                // This is cleared last, after every other field has been reset.
                m_bValid = false;
            }
        }       
    }
}
