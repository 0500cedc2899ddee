/*
 * Implements a chart series that stores points carrying an X value with a high and a low Y value,
 * and exposes separate line, point-shape and visibility settings for the high and low edges plus a
 * reverse fill. Construct builds default style objects and mirrors each into its dependency
 * property. Point data flows in through Points, AddValues or LoadFromCSV; all three end in
 * AddValues_Internal, which fills the internal buffer under a lock, refreshes statistics and
 * redraw flags, and writes the buffer back into Points through UpdateValueRange. The
 * property-changed callbacks ignore values already held, store the new one and then notify the
 * chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// HighLowSeries defines an H/L graph.
	/// </summary>
	[Serializable]
    [Description("HighLow series.")]
	public class HighLowSeries : HighLowSeriesBase
    {
        #region Public

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public HighLowSeries()
        {
            // Both constructors end here, so each default style and title exists before the series
            // is used.
            Construct();
        }

		/// <summary>
		/// HighLowSeries constructor.
		/// </summary>
		/// <param name="owner">Owner ViewXY.</param>
		/// <param name="axisX">X-Axis.</param>
        /// <param name="axisY">Y-Axis.</param>
		public HighLowSeries(
			ViewXY owner,
			AxisX axisX,
			AxisY axisY)
			: base(owner, axisX, axisY)
		{
			// The base constructor receives the owner view and axes first; the default styles are
			// built after it returns.
			Construct();
		}

        /// <summary>
        /// Constructor fuctions of the HighLowSeries class.
        /// </summary>
        protected override void Construct ()
		{
			// Base setup runs first because CreateLineStyleHigh and CreateTitle reuse members the
			// base class creates.
			base.Construct();

            // Each Create call assigns its backing field before pushing it into the matching
            // dependency property, so the property callbacks find the same reference and return
            // early.
            CreateLineStyleLow ();
			
			CreateLineStyleHigh();

            CreatePointStyleHigh();
            CreatePointStyleLow();
            CreateTitle();

            // Mirrors whatever m_fillReverse holds after base setup into ReverseFill; the callback
            // then sees the same reference and skips rebuilding it.
            this.SetCurrentValue(ReverseFillProperty, m_fillReverse);
        }

		#endregion

        /// <summary>
        /// Removes this from parent if there is.
        /// </summary>
		internal override void RemoveFromParent(ChartNode oChild)
		{
			// Removal only happens when the series was registered in the owner and the whole chain
			// down to the high-low list exists; otherwise the call does nothing. The cast throws
			// if oChild is not a HighLowSeries.
			if (m_bAddedInOwner && owner != null && owner.Chart != null && owner.Chart.m_viewXY.m_listHighLowSeries != null)
				owner.Chart.m_viewXY.m_listHighLowSeries.Remove((HighLowSeries)oChild);
		}

        /// <summary>
        /// Rebuilds the title with fixed defaults: no shadow, empty text, top-right alignment, the
        /// default series title font and black text.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = "";
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;

            // The previous cached font reference is disposed before a new one is fetched, so
            // calling this again does not keep the old font.
            if (m_title.m_fontRef != null)
                m_title.m_fontRef.Dispose();

            m_title.m_wpfFont = FontTools.CreateFont(DefaultFonts.SeriesTitleFont);
            m_title.m_fontRef = MathUtil.GetCachedFontFromSystemFont(m_title.m_wpfFont, m_title);
            ChartTools.SetColorRB(ref m_title.m_colorRD, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_title.m_colorUI);

            // SetCurrentValue is used rather than SetValue so that any bindings on these title
            // properties stay in place while the defaults are applied.
            m_title.m_shadow.SetCurrentValue (TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue (TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue (SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue (SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(TitleBase.FontProperty, m_title.m_fontRef);
            m_title.SetCurrentValue (TitleBase.ColorProperty, MathUtil.GetWpfBrush(m_title.m_colorRD));

            // Publishes the finished title object through the inherited Title property.
            SetCurrentValue(PointLineSeriesBase.TitleProperty, m_title);
        }

        /// <summary>
        /// Default high-edge markers are rectangles; the low-edge markers below are triangles, so
        /// the two edges can be told apart when points are shown.
        /// </summary>
        protected virtual void CreatePointStyleHigh()
        { 
            m_pointStyleHigh = new PointShapeStyle(this);
            m_pointStyleHigh.m_enumShape = Shape.Rectangle;
            m_pointStyleHigh.SetCurrentValue (PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleHigh.m_enumShape);
            SetCurrentValue (PointStyleHighProperty, m_pointStyleHigh);
        }

        /// <summary>
        /// Passed to AssignNewObject by SetPointStyleLow as the factory for a default low-edge
        /// point style.
        /// </summary>
        protected virtual void CreatePointStyleLow()
        { 
            m_pointStyleLow = new PointShapeStyle(this);
            m_pointStyleLow.m_enumShape = Shape.Triangle;
            m_pointStyleLow.SetCurrentValue (PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleLow.m_enumShape);
            SetCurrentValue(PointStyleLowProperty, m_pointStyleLow);
        }

		/// <summary>
		/// Default low edge: a red, 2-unit-wide line with normal antialiasing. It is also the
		/// factory SetLineStyleLow hands to AssignNewObject.
		/// </summary>
		protected virtual void CreateLineStyleLow()
		{
			m_lineStyleLow = new LineStyle(this);
			m_lineStyleLow.m_dWidth = 2;
			m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;
			ChartTools.SetColorRB(ref m_lineStyleLow.m_colorRD, ElvaRo.RenderingDefinitions.ColorRD.Red, ref m_lineStyleLow.m_colorUI);

			m_lineStyleLow.SetCurrentValue (LineStyle.WidthProperty, m_lineStyleLow.m_dWidth);
			m_lineStyleLow.SetCurrentValue (LineStyle.AntiAliasingProperty, m_lineStyleLow.m_enumAntiAliasing);
			m_lineStyleLow.SetCurrentValue (LineStyle.ColorProperty, MathUtil.GetWpfBrush(m_lineStyleLow.m_colorRD));

			SetCurrentValue(LineStyleLowProperty, m_lineStyleLow);
		}

		/// <summary>
		/// The high edge reuses the inherited line style built by base.CreateLineStyle, so
		/// LineStyleHigh and the hidden LineStyle refer to the same object.
		/// </summary>
		private void CreateLineStyleHigh()
		{
            base.CreateLineStyle();
			SetCurrentValue (LineStyleHighProperty, m_lineStyle);
		}

		#region Dispose

		/// <summary>
		/// Adds nothing to base disposal; it exists only as an override point.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

        #region Visual data

        #region Appearance properties (some unused ones hidden)

        /// <summary>
        /// Hide LineStyle property from interface.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override LineStyle LineStyle
        {
            // The empty setter discards any assigned value; the high-edge style is changed through
            // LineStyleHigh, which writes the same m_lineStyle field.
            get { return m_lineStyle; }
            set { }
        }

        /// <summary>
        /// Hide PointStyle property from interface.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PointShapeStyle PointStyle
        {
            // Only a getter is given, so this hidden property exposes the inherited point style
            // without any way to replace it here.
            get { return m_pointStyle; }
        }

        /// <summary>
        /// Hide PointsVisible property from interface.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool PointsVisible
        {
            // The high-edge and low-edge point visibilities are kept in PointsVisibleHigh and
            // PointsVisibleLow; this getter only returns the inherited field.
            get { return m_bPointsVisible; }
        }

        /// <summary>
        /// Hide LineVisible property from interface.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool LineVisible
        {
            // LineVisibleHigh writes m_bLineVisible, so this hidden getter reports the high-edge
            // line visibility.
            get { return m_bLineVisible; }
        }

        #endregion

        /// <summary>
        /// A non-null fill is taken over by setting this series as its owner; null does not leave
        /// the field empty but rebuilds a default through CreateReversedFill.
        /// </summary>
        private void SetReverseFill(Fill o)
		{
			m_fillReverse = o;
			if (m_fillReverse != null)
				m_fillReverse.SetOwner(this);
			else
				CreateReversedFill();
		}

		/// <summary>
		/// Delegates the null-or-assign decision to ChartNode.AssignNewObject, giving it
		/// CreateLineStyleLow as the default builder.
		/// </summary>
		private void SetLineStyleLow(LineStyle o)
		{
			ChartNode.AssignNewObject(ref m_lineStyleLow, o, this, CreateLineStyleLow);
		}

		private void SetPointStyleLow(PointShapeStyle o)
		{
			ChartNode.AssignNewObject(ref m_pointStyleLow, o, this, CreatePointStyleLow);
		}

        /// <summary>
        /// Same pattern as SetReverseFill: adopt and own a given style, or rebuild the default
        /// rectangle style on null.
        /// </summary>
        private void SetPointStyleHigh(PointShapeStyle o)
        {
            m_pointStyleHigh = o;
            if (m_pointStyleHigh != null)
                m_pointStyleHigh.SetOwner(this);
            else
                CreatePointStyleHigh();
        }

		#endregion

		#region Public data access methods

		/// <summary>
		/// Clear all data.
		/// </summary>
		public override void Clear()
		{
			// Setting Points to a new empty array runs the points callback, which replaces the
			// buffer with a zero-length one and resets the counts.
			base.Clear();
			HighLowSeriesPoint[] empty = new HighLowSeriesPoint[0];
			SetCurrentValue(HighLowSeries.PointsProperty, empty);
		}

		/// <summary>
		/// Gets point information.
		/// </summary>
		/// <param name="index">Point Index.</param>
		/// <param name="point">Point information.</param>
		/// <returns>True if point exists at given index.</returns>
		public bool GetPoint(int index, out HighLowSeriesPoint point)
		{
			// The out point is always initialised, so on an out-of-range index the caller gets a
			// default-constructed point together with false.
			point = new HighLowSeriesPoint();
			// Bounds come from m_i32PointCount, not from the buffer length, because the buffer can
			// hold unused capacity past the last stored point.
			if (index >= 0 && index < (int)m_i32PointCount)
			{
				point.X = m_points[index].X;
				point.YHigh = m_points[index].YHigh;
				point.YLow = m_points[index].YLow;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Add values to the series. Returns the total amount of measurements (all) in series.
		/// </summary>
		/// <param name="values">XY-points to add.</param>
		public int AddValues(HighLowSeriesPoint[] values)
		{
			// Null or empty input changes nothing; the current count is still returned.
			if (values == null || values.Length == 0)
				return (int)m_i32PointCount;
			AddValues_Internal(values, true);
			return (int)m_i32PointCount;
		}

		/// <summary>
		/// With bCopy true the buffer grows when needed. With bCopy false the caller must already
		/// have sized m_points to hold count plus values, as the points callback does; an empty
		/// array with bCopy false still refreshes the statistics and flags.
		/// </summary>
		internal void AddValues_Internal(HighLowSeriesPoint[] values, bool bCopy)
		{
			if (values == null || (bCopy && values.Length == 0))
				return;
			lock (m_dataLock)
			{
				// The new capacity is 1.5 times what is needed, in integer arithmetic. Example: 10
				// stored points plus 7 new ones need 17, so n = 6 * 17 / 4 = 102 / 4 = 25.
				if (bCopy && (m_i32PointCount + values.Length) > m_points.Length)
				{
					// Capacity is too small, increase it by 50% of needed amount
					int n = 6 * (m_i32PointCount + values.Length) / 4;
					HighLowSeriesPoint[] points = null;
                    try
                    {
                        points = new HighLowSeriesPoint[n];
                    }
                    catch (OutOfMemoryException)
                    {
                        // After an out-of-memory failure a full garbage collection is forced and
                        // the allocation is tried once more; a second failure is reported through
                        // the chart log as a recoverable error.
                        GC.Collect();
                        try
                        {
                            points = new HighLowSeriesPoint[n];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            chart.LogMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory. Can't allocate more memory to store data.", ex.StackTrace, false, ex);
                        }
                    }
					// Only the used part of the old buffer is copied, so any unused tail of the
					// old buffer is not carried over.
					Array.Copy(m_points, points, (int)m_i32PointCount);
					m_points = points;
				}
                // New values are appended directly after the last stored point.
                Array.Copy(values, 0, m_points, (int)m_i32PointCount, values.Length);
				m_i32PointCount += values.Length;

                // UpdateValueRange also writes m_points back into the Points property, so after
                // any append Points refers to the internal buffer, whose length is the capacity
                // and can exceed the point count.
                UpdateValueRange();
                m_stat.PointCount = (int)m_i32PointCount;
                if (m_i32PointCount > 0)
                {
                    // XMin and XMax come from the first and last stored points, so they are the
                    // extremes only when points arrive in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[(int)m_i32PointCount - 1].X;
                }

                bool allOutsideView = false;
                if (MathUtil.IsScrollingEnabled(chart, false) && m_axisX != null)
                {
                    // Data counts as entirely outside the view only in sweeping scroll mode when
                    // the scroll position has passed the axis maximum.
                    allOutsideView = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
                        && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }

                // The first redraw flag is skipped when the new data cannot be seen; the second is
                // always raised.
                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !allOutsideView;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

				m_bHrzPointZRangeChanged = true;
			}
			// The change event is raised after the lock is released, so handlers run without
			// holding m_dataLock.
			OnPointsChanged(this, this, 0, "");
		}

		/// <summary>
		/// Loads data from csv type file.
		/// </summary>
		/// <param name="file">Loaded file path.</param>
		/// <param name="separator">Separator used to split values from the line.</param>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// Returns false without touching the current data when the file cannot be loaded.
			if (!ChartTools.IsFileLoadable(file))
				return false;

			List<HighLowSeriesPoint> vPoints = new List<HighLowSeriesPoint>();
			char dotSeparator, chrSeparator;
			// The dotSeparator value splits the columns of each line.
			ChartTools.GetSeparator(separator, out dotSeparator, out chrSeparator);
			ChartTools.LoadBase baseData = new ChartTools.LoadBase((line) => {
				string[] values = line.Split(new char[] { dotSeparator });
				// Each accepted line must have exactly three fields, read in order as X, YHigh and
				// YLow; any other field count makes the line handler return false.
				if (values.Length != 3)
					return false;

				HighLowSeriesPoint point = new HighLowSeriesPoint();
				point.X = StrToDouble(values[0]);
				point.YHigh = StrToDouble(values[1]);
				point.YLow = StrToDouble(values[2]);
				vPoints.Add(point);
				return true;
			});
			// The parsed points replace existing data only when the whole iteration reports
			// success, and the assignment goes through the Points callback, which copies them into
			// a fresh buffer.
			if (ChartTools.IterateLines(file, separator, baseData).Item1)
			{
				Points = vPoints.ToArray();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Saves data to csv type file.
		/// </summary>
		/// <param name="file">Saved file path.</param>
		/// <param name="separator">Separator used between value columns.</param>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool bSuccess = false;
			// File.CreateText overwrites an existing file; exceptions from creating or writing it
			// are not caught and reach the caller.
			ChartTools.CreateDirectoryIfItDoesntExist(file);
			using (StreamWriter stream = File.CreateText(file))
			{
				if (m_points != null)
				{
					HighLowSeriesPoint point;
					char dotSeparator, chrSeparator;
					ChartTools.GetSeparator(separator, out dotSeparator, out chrSeparator);
					// The header names the three columns in the same order LoadFromCSV reads them,
					// joined by dotSeparator; each number is written with chrSeparator passed to
					// DoubleToString.
					stream.WriteLine("X" + dotSeparator + "YHigh" + dotSeparator + "YLow");
					string strValue;
					// Only stored points up to m_i32PointCount are written, not the unused buffer
					// capacity.
					for (int i = 0; i < (int)m_i32PointCount; i++)
					{
						point = m_points[i];
						strValue = string.Format("{0}" + dotSeparator + "{1}" + dotSeparator + "{2}",
							ChartTools.DoubleToString(point.X, chrSeparator),
							ChartTools.DoubleToString(point.YHigh, chrSeparator),
							ChartTools.DoubleToString(point.YLow, chrSeparator));
						stream.WriteLine(strValue);
					}
				}
				// Success is reported whenever the writer closes normally, including when m_points
				// is null and the file stays empty.
				bSuccess = true;
			}
			return bSuccess;
		}

		#endregion

		#endregion

		#region Internal

		#region Static components

		#region Dependency Property Callback functions (static)

		/// <summary>
		/// Every callback in this region follows one pattern: cast the sender, return early if the
		/// new value matches the stored one, store it, then call ChartPropertyChanged with the same
		/// flag value.
		/// </summary>
		internal static void Cfr_PropertyChanged_ReverseFill(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			Fill oValue = (Fill)e.NewValue;
			if (object.ReferenceEquals(hlSeries.m_fillReverse, oValue))
				return;
			hlSeries.SetReverseFill(oValue);
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

		internal static void Cfr_PropertyChanged_SeriesLineStyle(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			LineStyle oValue = (LineStyle)e.NewValue;
			if (object.ReferenceEquals(hlSeries.m_lineStyle, oValue))
				return;
			// A null high-edge style is replaced through CreateLineStyleHigh, which rebuilds the
			// inherited m_lineStyle.
			ChartNode.AssignNewObject(ref hlSeries.m_lineStyle, oValue, hlSeries, hlSeries.CreateLineStyleHigh);
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

		internal static void Cfr_PropertyChanged_LineStyleLow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			LineStyle oValue = (LineStyle)e.NewValue;
			if (object.ReferenceEquals(hlSeries.m_lineStyleLow, oValue))
				return;
			hlSeries.SetLineStyleLow(oValue);
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

		internal static void Cfr_PropertyChanged_PointStyleLow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			PointShapeStyle oValue = (PointShapeStyle)e.NewValue;
			if (object.ReferenceEquals(hlSeries.m_pointStyleLow, oValue))
				return;
			hlSeries.SetPointStyleLow(oValue);
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

        internal static void Cfr_PropertyChanged_PointStyleHigh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries hlSeries = (HighLowSeries)d;
            PointShapeStyle oValue = (PointShapeStyle)e.NewValue;
            if (object.ReferenceEquals(hlSeries.m_pointStyleHigh, oValue))
                return;
            hlSeries.SetPointStyleHigh(oValue);
            hlSeries.ChartPropertyChanged(1u << 5, null);
        }

        internal static void Cfr_PropertyChanged_LineVisbleHigh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries hlSeries = (HighLowSeries)d;
            bool oValue = (bool)e.NewValue;
            if (hlSeries.m_bLineVisible == oValue)
                return;
            // The high-edge visibility lives in the inherited m_bLineVisible field, which the
            // hidden LineVisible getter also returns.
            hlSeries.m_bLineVisible = oValue;
            hlSeries.ChartPropertyChanged(1u << 5, null);
        }

		internal static void Cfr_PropertyChanged_LineVisbleLow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			bool oValue = (bool)e.NewValue;
			if (hlSeries.m_bLineVisibleLow == oValue)
				return;
			hlSeries.m_bLineVisibleLow = oValue;
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

		internal static void Cfr_PropertyChanged_PointsVisbleLow(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			bool oValue = (bool)e.NewValue;
			if (hlSeries.m_bPointsVisibleLow == oValue)
				return;
			hlSeries.m_bPointsVisibleLow = oValue;
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

        internal static void Cfr_PropertyChanged_PointsVisbleHigh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries hlSeries = (HighLowSeries)d;
            bool oValue = (bool)e.NewValue;
            if (hlSeries.m_bPointsVisibleHigh == oValue)
                return;
            hlSeries.m_bPointsVisibleHigh = oValue;
            hlSeries.ChartPropertyChanged(1u << 5, null);
        }

		/// <summary>
		/// Replaces the whole data set. The reference check also stops the recursion started when
		/// UpdateValueRange writes m_points back into this property.
		/// </summary>
		internal static void Cfr_PropertyChanged_HighLowSeriesPoints(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HighLowSeries hlSeries = (HighLowSeries)d;
			HighLowSeriesPoint[] oValue = (HighLowSeriesPoint[])e.NewValue;
			if (object.ReferenceEquals(hlSeries.m_points, oValue))
				return;
			// m_lockPointsChanged guards the whole reset; AddValues_Internal takes m_dataLock
			// inside it.
			lock (hlSeries.m_lockPointsChanged)
			{
				// The new buffer is sized exactly to the incoming data, which is why
				// AddValues_Internal is called with bCopy false and never grows it.
				if (oValue != null)
				{
					// Assign new array of data points.
					hlSeries.m_points = new HighLowSeriesPoint[oValue.Length];
				}
				else
				{
					// No data points, create empty array.
					hlSeries.m_points = new HighLowSeriesPoint[0];
				}
				// Counts are reset before the append so the incoming points are written from index
				// 0.
				hlSeries.m_i32PointCount = 0;
				hlSeries.m_stat.PointCount = 0;
				// Null is handled as an empty array so the statistics and redraw flags are still
				// refreshed.
				hlSeries.AddValues_Internal(oValue ?? new HighLowSeriesPoint[0], false);
			}
            hlSeries.ChartPropertyChanged(1u << 5, null);
		}

		#endregion

		#region Dependency properties (static)

		/// <summary>
		/// ReverseFill has a null default; Construct later sets it from m_fillReverse.
		/// </summary>
		public static readonly DependencyProperty ReverseFillProperty = DependencyProperty.Register(
			"ReverseFill",
			typeof(Fill),
			typeof(HighLowSeries),
			new PropertyMetadata(null, Cfr_PropertyChanged_ReverseFill));

		/// <summary>
		/// The three style properties and both point-style properties register null defaults;
		/// Construct fills each with a default object.
		/// </summary>
		public static readonly DependencyProperty LineStyleHighProperty = DependencyProperty.Register(
			"LineStyleHigh",
			typeof(LineStyle),
			typeof(HighLowSeries),
			new PropertyMetadata(null, Cfr_PropertyChanged_SeriesLineStyle));

        public static readonly DependencyProperty LineStyleLowProperty = DependencyProperty.Register(
            "LineStyleLow",
            typeof(LineStyle),
            typeof(HighLowSeries),
            new PropertyMetadata(null, Cfr_PropertyChanged_LineStyleLow));

		public static readonly DependencyProperty PointStyleLowProperty = DependencyProperty.Register(
			"PointStyleLow",
			typeof(PointShapeStyle),
			typeof(HighLowSeries),
			new PropertyMetadata(null, Cfr_PropertyChanged_PointStyleLow));

        public static readonly DependencyProperty PointStyleHighProperty = DependencyProperty.Register(
            "PointStyleHigh",
            typeof(PointShapeStyle),
            typeof(HighLowSeries),
            new PropertyMetadata(null, Cfr_PropertyChanged_PointStyleHigh));

		/// <summary>
		/// Both lines are shown by default.
		/// </summary>
		public static readonly DependencyProperty LineVisibleHighProperty = DependencyProperty.Register(
			"LineVisibleHigh",
			typeof(bool),
			typeof(HighLowSeries),
			new PropertyMetadata(true, Cfr_PropertyChanged_LineVisbleHigh));

		public static readonly DependencyProperty LineVisibleLowProperty = DependencyProperty.Register(
			"LineVisibleLow",
			typeof(bool),
			typeof(HighLowSeries),
			new PropertyMetadata(true, Cfr_PropertyChanged_LineVisbleLow));

		/// <summary>
		/// The high and low point markers are hidden by default.
		/// </summary>
		public static readonly DependencyProperty PointsVisibleLowProperty = DependencyProperty.Register(
			"PointsVisibleLow",
			typeof(bool),
			typeof(HighLowSeries),
			new PropertyMetadata(false, Cfr_PropertyChanged_PointsVisbleLow));

        public static readonly DependencyProperty PointsVisibleHighProperty = DependencyProperty.Register(
            "PointsVisibleHigh",
            typeof(bool),
            typeof(HighLowSeries),
            new PropertyMetadata(false, Cfr_PropertyChanged_PointsVisbleHigh));

		/// <summary>
		/// Assigning this property replaces all points; the stored data is a copy, not the assigned
		/// array.
		/// </summary>
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
			"Points",
			typeof(HighLowSeriesPoint[]),
			typeof(HighLowSeries),
			new PropertyMetadata(null, Cfr_PropertyChanged_HighLowSeriesPoints));

		#endregion

		#endregion

		#region Internal methods

		/// <summary>
		/// Keeps the Points property pointing at the current internal buffer after each range
		/// update.
		/// </summary>
		internal override void UpdateValueRange()
		{
			base.UpdateValueRange();
			// Because this sets the same reference m_points already holds, the points callback
			// returns at once instead of reloading the data.
			SetCurrentValue(PointsProperty, m_points);
		}

		#endregion

		#endregion

		#region Properties (public data)

		#region Appearance properties

		/// <summary>
		/// Gets or sets reverse fill. This is a dependency property.
		/// </summary>
		[Description("Gets or sets reverse fill. This is a dependency property.")]
		public Fill ReverseFill
		{
			// These wrappers only go through the dependency property system; the field updates and
			// notifications happen in the property-changed callbacks.
			get { return (Fill)GetValue(ReverseFillProperty); }
			set { SetValue(ReverseFillProperty, value); }
		}

        /// <summary>
        /// Gets or sets line style for high edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for high edge. This is a dependency property.")]
        public LineStyle LineStyleHigh
        {
            get { return (LineStyle)GetValue(LineStyleHighProperty); }
            set { SetValue(LineStyleHighProperty, value); }
        }

        /// <summary>
        /// Gets or sets line style for low edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for low edge. This is a dependency property.")]
        public LineStyle LineStyleLow
        {
            get { return (LineStyle)GetValue(LineStyleLowProperty); }
            set { SetValue(LineStyleLowProperty, value); }
        }

		/// <summary>
		/// Gets or sets point style low. This is a dependency property.
		/// </summary>
		[Description("Gets or sets point style low. This is a dependency property.")]
		public PointShapeStyle PointStyleLow
		{
			get { return (PointShapeStyle)GetValue(PointStyleLowProperty); }
			set { SetValue(PointStyleLowProperty, value); }
		}

        /// <summary>
        /// Gets or sets point style high. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style high. This is a dependency property.")]
        public PointShapeStyle PointStyleHigh
        {
            get { return (PointShapeStyle)GetValue(PointStyleHighProperty); }
            set { SetValue(PointStyleHighProperty, value); }
        }

		/// <summary>
		/// Gets or sets high line visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets high line visibility. This is a dependency property.")]
		public bool LineVisibleHigh
		{
			get { return (bool)GetValue(LineVisibleHighProperty); }
			set { SetValue(LineVisibleHighProperty, value); }
		}

		/// <summary>
		/// Gets or sets low line visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets low line visibility. This is a dependency property.")]
		public bool LineVisibleLow
		{
			get { return (bool)GetValue(LineVisibleLowProperty); }
			set { SetValue(LineVisibleLowProperty, value); }
		}

		/// <summary>
		/// Gets or sets low points visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets low points visibility. This is a dependency property.")]
		public bool PointsVisibleLow
		{
			get { return (bool)GetValue(PointsVisibleLowProperty); }
			set { SetValue(PointsVisibleLowProperty, value); }
		}

        /// <summary>
        /// Gets or sets high points visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets high points visibility. This is a dependency property.")]
        public bool PointsVisibleHigh
        {
            get { return (bool)GetValue(PointsVisibleHighProperty); }
            set { SetValue(PointsVisibleHighProperty, value); }
        }

		#endregion

		#region Operational properties

		/// <summary>
		/// Gets or sets points collection. This is a dependency property.
		/// </summary>
		[Description("Gets or sets points collection. This is a dependency property.")]
		public HighLowSeriesPoint[] Points
		{
			// The as cast returns null instead of throwing if the property holds something other
			// than a point array.
			get { return GetValue(PointsProperty) as HighLowSeriesPoint[]; }
			set { SetValue(PointsProperty, value); }
		}

		#endregion

		#endregion

		#region Dispatcher affinity

		/// <summary>
		/// Freezable cloning requires this; it returns a default-constructed series, whose state
		/// the Freezable copy then overwrites.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			// The parameterless constructor runs Construct, so the new instance starts with all
			// default styles and a title.
			return new HighLowSeries();
		}

		#endregion
	}
}
