/*
 * Stores a high-low XY series whose points each hold an X value with YHigh and YLow. It also keeps
 * separate line and point styles for the high and low edges, plus a reverse fill. Points arrive
 * through the public AddValues, the Points setter or LoadFromCSV, and all three end in the
 * internal AddValues. That method grows the array under a lock, updates statistics and change
 * flags, then raises a rebuild notification. Style setters swap child objects through accept
 * helpers and then raise a draw notification. The inherited single-style and visibility properties
 * are hidden, and the high edge reuses the base fields m_lineStyle and m_bLineVisible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// 	HighLow series.
	/// </summary>
	[Serializable]
	[DescriptionAttribute("HighLow series.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class HighLowSeries : HighLowSeriesBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_hasChangedSinceLastDrawdataUpdate;

		#region Constructors

        /// <summary>
        /// 	Creates default instance of HighLowSeries.
        /// </summary>
		public HighLowSeries() {Construct();}

        /// <summary>
        /// 	Constructor for the series.
        /// </summary>
        public HighLowSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
        {
			Construct();
		}
		#endregion
		#region Construct and Dispose

		/// <summary>
		/// Runs base.Construct first so the base defaults exist, then adds the low line style, the
		/// base line style that serves as the high edge, both point styles and this class's title
		/// defaults.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

            // Adding default linestyle for edges
			CreateLineStyleLow();

			// Goes through the private wrapper, which explicitly calls the base CreateLineStyle;
			// the result in m_lineStyle is what LineStyleHigh returns.
			CreateBaseLineStyle();
			this.CreatePointStyleHigh();
			this.CreatePointStyleLow();
            this.CreateTitle();
		}
		protected override void CreateTitle()
		{
			// Base defaults are applied first, and the assignments below then override shadow,
			// text, alignment, font and colour.
			base.CreateTitle();
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_strTitleText = "Title";
			m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_title.m_enumVertAlign = AlignmentVertical.Top;
            // Disposes the previous platform font before a new one is built from m_title.m_font,
            // so replacing it leaves no undisposed font behind.
            if (m_title.m_fontRef != null)
            {
                m_title.m_fontRef.Dispose();
            }

			m_title.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_title.m_font, m_title);
			// Sets the colour to black and updates the WPF-side copy in m_colorUI as well.
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_title.m_colorUI);
		}
		protected virtual void CreatePointStyleHigh()
		{
			// The default high-edge marker is a rectangle, so it differs from the triangle used
			// for the low edge.
			m_pointStyleHigh = new PointShapeStyle(this);
			m_pointStyleHigh.m_enumShape = Shape.Rectangle;
		}
		protected virtual void CreatePointStyleLow()
		{
			m_pointStyleLow = new PointShapeStyle(this);
			m_pointStyleLow.m_enumShape = Shape.Triangle;
		}
		protected virtual void CreateLineStyleLow()
		{
			// The default low edge is a 2-unit wide red line with normal antialiasing.
			m_lineStyleLow = new LineStyle(this);
			m_lineStyleLow.m_dWidth = 2.0;
            m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleLow.m_color, ColorRD.Red, ref m_lineStyleLow.m_colorUI);
		}
		/// <summary>
		/// This no-argument wrapper can be handed to SetChildVal as the factory in the
		/// LineStyleHigh setter.
		/// </summary>
		private void CreateBaseLineStyle()
		{
			base.CreateLineStyle();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Event handlers
		#endregion

		#region Properties
		#region Securing base class lineStyle and pointStyle

	    /// <summary>
        /// 	Line style.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override LineStyle LineStyle
		{
			// Returns the high-edge style. The empty setter discards any assignment made through
			// the base property, so callers must use LineStyleHigh or LineStyleLow.
			get {return m_lineStyle;}
            set { }
		}

	    /// <summary>
        /// 	Point Shape Style.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override PointShapeStyle PointStyle
		{
			// Returns the base m_pointStyle, not m_pointStyleHigh or m_pointStyleLow, which hold
			// the styles this class actually exposes.
			get {return m_pointStyle;}
		}

	    /// <summary>
        /// 	Whether points are visible.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool PointsVisible
		{
			get {return m_bPointsVisible;}
		}

	    /// <summary>
        /// 	Whether lines are visible.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool LineVisible
		{
			// This is the same field that LineVisibleHigh writes.
			get {return m_bLineVisible;}
		}
		#endregion

        #region Public member accept and apply

        private void AcceptProperty_FillReverse(Fill srcProperty)
        {
            // Takes the given fill as is and re-parents it to this series; a null value is
            // replaced by a freshly created reversed fill, so the field does not stay null.
            m_fillReverse = srcProperty;
            if (m_fillReverse != null)
            {
                m_fillReverse.SetNewParent(this);
            }
            else
            {
                CreateReversedFill();
            }

        }

        private void AcceptProperty_LineStyle(LineStyle srcProperty)
        {
            // Despite its name, this helper targets the low-edge line style, with
            // CreateLineStyleLow passed as the factory.
            ChartNode.SetChildVal<LineStyle>(ref m_lineStyleLow, srcProperty, this, CreateLineStyleLow);
        }

        private void AcceptProperty_PointStyle(PointShapeStyle srcProperty)
        {
            // Targets the low-edge point style, with CreatePointStyleLow passed as the factory.
            ChartNode.SetChildVal<PointShapeStyle>(ref m_pointStyleLow, srcProperty, this, CreatePointStyleLow);
        }

        private void AcceptProperty_PointStyleHigh(PointShapeStyle srcProperty)
        {
            // Follows the same pattern as the reverse fill: it re-parents a non-null style, or
            // recreates the default rectangle style when given null.
            m_pointStyleHigh = srcProperty;
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.SetNewParent(this);
            }
            else
            {
                CreatePointStyleHigh();
            }


        }
        #endregion Public member accept and apply

        #region Clear

        public override void Clear()
        {
            base.Clear();
        }
        #endregion Clear

        #region GetPointBy  (methods)

        /// <summary>
        /// 	Gets the data point by a given point index.		
        /// </summary>
        /// <remarks>
        ///     Gets a data point by a given index number.
        /// </remarks>
        public bool GetPoint(int index, out HighLowSeriesPoint point)
        {
            // The out value is set to default first, so it is defined even when false is returned.
            point = default(HighLowSeriesPoint);
            // Bounds are checked against m_iPointCount rather than the array length, because the
            // array can have spare capacity. For example, with 5 points stored in a length-7
            // array, index 5 returns false.
            if (index >= 0 && index < m_iPointCount)
            {
                point.X = m_points[index].X;
                point.YHigh = m_points[index].YHigh;
                point.YLow = m_points[index].YLow;
                return true;
            }
            return false;
        }
        #endregion GetPointBy  (methods)

        #region AddValues (methods)

        /// <summary>
        /// 	Adds new data points (s) to the series.	
        /// </summary>
        /// <remarks>
        /// 	Method for adding data points to the end of the series.
        /// </remarks>
        public int AddValues(HighLowSeriesPoint[] values)
        {
            // Null or empty input returns the current count at once and raises no notification.
            if (values == null || values.Length == 0)
            {
                return m_iPointCount;
            }
            // Passes true so the array may grow, since this path appends to existing points.
            AddValues(values, true);
            return m_iPointCount;
        }

        /// <summary>
        /// 	Common internal function to add new points.
        /// </summary>
        /// <remarks>
        /// 	Finally calls the events.
        /// </remarks>
        internal void AddValues(HighLowSeriesPoint[] values, bool reallocateArray)
        {
            // A null input, or an empty one to append, leaves the points, the statistics and the
            // change flags untouched and raises no invalidation.
            if (values == null || (reallocateArray && values.Length == 0))
            {
                return;
            }
            // Points, count, statistics and change flags are all updated under m_lockPointsChanged
            // so that readers sharing that lock never see a partial append.
            lock (m_lockPointsChanged)
            {
                // Reallocation happens only on the append path and only when the free capacity is
                // too small.
                if (reallocateArray && m_iPointCount + values.Length > m_points.Length)
                {
                    // Grows to 1.5 times the required size with integer division. For example, 10
                    // stored plus 6 new needs 16, giving 6*16/4 = 24; needing 3 gives 18/4 = 4.
                    int newLength = 6* ((int) (m_iPointCount + values.Length))/4;
                    HighLowSeriesPoint[] points = null;
                    try
                    {
                        points = new HighLowSeriesPoint[newLength];
                    }
                    catch (OutOfMemoryException)
                    {
                        // On the first allocation failure it forces a garbage collection and
                        // retries once; a second failure is reported to the chart as a recoverable
                        // memory error.
                        GC.Collect();
                        try
                        {
                            points = new HighLowSeriesPoint[newLength];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "HighLow.AddValues: Out of memory", ex.StackTrace, false, ex);
                        }
                    }
                    
                    // Copies only the m_iPointCount used entries, not the spare capacity of the
                    // old array.
                    Array.Copy(m_points, points, m_iPointCount);
                    m_points = points;
                }
                // The new values are written directly after the last stored point. On the
                // Points-setter path the count is 0 and the array was sized to fit exactly.
                Array.Copy(values, 0, m_points, m_iPointCount, values.Length);
                m_iPointCount += values.Length;
                m_stat.PointCount = m_iPointCount;

                if (m_iPointCount > 0)
                {
                    // XMin and XMax are read from the first and last stored points, so they
                    // reflect the X range only when points are in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointCount - 1].X;
                }
                bool scopeBufferClear = false;
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_axisX != null)
                {
                    // True only with a valid chart, an X axis in sweeping scroll mode, and a
                    // scroll position past the axis maximum.
                    scopeBufferClear = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
                                        && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }

                // Slot 0 is marked changed unless the sweeping condition above holds; slot 1 and
                // the general flag are always set.
                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !scopeBufferClear;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                m_hasChangedSinceLastDrawdataUpdate = true;
            }
            // Raised after the lock is released, with the Rebuild flag because the point data
            // changed.
            OnPropertyChanged(this, this, (uint)ModifyFlags.Rebuild, "");
        }

        #endregion AddValues (methods)

        #region LoadFromCSV (methods)

        /// <summary>
        /// 	Load the points from a csv-file.		
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing file returns false and leaves the current points untouched.
            if (!ChartTools.FileExists(file)) { return false; }
            List<HighLowSeriesPoint> points = new List<HighLowSeriesPoint>();
            char delimiter;
            char sep;
            // Resolves the separator setting into the field delimiter and a decimal separator;
            // only the delimiter is used below.
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out delimiter, out sep);
            bool success = ChartTools.ReadCsvFile(file, separator, (line) =>
                                                                          {
                                                                              string[] lineItems = line.Split(delimiter);
                                                                              // Any line that does not split into exactly three
                                                                              // fields is rejected by returning false from the
                                                                              // callback.
                                                                              if (lineItems.Length != 3) { return false; }
                                                                              HighLowSeriesPoint rawPoint = new HighLowSeriesPoint();
                                                                              rawPoint.X = ConvertStringToDouble(lineItems[0]);
                                                                              rawPoint.YHigh = ConvertStringToDouble(lineItems[1]);
                                                                              rawPoint.YLow = ConvertStringToDouble(lineItems[2]);
                                                                              points.Add(rawPoint);
                                                                              return true;
                                                                          }).Item1;
            if (success)
            {
                // Points are replaced only when reading succeeded, through the Points setter,
                // which resets the count and raises both notifications.
                Points = points.ToArray();
            }
            return success;
        }
        #endregion LoadFromCSV (methods)

        #region SaveToCSV (methods)

        /// <summary>
        /// 	Store the points into a csv-file.		
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool success = false;
            // Removes any existing file first, then creates a new text file; exceptions from file
            // creation propagate, because nothing here catches them.
            ChartTools.TryDelete(file);
            using (System.IO.StreamWriter output = System.IO.File.CreateText(file))
            {
                if (m_points != null)
                {
                    HighLowSeriesPoint rawPoint;
                    char delimiter, sep;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out delimiter, out sep);
                    // The header line is built from the delimiter, with the column names appended
                    // after it.
                    output.WriteLine("sep=" + delimiter.ToString() + "delimiter=" + delimiter.ToString() + "Xpos" + "Ypos1Ypos2");
                    string line;
                    // Loops to m_iPointCount rather than the array length, so unused capacity is
                    // never written.
                    for (var i = 0; i < m_iPointCount; i++)
                    {
                        rawPoint = m_points[i];
                        line = string.Format("{0}" + delimiter.ToString() + "{1}" + delimiter.ToString() + "{2}", ChartTools.DoubleValueToLineCSV(rawPoint.X, sep), ChartTools.DoubleValueToLineCSV(rawPoint.YHigh, sep), ChartTools.DoubleValueToLineCSV(rawPoint.YLow, sep)); 
                        output.WriteLine(line);
                    }

                }

                // Success is set once writing finishes, even when m_points was null and only an
                // empty file was produced.
                success = true;
            }

            return success;
        }
        #endregion SaveToCSV (methods)

        /// <summary>
        /// 	Reverse fill style.
        /// </summary>
        [DescriptionAttribute("Reverse fill.")]
		public Fill ReverseFill		
		{
			get {return m_fillReverse; }
			set	
			{
			    // Any reverse-fill change raises only a Draw notification, not a Rebuild, because
			    // no point data changes.
			    AcceptProperty_FillReverse(value);
			    OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
			}
		}
        

		/// <summary>
		///		Line style for the higher boundary.
		/// </summary>
		[DescriptionAttribute("Line style for high edge.")]
        public LineStyle LineStyleHigh
		{
			get {return m_lineStyle; }
			set	
			{
                // A null value falls back to CreateBaseLineStyle as the factory.
                ChartNode.SetChildVal<LineStyle>(ref m_lineStyle, value, this, CreateBaseLineStyle);
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
		}

        /// <summary>
        /// 	Line style for the lower boundary.
        /// </summary>
        [DescriptionAttribute("Line style for low edge.")]
        public LineStyle LineStyleLow
        {
            get { return m_lineStyleLow; }
            set
            {
                AcceptProperty_LineStyle(value);
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }

        /// <summary>
        /// 	Style of the points for the lower boundary.
        /// </summary>
        [DescriptionAttribute("Point style low.")]
        public PointShapeStyle PointStyleLow
        {
            get { return m_pointStyleLow; }
            set
            {
                AcceptProperty_PointStyle(value);
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }

        /// <summary>
        /// 	Style of the points for the upper boundary.
        /// </summary>
        [DescriptionAttribute("Point style high.")]
        public PointShapeStyle PointStyleHigh
        {
            get { return m_pointStyleHigh; }
            set
            {
                AcceptProperty_PointStyleHigh(value);
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }

        /// <summary>
        /// 	Whether the upper boundary line is visible.
        /// </summary>
		[DescriptionAttribute("High line visible.")]
        public bool LineVisibleHigh
		{
			get {return m_bLineVisible; }
			// Writes the base m_bLineVisible, which the hidden LineVisible override also returns.
			set	{ m_bLineVisible = value; OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");}
		}

        /// <summary>
        /// 	Whether the lower boundary line is visible.
        /// </summary>
        [DescriptionAttribute("Low line visible.")]
        public bool LineVisibleLow
        {
            get { return m_bLineVisibleLow; }
            set { m_bLineVisibleLow = value; OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");}
        }

        /// <summary>
        /// 	Whether the points of the lower boundary are visible.
        /// </summary>
        [DescriptionAttribute("Low points visible.")]
        public bool PointsVisibleLow
        {
            get { return m_bPointsVisibleLow; }
            set
            {
                m_bPointsVisibleLow = value;
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }

        /// <summary>
        /// 	Whether the points of the upper boundary are visible.
        /// </summary>
        [DescriptionAttribute("High points visible.")]
        public bool PointsVisibleHigh
        {
            get { return m_bPointsVisibleHigh; }
            set
            {
                m_bPointsVisibleHigh = value;
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }

        /// <summary>
        /// 	Points of the HighLow series.
        /// </summary>
        [DescriptionAttribute("Points array")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HighLowSeriesPoint[] Points
        {
            // Returns the internal array itself, whose length can exceed the stored point count
            // after appends grow it.
            get { return m_points; }
            set
            {
                if (value != null)
                {
                    // Allocates an array of exactly the incoming length, so the non-reallocating
                    // AddValues call fits without growing. A null value becomes an empty array.
                    m_points = new HighLowSeriesPoint[value.Length];
                }
                else
                {
                    m_points = new HighLowSeriesPoint[0];
                }
                // Resetting the count makes the following AddValues overwrite from index 0 instead
                // of appending.
                m_iPointCount = 0;
                AddValues(value ?? new HighLowSeriesPoint[0], false);
                // Raises a Draw notification in addition to the Rebuild already raised inside
                // AddValues.
                OnPropertyChanged(this, this, (uint)ModifyFlags.Draw, "");
            }
        }
        #endregion
	}
}
