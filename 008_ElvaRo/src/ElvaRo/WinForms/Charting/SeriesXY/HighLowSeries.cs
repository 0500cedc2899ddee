using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// HighLow series.
    /// </summary>
    [Serializable]
    [Description("HighLow series.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class HighLowSeries : HighLowSeriesBase
    {
        // Wait flag passed on property changes.
        private const uint BufferSwapWaitTime = 32;

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public HighLowSeries()
            : base()
        {
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner ViewXY.</param>
        /// <param name="axisX">X axis.</param>
        /// <param name="axisY">Y axis.</param>
        public HighLowSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
            Construct();
        }

        /// <summary>
        /// Constructs the HighLowSeries.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            CreateLineStyleLow();
            CreateLineStyleHigh();
            CreatePointStyleHigh();
            CreatePointStyleLow();
            CreateTitle();

            #region Set default values
            // Pushes the fill held after base construction into ReverseFill; ReverseFillChanged
            // then finds the same reference and returns.
            SetCurrentValue(ReverseFillProperty, m_fillReverse);
            #endregion
        }

        /// <summary>
        /// Creates the default title.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = "High-Low";
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            // Any font reference already on the title is disposed before a new lock and font
            // reference replace it.
            if (m_title.m_fontRef != null)
            {
                m_title.m_fontRef.Dispose();
            }
            m_title.m_font = global::gtaxq.uwaha(global::gtaxp.mytnx);
            m_title.m_fontRef = ChartExtensions.ToFont(m_title.m_font, m_title);

            ChartTools.AssignColor(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);

            // These are changeble.
            m_title.m_shadow.Style = m_title.m_shadow.m_style;

            // Call DependencyObject.SetCurrentValue() to change property value without the expense of precedence calculations of binding/animations.
            m_title.Text = m_title.m_strTitleText;
            m_title.HorizontalAlign = m_title.m_enumHorizAlign;
            m_title.VerticalAlign = m_title.m_enumVertAlign;
            m_title.Font = m_title.m_fontRef;
            m_title.Color = ChartExtensions.ToColor(m_title.m_color);
        }

        // PointStyleHigh default setup
        // Create it only for efficiency
        protected virtual void CreatePointStyleHigh()
        {
            m_pointStyleHigh = new PointShapeStyle(this);

            #region Default values
            m_pointStyleHigh.m_enumShape = Shape.Rectangle;
            #endregion

            // Call DependencyObject.SetCurrentValue() to change property value without the expense of precedence calculations of binding/animations.
            m_pointStyleHigh.Shape = m_pointStyleHigh.m_enumShape;

            // m_pointStyleHigh is assigned first, so the PointStyleHighChanged call this triggers
            // finds the same reference and returns without calling SetPointStyleHigh again.
            SetCurrentValue(PointStyleHighProperty, m_pointStyleHigh);
        }

        // PointStyleLow default setup
        // Create it only for efficiency
        protected virtual void CreatePointStyleLow()
        {
            m_pointStyleLow = new PointShapeStyle(this);

            #region Default values
            m_pointStyleLow.m_enumShape = Shape.Triangle;
            #endregion

            // Call DependencyObject.SetCurrentValue() to change property value without the expense of precedence calculations of binding/animations.
            m_pointStyleLow.Shape = m_pointStyleLow.m_enumShape;

            // The field is set before publishing, so PointStyleLowChanged returns at its reference
            // check.
            SetCurrentValue(PointStyleLowProperty, m_pointStyleLow);
        }

        // LineStyleLow default setup
        // Create it only for efficiency
        protected virtual void CreateLineStyleLow()
        {
            // Create attribs
            m_lineStyleLow = new LineStyle(this);

            // Assign default values to attribs
            #region Default values
            m_lineStyleLow.m_dWidth = 2f;
            m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;
            ChartTools.AssignColor(ref m_lineStyleLow.natja, ColorRD.Red, ref m_lineStyleLow.m_colorUI);
            #endregion

            // Set current value of dependency property LineStyleLow too
            SetCurrentValue(LineStyleLowProperty, m_lineStyleLow);
        }
        #endregion

        #region CreateLineStyleHigh
        // LineStyleHigh default setup, based on the base line style.
        private void CreateLineStyleHigh()
        {
            base.CreateLineStyle();

            // base.CreateLineStyle fills m_lineStyle, so publishing that same reference makes
            // LineStyleHighChanged return at its reference check.
            SetCurrentValue(LineStyleHighProperty, m_lineStyle);
        }
        #endregion

        /// <summary>
        /// Dispose all resources by this instance.
        /// </summary>
        /// <param name="disposing">
        /// true to releases both managed and unmanaged resources; 
        /// false to releases only unmanaged resources
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Public Interface
        /// <summary>
        /// Gets HighLowSeries line style. This property is not browsable. Use LineStyleHigh instead.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override LineStyle LineStyle
        {
            get
            {
                // m_lineStyle is the field LineStyleHigh writes, so this returns the high edge
                // style.
                return m_lineStyle;
            }
        }

        /// <summary>
        /// Gets HighLowSeries point style. This property is not browsable. Use PointStyleHigh instead.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override PointShapeStyle PointStyle
        {
            get { return m_pointStyle; }
        }

        /// <summary>
        /// Gets points visibility. This property is not browsable. Use PointsVisibleLow and PointsVisibleHigh instead.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool PointsVisible
        {
            get { return m_bPointsVisible; }
        }

        /// <summary>
        /// Gets line visibility. This property is not browsable. Use LineVisibleLow and LineVisibleHigh instead.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool LineVisible
        {
            // m_bLineVisible is the field LineVisibleHigh writes, so this reflects high line
            // visibility.
            get { return m_bLineVisible; }
        }

        // Native Set for ReverseFill property.
        private void SetReverseFill(Fill value)
        {
            m_fillReverse = value;

            if (value != null)
            {
                value.ChangeParentChartNode(this);
            }
            else
            {
                CreateReversedFill();
            }
        }

        // Native Set for LineStyleLow property.
        private void SetLineStyleLow(LineStyle value)
        {
            // SetMember: the old member is disposed when another replaces it; null creates the default.
            if (m_lineStyleLow != null && !object.ReferenceEquals(m_lineStyleLow, value)) { m_lineStyleLow.Dispose(); }
            m_lineStyleLow = value;
            if (value != null) { value.ChangeParentChartNode(this); } else { CreateLineStyleLow(); }
        }

        // Native Set for PointStyleLow property.
        private void SetPointStyleLow(PointShapeStyle value)
        {
            // SetMember: the old member is disposed when another replaces it; null creates the default.
            if (m_pointStyleLow != null && !object.ReferenceEquals(m_pointStyleLow, value)) { m_pointStyleLow.Dispose(); }
            m_pointStyleLow = value;
            if (value != null) { value.ChangeParentChartNode(this); } else { CreatePointStyleLow(); }
        }

        // Native Set for PointStyleHigh property.
        private void SetPointStyleHigh(PointShapeStyle value)
        {
            m_pointStyleHigh = value;

            if (value != null)
            {
                value.ChangeParentChartNode(this);
            }
            else
            {
                // A null style is not kept: CreatePointStyleHigh builds a fresh default and
                // publishes it back, so PointStyleHigh reads non-null afterwards.
                CreatePointStyleHigh();
            }
        }

        /// <summary>
        /// Clear all point data of the series.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            HighLowSeriesPoint[] clearPoints = new HighLowSeriesPoint[0]; // Clear

            // Call DependencyObject.SetCurrentValue() to avoid the precedence calculations of binding/animations
            // and to change the PropertyChanged() ONLY for the property changed handlers.
            SetCurrentValue(PointsProperty, clearPoints);
        }

        /// <summary>
        /// Get one point of the series from data buffer.
        /// </summary>
        /// <param name="index">Index of the point to retrieve from the data buffer</param>
        /// <param name="point">Output parameter, the point returned by this function</param>
        /// <returns>
        /// True if successful, false if the point cannot be found from the data buffer or data is null
        /// </returns>
        public bool GetPoint(int index, out HighLowSeriesPoint point)
        {
            point = new HighLowSeriesPoint();

            // Bounded by m_pointCount, not the buffer length, since the buffer carries spare
            // slots. On failure, point is a new default point rather than unassigned.
            if (index < 0 || index >= m_iPointCount)
            {
                return false;
            }
            point.X = m_points[index].X;
            point.YHigh = m_points[index].YHigh;
            point.YLow = m_points[index].YLow;

            return true;
        }

        /// <summary>
        /// Add new data to series.
        /// </summary>
        /// <param name="values">New data in array</param>
        /// <returns>The number of points currently in the series data buffer</returns>
        public int AddValues(HighLowSeriesPoint[] values)
        {
            // Null or empty input changes nothing and raises no DataChanged; the current count is
            // still returned.
            if (values == null || values.Length == 0)
            {
                return m_iPointCount;
            }

            HandlePointsChanged(values, true);

            return m_iPointCount;
        }

        /// <summary>
        /// Copies new points into the data buffer and reports the change.
        /// </summary>
        /// <param name="values">New points</param>
        /// <param name="append">True to grow the buffer when the new points do not fit</param>
        internal void HandlePointsChanged(HighLowSeriesPoint[] values, bool append)
        {
            if (values == null || (append && values.Length == 0))
            {
                return;
            }

            lock (m_lockPointsChanged)
            {
                bool sweepingPastMaximum;

                // Only the append path grows the buffer; with append false, PointsChanged has
                // already sized it to fit. The new size is 1.5 times the needed count. For
                // example, 100 stored plus 20 new gives 6 * 120 / 4 = 180 slots, so later appends
                // copy nothing until 180 is exceeded.
                if (append && m_iPointCount + values.Length > m_points.Length)
                {
                    // Grow the buffer with some extra room.
                    int newSize = 6 * (m_iPointCount + values.Length) / 4;
                    HighLowSeriesPoint[] newPoints = null;
                    try
                    {
                        newPoints = new HighLowSeriesPoint[newSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // One retry after a forced full collection; a second failure is reported
                        // to the chart as a recoverable memory error.
                        GC.Collect();
                        try
                        {
                            newPoints = new HighLowSeriesPoint[newSize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory when adding points.", ex.StackTrace, false, ex);
                        }
                    }
                    Array.Copy(m_points, newPoints, m_iPointCount);
                    m_points = newPoints;
                }

                // New points always go after the first m_pointCount entries, never over them.
                // Slots past m_pointCount are spare capacity only.
                Array.Copy(values, 0, m_points, m_iPointCount, values.Length);
                m_iPointCount += values.Length;
                UpdateDrawData();

                // Update point count statistics
                m_stat.PointCount = m_iPointCount;
                if (m_iPointCount > 0)
                {
                    // XMin and XMax come from the first and last stored points, so they give the
                    // true range only when points arrive in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointCount - 1].X;
                }

                sweepingPastMaximum = false;
                if (ChartExtensions.IsValid(m_Chart, false) && m_axisX != null)
                {
                    // In sweeping scroll mode with the scroll position past the axis maximum, flag
                    // 0 is left false. Flag 1 and m_bPointsChanged are set on every change.
                    sweepingPastMaximum = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }
                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !sweepingPastMaximum;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                m_bPointsChanged = true;
            }

            // Raised after the lock is released, so DataChanged handlers run without holding
            // m_oLockPoints.
            ExecPropertyChanged(this, this, 0u, "");
        }

        #region I/O
        /// <summary>
        /// Load data from .csv file.
        /// </summary>
        /// <param name="file">CSV file path</param>
        /// <param name="separator">Value separator character</param>
        /// <returns>
        /// True if successful, false if failed
        /// </returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.FileExists(file))
                return false;

            List<HighLowSeriesPoint> csvPoints = new List<HighLowSeriesPoint>();

            char separatorChar, separatorCharCSV;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separatorChar, out separatorCharCSV);

            #region Local Function
            ChartTools.CsvLineReader readPoint = s =>
            {
                // StringSplitOptions.None keeps empty fields. With ';' as separator, "1;;2" splits
                // into three fields with an empty middle one and passes the count check. A
                // trailing separator, as in "1;2;3;", gives four fields and the row is rejected.
                var p = s.Split(new char[] { separatorChar }, StringSplitOptions.None);

                if (p.Length != 3)
                    return false;

                HighLowSeriesPoint hlp = new HighLowSeriesPoint();

                hlp.X = SafeParse(p[0]);
                hlp.YHigh = SafeParse(p[1]);
                hlp.YLow = SafeParse(p[2]);

                csvPoints.Add(hlp);

                return true;
            };
            #endregion

            var readme = ChartTools.ReadCsvFile(file, separator, readPoint);

            // Points are replaced only when the whole read reports success; otherwise the current
            // data stays. Assigning Points goes through PointsChanged, so the loaded rows replace
            // all existing points rather than being appended.
            if (readme.Item1 == true)
                Points = csvPoints.ToArray();

            return readme.Item1;
        }

        /// <summary>
        /// Export current data to .csv file.
        /// </summary>
        /// <param name="file">CSV file path</param>
        /// <param name="separator">Value separator character</param>
        /// <returns>
        /// True if successful, false if failed.
        /// </returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // Report.
            bool bSuccessful = false;

            // File.CreateText below overwrites any existing file at this path.
            ChartTools.DeleteFile(file);

            // Open file
            using (StreamWriter writer = File.CreateText(file))
            {
                // Only the first m_pointCount entries are written below, so spare buffer slots
                // never reach the file.
                if (m_points != null)
                {
                    // Get indexes for separator characters and data value modificator.
                    char separatorChar, separatorCharCSV;

                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separatorChar, out separatorCharCSV);

                    #region Write header
                    // Header and rows both use three fields in x, high, low order, the layout the
                    // LoadFromCSV parser accepts.
                    writer.WriteLine("x" + separatorChar + "y high" + separatorChar + "y low");
                    #endregion

                    #region Write data rows
                    // Loop and export all stored points.
                    for (int i = 0; i < m_iPointCount; i++)
                    {
                        // Get point.
                        HighLowSeriesPoint point = m_points[i];

                        // Construct row for the point to export.
                        string szRow = string.Format("{0}" + separatorChar +
                                                     "{1}" + separatorChar +
                                                     "{2}",
                                                     ChartTools.DoubleValueToLineCSV(point.X, separatorCharCSV),
                                                     ChartTools.DoubleValueToLineCSV(point.YHigh, separatorCharCSV),
                                                     ChartTools.DoubleValueToLineCSV(point.YLow, separatorCharCSV));

                        // Write row.
                        writer.WriteLine(szRow);
                    }
                    #endregion
                }

                bSuccessful = true;
            }

            return bSuccessful;
        }
        #endregion

        /// <summary>
        /// Handles the changed event for ReverseFill property.
        /// </summary>
        internal static void ReverseFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            Fill value = (Fill)e.NewValue;
            if (Object.ReferenceEquals(obj.m_fillReverse, value)) return;
            obj.SetReverseFill(value);
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for LineStyleHigh property.
        /// </summary>
        internal static void LineStyleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            LineStyle value = (LineStyle)e.NewValue;
            if (Object.ReferenceEquals(obj.m_lineStyle, value)) return;
            if (obj.m_lineStyle != null && !object.ReferenceEquals(obj.m_lineStyle, value)) { obj.m_lineStyle.Dispose(); }
            obj.m_lineStyle = value;
            if (value != null) { value.ChangeParentChartNode(obj); } else { obj.CreateLineStyleHigh(); }
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for LineStyleLow property.
        /// </summary>
        internal static void LineStyleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            LineStyle value = (LineStyle)e.NewValue;
            if (Object.ReferenceEquals(obj.m_lineStyleLow, value)) return;
            obj.SetLineStyleLow(value);
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for PointStyleLow property.
        /// </summary>
        internal static void PointStyleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            PointShapeStyle value = (PointShapeStyle)e.NewValue;
            if (Object.ReferenceEquals(obj.m_pointStyleLow, value)) return;
            obj.SetPointStyleLow(value);
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for PointStyleHigh property.
        /// </summary>
        internal static void PointStyleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            PointShapeStyle value = (PointShapeStyle)e.NewValue;
            if (Object.ReferenceEquals(obj.m_pointStyleHigh, value)) return;
            obj.SetPointStyleHigh(value);
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for LineVisibleHigh property.
        /// </summary>
        internal static void LineVisibleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (obj.m_bLineVisible == value) return;
            obj.m_bLineVisible = value;
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for LineVisibleLow property.
        /// </summary>
        internal static void LineVisibleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (obj.m_bLineVisibleLow == value) return;
            obj.m_bLineVisibleLow = value;
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for PointsVisibleLow property.
        /// </summary>
        internal static void PointsVisibleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (obj.m_bPointsVisibleLow == value) return;
            obj.m_bPointsVisibleLow = value;
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }

        /// <summary>
        /// Handles the changed event for PointsVisibleHigh property.
        /// </summary>
        internal static void PointsVisibleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (obj.m_bPointsVisibleHigh == value) return;
            obj.m_bPointsVisibleHigh = value;
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Handles the changed event for Points property.
        /// </summary>
        internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries obj = (HighLowSeries)d;
            var newValue = (HighLowSeriesPoint[])e.NewValue;
            // Needed to stop re-entry: UpdateDrawData pushes m_points back into Points, which
            // raises this handler again with the series' own buffer, and this reference check
            // returns before that buffer is reallocated and emptied.
            if (obj.m_points == newValue) return;
            // This lock is taken before HandlePointsChanged takes m_oLockPoints, so this path
            // always nests the two locks in that order.
            lock (obj.m_lockPointsChanged)
            {
                // Allocate the buffer.
                if (newValue != null)
                {
                    // The buffer is sized exactly to the new array and the count is reset to 0, so
                    // the copy that follows fits without growing.
                    obj.m_points = new HighLowSeriesPoint[newValue.Length];
                }
                else
                {
                    // A null array leaves an empty buffer, which HandlePointsChanged reports like
                    // any other replacement.
                    obj.m_points = new HighLowSeriesPoint[0];
                }

                // set amount of points
                obj.m_iPointCount = 0;

                // Update point count statistics
                obj.m_stat.PointCount = 0;

                // Report to series (buffer) that new data is available.
                obj.HandlePointsChanged(newValue ?? new HighLowSeriesPoint[0], false);
            }
            // Report a property change situation; but ensure the DirectX graphics have updated.
            obj.InvalidateChart(BufferSwapWaitTime, null);
        }
        #endregion

        #region Miscellaneous
        /// <summary>
        /// Refreshes the DrawData.
        /// </summary>
        internal override void UpdateDrawData()
        {
            base.UpdateDrawData();

            #region Update Dependency Properties
            // Publishes the internal buffer itself, spare slots included; PointsChanged recognises
            // the reference and returns.
            SetCurrentValue(PointsProperty, m_points);
            #endregion
        }
        #endregion

        #region Dependency Property Fields

        /// <summary>
        /// Reverse fill for the high side of the series.
        /// </summary>
        [Description("Gets or sets reverse fill. This is a dependency property.")]
        public Fill ReverseFill
        { 
            get
            {
                return (Fill)GetValue(ReverseFillProperty);
            }

            set
            {
                SetValue(ReverseFillProperty, value);
            }
        }

        public static readonly DependencyProperty ReverseFillProperty =
            DependencyProperty.Register(
                @"ReverseFill",
                typeof(Fill),
                typeof(HighLowSeries),
                new PropertyMetadata(null, ReverseFillChanged));

        /// <summary>
        /// Line style of the high edge of the series.
        /// </summary>
        [Description("Gets or sets line style for high edge. This is a dependency property.")]
        public LineStyle LineStyleHigh
        {
            get
            {
                return (LineStyle)GetValue(LineStyleHighProperty);
            }

            set
            {
                SetValue(LineStyleHighProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name "LineStyle", not "LineStyleHigh"; lookups by registered name
        /// must use that string.
        /// </summary>
        public static readonly DependencyProperty LineStyleHighProperty =
            DependencyProperty.Register(
                @"LineStyle",
                typeof(LineStyle),
                typeof(HighLowSeries),
                new PropertyMetadata(null, LineStyleHighChanged));

        /// <summary>
        /// Line style of the low edge of the series.
        /// </summary>
        [Description("Gets or sets line style for low edge. This is a dependency property.")]
        public LineStyle LineStyleLow
        {
            get
            {
                return (LineStyle)GetValue(LineStyleLowProperty);
            }

            set
            {
                SetValue(LineStyleLowProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name "LineStyle2", not "LineStyleLow"; lookups by registered name
        /// must use that string.
        /// </summary>
        public static readonly DependencyProperty LineStyleLowProperty =
            DependencyProperty.Register(
                @"LineStyle2",
                typeof(LineStyle),
                typeof(HighLowSeries),
                new PropertyMetadata(null, LineStyleLowChanged));

        /// <summary>
        /// Point style of the low edge of the series.
        /// </summary>
        [Description("Gets or sets point style low. This is a dependency property.")]
        public PointShapeStyle PointStyleLow
        {
            get
            {
                return (PointShapeStyle)GetValue(PointStyleLowProperty);
            }

            set
            {
                SetValue(PointStyleLowProperty, value);
            }
        }

        public static readonly DependencyProperty PointStyleLowProperty =
            DependencyProperty.Register(
                @"PointStyleLow",
                typeof(PointShapeStyle),
                typeof(HighLowSeries),
                new PropertyMetadata(null, PointStyleLowChanged));

        /// <summary>
        /// Point style of the high edge of the series.
        /// </summary>
        [Description("Gets or sets point style high. This is a dependency property.")]
        public PointShapeStyle PointStyleHigh
        {
            get
            {
                return (PointShapeStyle)GetValue(PointStyleHighProperty);
            }

            set
            {
                SetValue(PointStyleHighProperty, value);
            }
        }

        public static readonly DependencyProperty PointStyleHighProperty =
            DependencyProperty.Register(
                @"PointStyleHigh",
                typeof(PointShapeStyle),
                typeof(HighLowSeries),
                new PropertyMetadata(null, PointStyleHighChanged));

        /// <summary>
        /// Gets or sets LineVisibleHigh value.
        /// </summary>
        [Description("Gets or sets high line visibility. This is a dependency property."), DefaultValue(true)]
        public bool LineVisibleHigh
        {
            get
            {
                return (bool)GetValue(LineVisibleHighProperty);
            }

            set
            {
                SetValue(LineVisibleHighProperty, value);
            }
        }

        public static readonly DependencyProperty LineVisibleHighProperty =
            DependencyProperty.Register(
                @"LineVisibleHigh",
                typeof(bool),
                typeof(HighLowSeries),
                new PropertyMetadata(true, LineVisibleHighChanged));

        /// <summary>
        /// Gets or sets LineVisibleLow value.
        /// </summary>
        [Description("Gets or sets low line visibility. This is a dependency property."), DefaultValue(true)]
        public bool LineVisibleLow
        {
            get
            {
                return (bool)GetValue(LineVisibleLowProperty);
            }

            set
            {
                SetValue(LineVisibleLowProperty, value);
            }
        }

        public static readonly DependencyProperty LineVisibleLowProperty =
            DependencyProperty.Register(
                @"LineVisibleLow",
                typeof(bool),
                typeof(HighLowSeries),
                new PropertyMetadata(true, LineVisibleLowChanged));

        /// <summary>
        /// Gets or sets PointsVisibleLow value.
        /// </summary>
        [Description("Gets or sets low points visibility. This is a dependency property."), DefaultValue(false)]
        public bool PointsVisibleLow
        {
            get
            {
                return (bool)GetValue(PointsVisibleLowProperty);
            }

            set
            {
                SetValue(PointsVisibleLowProperty, value);
            }
        }

        public static readonly DependencyProperty PointsVisibleLowProperty =
            DependencyProperty.Register(
                @"PointsVisibleLow",
                typeof(bool),
                typeof(HighLowSeries),
                new PropertyMetadata(false, PointsVisibleLowChanged));

        /// <summary>
        /// Gets or sets PointsVisibleHigh value.
        /// </summary>
        [Description("Gets or sets high points visibility. This is a dependency property."), DefaultValue(false)]
        public bool PointsVisibleHigh
        {
            get
            {
                return (bool)GetValue(PointsVisibleHighProperty);
            }

            set
            {
                SetValue(PointsVisibleHighProperty, value);
            }
        }

        public static readonly DependencyProperty PointsVisibleHighProperty =
            DependencyProperty.Register(
                @"PointsVisibleHigh",
                typeof(bool),
                typeof(HighLowSeries),
                new PropertyMetadata(false, PointsVisibleHighChanged));

        /// <summary>
        /// Gets or sets points collection.
        /// </summary>
        [Description("Gets or sets points collection. This is a dependency property.")]
        public HighLowSeriesPoint[] Points
        {
            get
            {
                // After any add, this returns the series' internal buffer, whose length can exceed
                // PointCount because of the spare room left when growing. Entries past PointCount
                // are unused.
                return GetValue(PointsProperty) as HighLowSeriesPoint[];
            }

            set
            {
                SetValue(PointsProperty, value);
            }
        }

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(
                "Points",
                typeof(HighLowSeriesPoint[]),
                typeof(HighLowSeries),
                new PropertyMetadata(null, PointsChanged));
        #endregion

        #region LibraryFactory_Freezable
        #endregion
    }
}
