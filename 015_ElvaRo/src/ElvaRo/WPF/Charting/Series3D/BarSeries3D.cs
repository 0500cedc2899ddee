using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SharpDX;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;
using RenderHelpers = ElvaRo.Common.InternalExtensions.InternalExtensions;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// A 3D Bar series class.
	/// </summary>
    [Serializable,Description("3D Bar series.")]
    public class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int m_iDepthLayer;

        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bChanged;

		#region Constructors

		/// <summary>
		/// Bar series constructor.
		/// </summary>
		public BarSeries3D()
			: base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
			Constructor();
		}
		/// <summary>
		/// Bar series constructor.
		/// </summary>
		/// <param name="owner">View3D object.</param>
		/// <param name="xAxis">X Axis Binding.</param>
		/// <param name="yAxis">Y Axis Binding.</param>
		/// <param name="zAxis">Z Axis Binding.</param>
		public BarSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner, xAxis, yAxis, zAxis)
		{
			Constructor();
		}
		#endregion

		#region Protected
		internal override ColorRD GetDefaultColor()
		{
			return m_title.m_color;
		}

		/// <summary>
		/// Called by parent graph/chart chart objects when chart is to be disposed of. Used internally.
		/// </summary>
		/// <param name="caller">Parent object.</param>
		internal override void rbriy(ChartNode caller)
		{
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_view3D.m_listBarSeries3D != null) 
			{
				m_Parent.Chart.m_view3D.m_listBarSeries3D.Remove(caller as BarSeries3D);
			}
		}

		[NonSerialized]
		internal List<BarDrawItemData3D> CreateValueBuffer;

		#endregion

		#region Series settings

        internal BarSeriesValue3D[] m_aValues;

        internal int m_iActualPointCount;

		//Value settings
		internal ValueTitle3DBar m_valueLabelStyle;

		//Title settings
		internal SeriesTitle3DBar m_title;

		//Base level
		internal double m_dBaseLevel;
		//Bar shape
		internal BarShape3D m_shape;
		#endregion

		#region Events

		/// <summary>
		/// Event for formatting a value to a custom string.
		/// </summary>
		[Description("The event for formatting a value to a custom string.")]
		public event SupplyCustomValueStringEventHandler SupplyCustomValueString;
		#endregion

		#region Private members

		[NonSerialized]
		internal object m_sphereShape;
		[NonSerialized]
		internal int m_iSeriesIndex;
		[NonSerialized]
		internal double m_dTotal;
		[NonSerialized]
		internal double m_dAuxiliary1;
		[NonSerialized]
		internal double m_dAuxiliary2;

		protected const int ciValueInitialCount = 0;

		[NonSerialized]
		internal int m_iBarIndexUnderUserInteractiveDevice = -1;

		//Bar width.
		internal double m_dBarWidth = 2;
		//Bar depth.
		private double m_dBarDepth = 2;
		//Rounded cylinder and beveled cylinder style: Percentage of the corner.
		private double m_dCornerPercentage = 25;
		//Detail level for rounded cylinder style bars.
		private int m_iDetailLevel = 60;

		[NonSerialized]
		private object m_oBufferLock = new object();
		[NonSerialized]
		private int m_iDataCursorBarIndex = -1;
		#endregion

		#region Private Methods

		private void Constructor()
		{
			CreateValueBuffer = new List<BarDrawItemData3D>();

			SetupValueSettings();
			SetupTitleSettings();
		}

		private void SetupValueSettings()
		{
			m_valueLabelStyle= new ValueTitle3DBar(this, FontUsage.BarSeries3DLabels);
			m_valueLabelStyle.m_shadow.SetNewParent(m_title);

			m_valueLabelStyle.m_bVisible = false;
			m_valueLabelStyle.m_strTitleText = Strings.BarSeries3D_Value;
			m_valueLabelStyle.m_dAngle = 0;
			ChartTools.SetColorAndUpdateColorRD(ref m_valueLabelStyle.m_color, ColorRD.Black, ref m_valueLabelStyle.m_colorUI);

			m_valueLabelStyle.m_border.m_style = BorderType.Outer;
			m_valueLabelStyle.m_border.m_dWidth = 2;
			m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
			m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
			ChartTools.SetColorAndUpdateColorRD(ref m_valueLabelStyle.m_fill.m_color, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI);
			ChartTools.SetColorAndUpdateColorRD(ref m_valueLabelStyle.m_fill.m_colorGradient, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI);
			m_valueLabelStyle.m_shadow.m_style = TextShadowStyle.Off;
		}

		private void SetupTitleSettings()
		{
			m_title = new SeriesTitle3DBar(this, FontUsage.BarSeries3DTitle);

			m_title.m_bVisible = false;
            m_title.m_dAngle = 0;
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_strTitleText = Strings.BarSeries3D_Title;
		}

		protected void ValueToString(object sender, SupplyCustomValueStringEventArgs e)
		{
			if (SupplyCustomValueString != null)
			{
				SupplyCustomValueString(sender, e);
			}
			else
			{
				e.ValueAsString = e.Value.ToString();
			}
		}
		#endregion
				
		#region Public Methods

		/// <summary>
		/// Assigns a value structure.
		/// </summary>
		/// <param name="m">Value.</param>
		private void SetValueLabelStyle(ValueTitle3DBar m)
		{
			if (m_valueLabelStyle != null && m_valueLabelStyle != m)
			{
				m_valueLabelStyle.Dispose();
			}
			m_valueLabelStyle = m;

			if (m_valueLabelStyle != null) 
			{
				m_valueLabelStyle.SetNewParent(this);
			}
			else
			{
				SetupValueSettings();
			}
		}

		private void SetTitle(SeriesTitle3DBar m)
		{
			if (m_title != null && m_title != m)
			{
				m_title.Dispose();
			}
			m_title = m;

			if (m_title != null) 
			{
				m_title.SetNewParent(this);
			}
			else
			{
				SetupTitleSettings();
			}
		}

		/// <summary>
		/// Adds an array of bar values to this chart.
		/// </summary>
		/// <param name="values">An array of bar values.</param>
		/// <param name="invalidateChart">Flag that defines whether chart will be invalidated (redrawn) after data adding process is complete.</param>
		/// <returns>New value count.</returns>
		public int AddValues(BarSeriesValue3D[] values, bool invalidateChart)
		{
			if (values == null)
				return this.m_iActualPointCount;
			
			// Adding and clearing take the same lock, so the array and the point count change
			// together.
			lock (this.m_oBufferLock)
			{
				int count = values.Length;
				for (int i = 0; i < count; i++)
				{
					if (values[i] != null)
					{
						values[i].m_series = this;
					}
				}

				m_bChanged = true;
				m_bMinMaxCalculated = false;

				// first add something
				if (this.m_aValues == null)
				{
					m_aValues = new BarSeriesValue3D[values.Length];
					Array.Copy(values, 0, m_aValues, 0, values.Length);
				    this.m_iActualPointCount = values.Length;
				}
				else
				{
                    if (this.m_iActualPointCount + values.Length > m_aValues.Length)
					{
						// allocate more
                        int iAllocateNewCount = (6 * (this.m_iActualPointCount + values.Length)) / 4;
						BarSeriesValue3D[] tempPointValuesBuffer = null;
						try
						{
							tempPointValuesBuffer = new BarSeriesValue3D[iAllocateNewCount];
						}
						catch (OutOfMemoryException)
						{
							// After one failed allocation a collection is forced and the
							// allocation is tried once more. A second failure reports the error
							// and leaves the stored values and count unchanged.
							GC.Collect();

							try
							{
								tempPointValuesBuffer = new BarSeriesValue3D[iAllocateNewCount];
							}
							catch (OutOfMemoryException ex)
							{
                                if (RenderHelpers.IsValidRef(m_Chart, false))
								{
									m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Strings.BarSeries3D_AddPointsFailed, ex.StackTrace, false, ex);
								}
								return this.m_iActualPointCount;
							}
						}
                        // Only the used slots are copied; slots past the count in the old array
                        // are left behind.
                        Array.Copy(m_aValues, tempPointValuesBuffer, m_iActualPointCount);

						// fill the rest with new data
                        for (int i = m_iActualPointCount; i < m_iActualPointCount + values.Length; i++)
						{
							tempPointValuesBuffer[i] = values[i - m_iActualPointCount];
						}

						m_aValues = tempPointValuesBuffer;

						m_iActualPointCount = m_iActualPointCount + values.Length;
					}
					else
					{
						// just add the data
                        for (int i = m_iActualPointCount; i < m_iActualPointCount + values.Length; i++)
						{
							m_aValues[i] = values[i - m_iActualPointCount];
						}
                        m_iActualPointCount = m_iActualPointCount + values.Length;
					}
				}
				
				// The total sums absolute Y values, so a -3 and a 5 add 8. Null entries are stored
				// but add nothing.
				foreach(BarSeriesValue3D barValue in values)
				{
				    if (barValue != null)
					{
					    m_dTotal += Math.Abs(barValue.Y);
					}
				}
			}

			// Invalidating happens outside the lock.
			if (invalidateChart)
			{
				OnPropertyChanged(this, this, 0, "");
			}
			return m_iActualPointCount;
		}

		/// <summary>
		/// Adds a single bar value to the chart.
		/// </summary>
		/// <param name="xValue">Bar X coordinate.</param>
		/// <param name="yValue">Bar Y coordinate.</param>
		/// <param name="zValue">Bar Z coordinate.</param>
		/// <param name="text">Bar text.</param>
		/// <param name="invalidateChart">Flag that defines whether chart will be invalidated (redrawn) after data adding process is complete.</param>
		/// <returns>New value count.</returns>
		public int AddValue(double xValue, double yValue, double zValue, string text, bool invalidateChart)
		{
			BarSeriesValue3D[] values = new BarSeriesValue3D[1];
			values[0] = new BarSeriesValue3D(xValue, yValue, zValue, text);
			return AddValues(values, invalidateChart);
		}

		/// <summary>
		/// Gets a bar X value by an index inside the stored value array.
		/// </summary>
		/// <param name="valueIndex">An index inside the value array.</param>
		/// <returns>X value at the given index.</returns>
		public double GetXValue(int valueIndex)
		{
			if (m_aValues != null && valueIndex < m_iActualPointCount && valueIndex >= 0 && m_aValues[valueIndex] != null)
			{
				return m_aValues[valueIndex].X;
			}
			return 0;
		}

		/// <summary>
		/// Gets a bar Y value by an index inside the stored value array.
		/// </summary>
		/// <param name="valueIndex">An index inside the value array.</param>
		/// <returns>Y value at the given index.</returns>
		public double GetYValue(int valueIndex)
		{
			if (m_aValues != null && valueIndex < m_iActualPointCount && valueIndex >= 0 && m_aValues[valueIndex] != null)
			{
				return m_aValues[valueIndex].Y;
			}
			return 0;
		}

		/// <summary>
		/// Gets a bar Z value by an index inside the stored value array.
		/// </summary>
		/// <param name="valueIndex">An index inside the value array.</param>
		/// <returns>Z value at the given index.</returns>
		public double GetZValue(int valueIndex)
		{
			if (m_aValues != null && valueIndex < m_iActualPointCount && valueIndex >= 0 && m_aValues[valueIndex] != null)
			{
				return m_aValues[valueIndex].Z;
			}
			return 0;
		}

		/// <summary>
		/// Gets a bar text by an index inside the stored value array.
		/// </summary>
		/// <param name="valueIndex">An index inside the value array.</param>
		/// <returns>Text at the given index.</returns>
		public string GetText(int valueIndex)
		{
			if (m_aValues != null && valueIndex < m_iActualPointCount && valueIndex >= 0 && m_aValues[valueIndex] != null)
			{
				return m_aValues[valueIndex].Text;
			}
			return "";
		}
		#endregion

        #region Drawing and hit testing

		internal override bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray userInteractiveDeviceRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus state)
		{
			return base.InteractiveObjectStateChanged(args, eventType, userInteractiveDeviceRay, state);
		}

		/// <summary>
		/// Tests if User Interactive Device (UID) is over a bar and returns bar info if so.
		/// This method works only for the last <see cref="UserInteractiveDeviceEventType"/>.
		/// </summary>
		/// <param name="barValueIndex">Bar's values[] array index.</param>
		/// <param name="xValue">Bar's X value.</param>
		/// <param name="yValue">Bar's Y value.</param>
		/// <param name="zValue">Bar's Z value.</param>
		/// <returns>true, if UID is over a bar, false otherwise.</returns>
		public bool GetBarInfoOnUserInteractiveDeviceLocation(out int barValueIndex, out double xValue, out double yValue, out double zValue)
		{
			if (m_iBarIndexUnderUserInteractiveDevice >= 0)
			{
				barValueIndex = m_iBarIndexUnderUserInteractiveDevice;
				xValue = m_aValues[m_iBarIndexUnderUserInteractiveDevice].X;
				yValue = m_aValues[m_iBarIndexUnderUserInteractiveDevice].Y;
				zValue = m_aValues[m_iBarIndexUnderUserInteractiveDevice].Z;
				return true;
			}
			barValueIndex = -1;
			xValue = 0;
			yValue = 0;
			zValue = 0;
			return false;
		}

		internal override bool IsPositionOver(int iScreenX, int iScreenY, Ray userInteractiveDeviceRay, out float distance, bool returnAsqDistance = false)
		{
			return IsPositionOver(iScreenX, iScreenY, userInteractiveDeviceRay, out distance, out m_iBarIndexUnderUserInteractiveDevice, returnAsqDistance: returnAsqDistance);
		}

		/// <summary>
		/// Tests if User Interactive Device (UID) is over the series.
		/// </summary>
		/// <param name="iScreenX">X-coordinate of the UID.</param>
		/// <param name="iScreenY">Y-coordinate of the UID.</param>
		/// <param name="userInteractiveDeviceRay">UID ray.</param>
		/// <param name="distance">Distance to the nearest bar.</param>
		/// <param name="iBarIndex">Index of the bar, if over a bar.</param>
		/// <param name="returnAsqDistance">Return distance^2.</param>
		/// <returns>True if UID is over series, otherwise false.</returns>
		internal bool IsPositionOver(int iScreenX, int iScreenY, Ray userInteractiveDeviceRay, out float distance, out int iBarIndex, bool returnAsqDistance = false)
		{
			iBarIndex = -1;
			distance = -1;

			if (!m_bUserInteraction)
			{
				return false;
			}

			float fBestDistance = float.MaxValue;
			int iBestBarIndex = -1;

			foreach (BarDrawItemData3D bu in this.CreateValueBuffer)
			{
				BoundingBox bb = bu.Bounds;
				Vector3 iPos;
				if (userInteractiveDeviceRay.Intersects(ref bb, out iPos) == true)
				{
					float fDistance = Vector3.Distance(userInteractiveDeviceRay.Position, iPos);
					if (fDistance < fBestDistance && bu.ItemType == BarDrawItemType3D.Bar)
					{
						fBestDistance = fDistance;
						iBestBarIndex = bu.Index;
					}
				}
			}

			bool found = fBestDistance < float.MaxValue;
			if (found)
			{
				distance = fBestDistance;
				iBarIndex = iBestBarIndex;
			}
			return found;
		}

        /// <summary>
		/// Calculates bar's position, height and bottom level in axis values, and the layout factors of the bar grouping.
		/// </summary>
		/// <param name="pointIndex">Bar's point index at values[].</param>
		/// <param name="view">View3D that contains this series.</param>
		/// <param name="seriesVisibleCount">Count of visible bar series.</param>
		/// <param name="seriesMaxValueCount">Max value count of the bar series.</param>
		/// <param name="seriesDepthShare">Z axis range share of one series.</param>
		/// <param name="xUnitsPerPixel">X axis units per view width unit.</param>
		/// <param name="barSpacing">Space between bars.</param>
		/// <param name="barWidth">Bar width.</param>
		/// <param name="groupSpacing">Space between bar groups.</param>
		/// <param name="barStep">Step from one bar to the next within a group.</param>
		/// <param name="groupWidth">Width of a bar group.</param>
		/// <param name="barOffsetX">Bar X coordinate offset.</param>
		/// <param name="x">Bar's X coordinate.</param>
		/// <param name="height">Bar's height.</param>
		/// <param name="z">Bar's Z coordinate.</param>
		/// <param name="bottom">Bar's bottom level.</param>
		private void CalcBarBeginAndEndCoordinates(int pointIndex, View3D view, double seriesVisibleCount, double seriesMaxValueCount, double seriesDepthShare, double xUnitsPerPixel, double barSpacing, ref float barWidth, ref double groupSpacing, ref double barStep, ref double groupWidth, ref double barOffsetX, out double x, out double height, out double z, out double bottom)
		{
			// Coordinates come from the raw value first, and each grouping mode then overwrites
			// what it positions itself. Modes not listed keep X, Y and Z as given with a bottom of
			// zero.
			BarSeriesValue3D value = m_aValues[pointIndex];
			x = value.X;
			height = value.Y;
			z = value.Z;
			bottom = 0;

			// A logarithmic Y axis cannot show zero, so the default bottom is 1. Grouped and
			// Manhattan modes replace it with the base level; stacked modes add the stack base to
			// it.
			if (view.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic)
				bottom = 1;

			switch (view.m_barViewOptions.m_enumViewGrouping)
			{
				case BarViewGrouping3D.Manhattan:
				{
					// Each visible series gets an equal slice of the Z range and sits at the slice
					// centre. Example: Z from 0 to 10 with 4 visible series gives a share of 2.5,
					// so series index 1 sits at 0 + 1.25 + 2.5 = 3.75.
					z = m_axisZ.m_dMinimum + seriesDepthShare / 2 + m_iSeriesIndex * seriesDepthShare;
					bottom = m_dBaseLevel;
					break;
				}
				case BarViewGrouping3D.GroupedIndexed:
				{
					double step = m_dBarWidth + (0 < seriesVisibleCount ? barSpacing : 0);
					barStep = step * xUnitsPerPixel;
					// The width left over after all bar series is spread over the gaps between
					// value groups, one fewer than the largest value count.
					groupSpacing = (view.m_dimensions.m_dWidth - view.m_barViewOptions.m_dBarSeriesTotalWidth) / Math.Max(1d, seriesMaxValueCount - 1);
					double groupPixels = value.m_barGroup.m_dWidth + (seriesVisibleCount - 1) * barSpacing + (0 < seriesVisibleCount ? groupSpacing : 0);
					// Groups start at equal fractions of the view width, one per value index, and
					// the result is turned into axis units with xUnitsPerPixel.
					double groupStart = value.m_barGroup.Location * view.m_dimensions.m_dWidth / seriesMaxValueCount;
					groupWidth = groupPixels * xUnitsPerPixel;
					barOffsetX = (groupSpacing / 2 + m_dBarWidth / 2 + value.m_dXPosition + value.m_iIndexGroup * barSpacing) * xUnitsPerPixel;
					x = m_axisX.m_dMinimum + barOffsetX + groupStart * xUnitsPerPixel;
					barWidth = (float)m_dBarWidth;
					bottom = m_dBaseLevel;
					break;
				}
				case BarViewGrouping3D.GroupedIndexedFitWidth:
				{
					groupSpacing = view.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
					double sideMargins = view.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;
					// The bar width is whatever remains after margins, group gaps and bar gaps,
					// shared by all bars. Example: width 1000, margins 20, 5 values, group
					// distance 30, 10 gaps of 2 and 15 bars give (1000 - 40 - 120 - 20) / 15,
					// about 54.67.
					double barActualWidth = (view.m_dimensions.m_dWidth - 2d * sideMargins - (seriesMaxValueCount - 1d) * groupSpacing - view.m_barViewOptions.m_dBarSeriesTotalBarGapCount * barSpacing) / view.m_barViewOptions.m_dBarSeriesTotalBarCount;
					double barAxisWidth = barActualWidth * xUnitsPerPixel;
					barStep = barAxisWidth + (0 < seriesVisibleCount ? barSpacing * xUnitsPerPixel : 0);
					double sideMarginsAxis = sideMargins * xUnitsPerPixel;
					groupWidth = seriesVisibleCount * barAxisWidth + ((seriesVisibleCount - 1d) * barSpacing + groupSpacing) * xUnitsPerPixel;
					barOffsetX = sideMarginsAxis + barAxisWidth / 2;
					// In this mode the X position comes from the point index, not from the stored
					// X value.
					x = m_axisX.m_dMinimum + barOffsetX + pointIndex * groupWidth + barStep * value.m_iIndexGroup;
					barWidth = (float)barActualWidth;
					bottom = m_dBaseLevel;
					break;
				}
				case BarViewGrouping3D.GroupedByXValue:
				{
					// The group is centred on the bar's own X value: the shift starts half a group
					// to the left, then moves by this bar's offset in the group, its gaps, and
					// half its width.
					double move = (-(value.m_barGroup.m_dWidth + (seriesVisibleCount - 1d) * barSpacing) / 2
						+ value.m_dXPosition
						+ value.m_iIndexGroup * barSpacing + m_dBarWidth / 2) * xUnitsPerPixel;
					x += move;
					barWidth = (float)m_dBarWidth;
					bottom = m_dBaseLevel;
					break;
				}
				case BarViewGrouping3D.StackedIndexed:
				case BarViewGrouping3D.StackedByXValue:
				{
					bottom += value.m_dPositionBottom;
					break;
				}
				case BarViewGrouping3D.StackedStretchedToSum:
				{
					// Each group is scaled so its stack adds up to the configured sum. Example: a
					// group total of 40, a sum of 100 and Y 10 give a height of 25, and a stack
					// base of 20 becomes 50.
					bottom += value.m_dPositionBottom * view.m_barViewOptions.m_dStackSum / value.m_barGroup.m_dSumValue;
					height = value.Y * view.m_barViewOptions.m_dStackSum / value.m_barGroup.m_dSumValue;
					break;
				}
				default:
					break;
			}
		}

        internal void Draw()
        {
            // no draw device context, do nothing
			if (m_Chart == null || m_Chart.m_rd == null)
                return;	

			// Shapes from the previous pass are released before anything else, so a rebuild or an
			// early return never keeps stale geometry or stale hit-test items.
			RenderHelpers.NullSafeDispose(m_sphereShape as IDisposable);
			m_sphereShape = null;

			foreach (var bu in this.CreateValueBuffer)
			{
				global::ElvaRo.RenderingEngine.DrawData.Dispose(bu.Geometry);
			}
			this.CreateValueBuffer.Clear();

			// Axes are resolved before the visibility check, so they are bound even for a hidden
			// series.
			if (m_axisX == null || m_axisY == null || m_axisZ == null)
			{
				UpdateAxisReferences();
			}

			if (!m_bVisible || m_aValues == null)
				return;

			View3D view = m_Parent as View3D;
			float unitSize = 1.0f;

			if (m_shape == BarShape3D.Ellipsoid)
			{
				// The ellipsoid uses half the detail level for both sphere divisions; 60 gives 30
				// by 30.
				m_sphereShape = m_Chart.m_rd.CreateSphere(unitSize / 2, m_iDetailLevel / 2, m_iDetailLevel / 2);
			}
			
			double xRange = m_axisX.m_dMaximum - m_axisX.m_dMinimum;
			float barWidth = (float)m_dBarWidth;
			float barDepth = (float)m_dBarDepth;

			double seriesVisibleCount = view.m_barViewOptions.m_iBarSeriesVisibleCount;
			double seriesMaxValueCount = view.m_barViewOptions.m_iBarSeriesMaxValueCount;
			// These layout factors are computed once per pass and passed to every bar; the data
			// cursor computes them the same way so its point matches the drawn bar.
			double seriesDepthShare = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / seriesVisibleCount;
			double xUnitsPerPixel = xRange / view.m_dimensions.m_dWidth;
			double barSpacing = view.m_barViewOptions.m_dBarSpacing;
			
			// the bar series title
			if (m_title.m_bVisible)
			{
				BarViewGrouping3D g = view.m_barViewOptions.m_enumViewGrouping;
				switch (g)
				{
					case BarViewGrouping3D.Manhattan:
					{
						BarDrawItemData3D bufferAll = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
						Vector3 posAll0 = view.Point3DToCoordW(m_axisX.m_dMaximum, m_dBaseLevel, m_axisZ.m_dMinimum + seriesDepthShare / 2 + m_iSeriesIndex * seriesDepthShare, this);
						Vector3 posAll = new Vector3((float)(posAll0.X + m_title.m_worldOffset.X), (float)(posAll0.Y + m_title.m_worldOffset.Y), (float)(posAll0.Z + m_title.m_worldOffset.Z));
						bufferAll.Bounds.Minimum = posAll;
						bufferAll.Bounds.Maximum = posAll;
						bufferAll.Title = m_title;
						this.CreateValueBuffer.Add(bufferAll);
						break;
					}
					case BarViewGrouping3D.StackedIndexed:
					case BarViewGrouping3D.StackedByXValue:
					{
						BarDrawItemData3D bufferAll = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
						// The stacked title sits at the middle of the first value's stack segment,
						// so the first stored value must be non-null here.
						Vector3 posAll0 = view.Point3DToCoordW(m_axisX.m_dMinimum, m_dBaseLevel + m_aValues[0].m_dPositionBottom + m_aValues[0].Y / 2, m_axisZ.m_dMinimum, this);
						Vector3 posAll = new Vector3((float)(posAll0.X + m_title.m_worldOffset.X), (float)(posAll0.Y + m_title.m_worldOffset.Y), (float)(posAll0.Z + m_title.m_worldOffset.Z));
						bufferAll.Bounds.Minimum = posAll;
						bufferAll.Bounds.Maximum = posAll;
						bufferAll.Title = m_title;
						this.CreateValueBuffer.Add(bufferAll);
						break;
					}
					case BarViewGrouping3D.StackedStretchedToSum:
					{
						BarDrawItemData3D buffer = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
						// Same placement as the stacked case, but scaled by the stretch factor of
						// the first value's group.
						double pos2 = m_dBaseLevel + m_aValues[0].m_dPositionBottom * view.m_barViewOptions.m_dStackSum / m_aValues[0].m_barGroup.m_dSumValue;
						pos2 += m_aValues[0].Y * view.m_barViewOptions.m_dStackSum / m_aValues[0].m_barGroup.m_dSumValue / 2;
						Vector3 pos3 = view.Point3DToCoordW(m_axisX.m_dMinimum, pos2, m_axisZ.m_dMinimum, this);
						Vector3 pos4 = new Vector3((float)(pos3.X + m_title.m_worldOffset.X), (float)(pos3.Y + m_title.m_worldOffset.Y), (float)(pos3.Z + m_title.m_worldOffset.Z));
						buffer.Bounds.Minimum = pos4;
						buffer.Bounds.Maximum = pos4;
						buffer.Title = m_title;
						this.CreateValueBuffer.Add(buffer);
						break;
					}
				}
			}

			// These are written by the layout call for each bar and only matter for the grouped
			// modes.
			double groupSpacing = 0;
			double barStep = 0;
			double groupWidth = 0;
			double barOffsetX = 0;

			for (int i = 0; i < m_iActualPointCount; i++)
			{
                // Null slots are skipped, so they get no bar, title or label.
                if (m_aValues[i] == null) continue;

				double x, height, z, bottom;
				CalcBarBeginAndEndCoordinates(i, view, seriesVisibleCount, seriesMaxValueCount, seriesDepthShare, xUnitsPerPixel, barSpacing, ref barWidth, ref groupSpacing, ref barStep, ref groupWidth, ref barOffsetX, out x, out height, out z, out bottom);

				if (m_title.m_bVisible)
				{
					BarViewGrouping3D g = view.m_barViewOptions.m_enumViewGrouping;
					switch (g)
					{
						case BarViewGrouping3D.GroupedIndexedFitWidth:
						case BarViewGrouping3D.GroupedIndexed:
						case BarViewGrouping3D.GroupedByXValue:
						{
							BarDrawItemData3D bufferAll = new BarDrawItemData3D(this, BarDrawItemType3D.Title, i);
							// Grouped titles sit under each bar on the Y axis minimum, at the
							// front of the Z range.
							Vector3 posAll0 = view.Point3DToCoordW(x, m_axisY.m_dMinimum, m_axisZ.m_dMinimum, this);
							Vector3 posAll = new Vector3((float)(posAll0.X + m_title.m_worldOffset.X), (float)(posAll0.Y + m_title.m_worldOffset.Y), (float)(posAll0.Z + m_title.m_worldOffset.Z));
							bufferAll.Bounds.Minimum = posAll;
							bufferAll.Bounds.Maximum = posAll;
							bufferAll.Title = m_title;
							this.CreateValueBuffer.Add(bufferAll);
							break;
						}
						default: break;
					}
				}

				BarDrawItemData3D buffer = new BarDrawItemData3D(this, BarDrawItemType3D.Bar, i);
				switch (m_shape)
				{
				case BarShape3D.Simple:
					buffer.Geometry = DrawSimpleBarValue(height, bottom, barWidth, barDepth);
					break;
				case BarShape3D.Cone:
					buffer.Geometry = DrawConeBarValue(height, bottom, barWidth, barDepth, m_iDetailLevel, false);
					break;
				case BarShape3D.ReversedCone:
					buffer.Geometry = DrawConeBarValue(height, bottom, barWidth, barDepth, m_iDetailLevel, true);
					break;
				case BarShape3D.Cylinder:
					buffer.Geometry = DrawCylinderBarValue(height, bottom, barWidth, barDepth, m_iDetailLevel);
					break;
				case BarShape3D.Beveled:
					buffer.Geometry = DrawBeveledBarValue(height, bottom, barWidth, barDepth);
					break;
				case BarShape3D.Pyramid:
					buffer.Geometry = DrawPyramidBarValue(height, bottom, barWidth, barDepth, false);
					break;
				case BarShape3D.ReversedPyramid:
					buffer.Geometry = DrawPyramidBarValue(height, bottom, barWidth, barDepth, true);
					break;
				case BarShape3D.RoundedCylinder:
					buffer.Geometry = DrawRoundedCylinderBarValue(height, bottom, barWidth, barDepth, m_iDetailLevel, m_iDetailLevel / 4);
					break;
				case BarShape3D.Ellipsoid:
				{
					// The ellipsoid is a unit sphere scaled to the bar size, so its centre is the
					// midpoint between the bottom and top in world units.
					double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
					double p1 = m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight);
					float pY = (float)(p0 + (p1 - p0) / 2d);
					float pX = m_axisX.ValueToCoordinate(x, view.m_dimensions.m_dWidth);
					float pZ = m_axisZ.ValueToCoordinate(z, view.m_dimensions.m_dDepth);
					Vector3 center = new Vector3(pX, pY, pZ);
					buffer.Bounds.Minimum = view.Point3DToCoordW(x, bottom, z, this) - new Vector3(barWidth / 2f, 0f, barDepth / 2f);
					buffer.Bounds.Maximum = view.Point3DToCoordW(x, height + bottom, z, this) + new Vector3(barWidth / 2f, 0f, barDepth / 2f);
					buffer.Geometry = m_Chart.m_rd.CreateSphere(unitSize / 2, m_iDetailLevel / 2, m_iDetailLevel / 2);
					m_Chart.m_rd.ChangeVerticeColors3D(buffer.Geometry, RenderHelpers.ToColorRD(m_material.DiffuseColor));
					float sizeY = (float)Math.Abs(p0 - p1);
					// The scaling is stored into the shape itself, and the world matrix is then
					// reset so the scaling is not applied a second time at render.
					buffer.NormalMatrix = Matrix.Scaling(barWidth, sizeY, barDepth);
					m_Chart.m_rd.Transform3DDrawDataPositions(buffer.Geometry, ref buffer.NormalMatrix);
					buffer.TransformMatrix = Matrix.Translation(center);
					buffer.NormalMatrix = Matrix.Identity;
					break;
				}
				}

				// Every other shape is built centred on the origin and moved to the bar's vertical
				// midpoint by the local matrix.
				if (m_shape != BarShape3D.Ellipsoid)
				{
					// The hit box spans from bottom to top in world units and extends by half the
					// width and depth on each side.
					buffer.Bounds.Minimum = view.Point3DToCoordW(x, bottom, z, this) - new Vector3(barWidth / 2f, 0f, barDepth / 2f);
					buffer.Bounds.Maximum = view.Point3DToCoordW(x, height + bottom, z, this) + new Vector3(barWidth / 2f, 0f, barDepth / 2f);

					double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
					double p1 = m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight);
					float pY = (float)(p0 + (p1 - p0) / 2d);
					float pX = m_axisX.ValueToCoordinate(x, view.m_dimensions.m_dWidth);
					float pZ = m_axisZ.ValueToCoordinate(z, view.m_dimensions.m_dDepth);
					Vector3 p = new Vector3(pX, pY, pZ);
					buffer.TransformMatrix = Matrix.Translation(p);
					buffer.NormalMatrix = Matrix.Identity;
				}
				this.CreateValueBuffer.Add(buffer);

				// Value labels are zero-size boxes at the top of the bar; hit testing ignores them
				// because only bar items are counted.
				if (m_valueLabelStyle.m_bVisible)
				{
					// bar's value is to be shown at the end cap
					BarDrawItemData3D bufferValue = new BarDrawItemData3D(this, BarDrawItemType3D.Value, i);
					Vector3 posValue0 = view.Point3DToCoordW(x, height + bottom, z, this);
					Vector3 posValue = new Vector3((float)(posValue0.X + m_valueLabelStyle.m_worldOffset.X), (float)(posValue0.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(posValue0.Z + m_valueLabelStyle.m_worldOffset.Z));
					bufferValue.Bounds.Minimum = posValue;
					bufferValue.Bounds.Maximum = posValue;
					bufferValue.Marked = m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off;

					m_valueLabelStyle.m_rectTextMeasured = RectangleRD.Empty;

					SupplyCustomValueStringEventArgs Params = new SupplyCustomValueStringEventArgs();
					Params.Series = this;
					Params.Value = m_aValues[i].Y;
					// Without a handler the label is the plain ToString of Y, in the current
					// culture.
					ValueToString(this, Params);

					bufferValue.TitleText = Params.ValueAsString;
					this.CreateValueBuffer.Add(bufferValue);
				}
			}

			// Triangle sorting is only switched on for the ordering transparency mode.
			m_bChanged = false;
			rbmqz = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
        }

        private global::ElvaRo.RenderingEngine.DrawData DrawSimpleBarValue(double height, double bottom, float width, float depth)
        {
			View3D view = m_Parent as View3D;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
		    // All shapes take their height as the absolute world distance between bottom and top,
		    // so negative bars build upwards from their top end.
		    return m_Chart.m_rd.MakeBoxDrawData3D(width, yHeight, depth, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

        private global::ElvaRo.RenderingEngine.DrawData DrawBeveledBarValue(double height, double bottom, float width, float depth)
        {
			// The corner size is a percentage of the width. Example: 25 percent of a width of 2
			// gives 0.5.
			float curvature = (float)m_dCornerPercentage * width / 100.0f;
			View3D view = m_Parent as View3D;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
            return m_Chart.m_rd.MakeBeveledBoxDrawData3D(width, yHeight, depth, curvature, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

		private global::ElvaRo.RenderingEngine.DrawData DrawCylinderBarValue(double height, double bottom, float width, float depth, int detailLevel)
		{
			View3D view = m_Parent as View3D;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
			// The cylinder takes half the width as radius and ignores the depth argument.
			return m_Chart.m_rd.MakeCylinderDrawData3D(width / 2f, yHeight, detailLevel, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
		}

		private global::ElvaRo.RenderingEngine.DrawData DrawConeBarValue(double height, double bottom, float width, float depth, int detailLevel, bool reversed)
		{
			View3D view = m_Parent as View3D;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
			return m_Chart.m_rd.MakeConeDrawData3D(width / 2f, yHeight, detailLevel, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor, reversed);
		}

		private global::ElvaRo.RenderingEngine.DrawData DrawRoundedCylinderBarValue(double height, double bottom, float width, float depth, int detailLevel, int segmentCount)
		{
			// The segment count passed in is a quarter of the detail level; 60 gives 15.
			View3D view = m_Parent as View3D;
			float curvature = (float)m_dCornerPercentage * width / 100.0f;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
			return m_Chart.m_rd.MakeRoundedCylinderDrawData3D(width / 2f, yHeight, curvature, detailLevel, segmentCount, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
		}

		private global::ElvaRo.RenderingEngine.DrawData DrawPyramidBarValue(double height, double bottom, float width, float depth, bool reversed)
		{
			View3D view = m_Parent as View3D;
			double p0 = m_axisY.ValueToCoordinate(bottom, view.m_dimensions.m_dHeight);
			float yHeight = (float)(Math.Abs(m_axisY.ValueToCoordinate(height + bottom, view.m_dimensions.m_dHeight) - p0));
			return m_Chart.m_rd.MakePyramidDrawData3D(width, yHeight, depth, new Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor, reversed);
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Fields marked NonSerialized are empty after deserialization, so the buffer list and
			// the lock are rebuilt and the hovered index reset.
			CreateValueBuffer = new List<BarDrawItemData3D>();
			m_oBufferLock = new object();
			m_iBarIndexUnderUserInteractiveDevice = -1;
		}

        /// <summary>
        /// Clear (remove all points from) the series.
        /// </summary>
        public override void Clear()
        {
            // Uses the same lock as adding values so a concurrent add cannot see a half-cleared
            // series.
            lock (m_oBufferLock)
            {
                m_bChanged = true;
                m_aValues = null;
                m_iActualPointCount = 0;
                m_iBarIndexUnderUserInteractiveDevice = -1;
                m_dTotal = 0;
                m_bMinMaxCalculated = false;
            }
            OnPropertyChanged(this, this, 0, "");
        }
        #endregion

		#region Internal methods
        
        /// <summary>
        /// Frees all data used for bar drawing.
        /// </summary>
        internal override void FreeDrawData()
        {
            m_bChanged = true;
            m_dTotal = 0;
			m_bMinMaxCalculated = false;

			// Shape buffers are disposed but the items stay in the list until the next draw clears
			// them.
			foreach (var bufU in this.CreateValueBuffer)
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref bufU.Geometry);
			}

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (m_valueLabelStyle != null)
			{
				m_valueLabelStyle.FreeDrawData();
			}

			RenderHelpers.NullSafeDispose(m_sphereShape as IDisposable);
			m_sphereShape = null;
        }

		internal override void ResetRenderState()
		{
			base.ResetRenderState();
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIcon);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Called by the Dispose() method of the View3D object, which is the object to call Dispose to.
		/// </summary>
		/// <param name="disposing">Disposing flag.</param>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
				// The whole buffer list is emptied here, unlike in FreeDrawData.
				foreach (var bufU in this.CreateValueBuffer)
				{
					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref bufU.Geometry);
				}
				CreateValueBuffer.Clear();

				RenderHelpers.NullSafeDispose(m_sphereShape as IDisposable);

				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_valueLabelStyle != null)
				{
					m_valueLabelStyle.Dispose();
				}
			}
			// These references are dropped whether or not managed resources are disposed.
			m_title = null;
			m_valueLabelStyle = null;
			m_sphereShape = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Internal members
		/// <summary>
		/// Get number of point values in the series.
		/// </summary>
		/// <returns></returns>
		internal override int GetPointCount()
		{
			return m_iActualPointCount;
		}

		/// <summary>
		/// Gets coordinate value by index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal override PointDouble3D GetPoint(int index)
		{
			// Out-of-range indexes return a MinValue point rather than throwing.
			if (m_aValues != null && index < m_iActualPointCount)
			{
				BarSeriesValue3D v = m_aValues[index];
				return new PointDouble3D(v.X, v.Y, v.Z);
			}
			return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
		}

		/// <summary>
		/// Gets series title.
		/// </summary>
		/// <returns></returns>
		internal override string GetDescriptionText()
		{
			if (m_title == null)
			{
				return null;
			}
			return m_title.m_strTitleText;
		}


		/// <summary>
		/// Gets series color.
		/// </summary>
		/// <returns></returns>
		internal override ColorRD GetHighlightColor()
		{
			// No color while the data cursor has no bar under it.
			if (0 > m_iDataCursorBarIndex)
			{
				return ColorRD.Transparent;
			}
			return RenderHelpers.ToColorRD(m_material.m_diffuseColorUI);
		}
		#endregion

		#region Explicit interface implementations

		#region IDataCursor implementation

		PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat screenPosition, DataCursor.DataCursor owner, out PointFloat origo, out float asqDistance)
		{
			origo = PointFloat.NaN;
			asqDistance = float.MaxValue;
			m_iDataCursorBarIndex = -1;
			if (!m_bVisible || !m_bEnableCursorTracking)
			{
				return PointDouble3D.NaN;
			}

		    SharpDX.Ray userInteractiveDeviceRay = m_Chart.rbiwc.CreatePickRay(new SharpDX.Vector2(screenPosition.X, screenPosition.Y));

			// Hit testing returns false while user interaction is off, so it is forced on for the
			// cursor and restored on both paths.
			bool prevUserInteraction = m_bUserInteraction;
			m_bUserInteraction = true;

			float distance;
			if (IsPositionOver((int)screenPosition.X, (int)screenPosition.Y, userInteractiveDeviceRay, out distance, out int nBar))
			{
				m_iDataCursorBarIndex = nBar;

				m_bUserInteraction = prevUserInteraction;
				origo = screenPosition;

				asqDistance = distance * distance;
				View3D view3d = m_Parent as View3D;
				
				float barWidth = (float)m_dBarWidth;
				double seriesVisibleCount = view3d.m_barViewOptions.m_iBarSeriesVisibleCount;
				double seriesMaxValueCount = view3d.m_barViewOptions.m_iBarSeriesMaxValueCount;
				double seriesDepthShare = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / seriesVisibleCount;
				double xUnitsPerPixel = (m_axisX.m_dMaximum - m_axisX.m_dMinimum) / view3d.m_dimensions.m_dWidth;
				double barSpacing = view3d.m_barViewOptions.m_dBarSpacing;

				double groupSpacing = 0;
				double barStep = 0;
				double groupWidth = 0;
				double barOffsetX = 0;

				double x;
				double height;
				double z;
				double bottom;

				CalcBarBeginAndEndCoordinates(nBar, view3d, seriesVisibleCount, seriesMaxValueCount, seriesDepthShare, xUnitsPerPixel, barSpacing, ref barWidth, ref groupSpacing, ref barStep, ref groupWidth, ref barOffsetX, out x, out height, out z, out bottom);

				// The cursor point is the top of the bar, so stacked and stretched bars report
				// their end level rather than the raw Y.
				return new PointDouble3D(x, bottom + height, z);
			}

			m_bUserInteraction = prevUserInteraction;
			return PointDouble3D.NaN;
		}

		/// <summary>
		/// This override is called when series object changes and
		/// state of the series is to be invalidated - for example changing point count, text string etc.
		/// </summary>
		/// <param name="caller">Original caller object.</param>
		/// <param name="anyResource">Used internally.</param>
		/// <param name="flags">Used internally.</param>
		/// <param name="description">Used internally.</param>
		internal override void OnPropertyChanged(object caller, object anyResource, uint flags, string description)
		{
			// Draw data and shared buffers are freed first so the next draw rebuilds from the
			// changed state.
			FreeDrawData();
			ResetRenderState();
			base.OnPropertyChanged(this, anyResource, flags, description);
		}

		#endregion

		/// <summary>
		/// Assigns this series as the parent of its values and material.
		/// </summary>
		/// <param name="anyResource">Parent node.</param>
		/// <returns>Combined result of the base and the material.</returns>
		internal override bool SetNewParent(IChartNodeInt anyResource)
		{
			bool firstValue = base.SetNewParent(anyResource);

			if (m_aValues != null)
			{
				// The loop runs over the whole array length, not just the point count, so slots
				// past the count are reparented too.
				for (int i = 0, loopTo = m_aValues.Length; i < loopTo; i++)
				{
					if (m_aValues[i] != null)
					{
						m_aValues[i].m_series = this;
					}
				}
			}
			if (m_material != null)
			{
				firstValue = firstValue | m_material.SetNewParent(this);
			}
			return firstValue;
		}
		#endregion

		#region Load/Save

		/// <summary>
		/// Loads the given .csv file into the series. Each line holds the columns X, Y, Z and Text.
		/// </summary>
		/// <param name="file">Filename including the full specified path</param>
		/// <param name="separator">The separator to use as a delimiter.</param>
		/// <returns>True if loaded succesfully, false if an error occurred.</returns>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			if (!ChartTools.FileExists(file)) return false;
			char decimalPoint, delimiter;
			ChartTools.SeparatorCSV_GetValuesForSeries(separator, out delimiter, out decimalPoint);
			List<BarSeriesValue3D> values = new List<BarSeriesValue3D>();
			// Compose the parser
			bool successfulResult = ChartTools.ReadCsvFile(file, separator, (line) => {
				string[] columns = line.Split(new[] { delimiter });
				if (columns.Length != 4) return false;

				BarSeriesValue3D pv = new BarSeriesValue3D();
				pv.X = ParseDouble(columns[0]);
				pv.Y = ParseDouble(columns[1]);
				pv.Z = ParseDouble(columns[2]);
				pv.Text = columns[3];
				values.Add(pv);
				return true;
			}).Item1; // Call the generic parser function
			// Finally insert the data points to the series
			if (successfulResult)
			{
				// The loaded values replace the series through the Values property, so the count
				// becomes the list length and the chart is invalidated.
				this.Values = values.ToArray();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Saves the series contents to the specified .csv file.
		/// 
		/// The format of each line is [X] [Y] [Z] [Text], separated by the delimiter.
		/// </summary>
		/// <param name="file">The path to the .csv file. The folder must exist, and the write permissions must be OK.</param>
		/// <param name="separator">The delimiter to use.</param>
		/// <returns>True if saved successfully, False if error occurred.</returns>
		public override bool SaveToCSV(string file, SeparatorCSV separator) {
			bool result = false;
			// Any existing file is deleted before writing a new one.
			ChartTools.TryDelete(file);
			using (StreamWriter sw = File.CreateText(file))
			{
				if (m_aValues != null)
				{
					BarSeriesValue3D point;
					char decimalPoint, delimiter;
					ChartTools.SeparatorCSV_GetValuesForSeries(separator, out delimiter, out decimalPoint);
					// The header is written only when values exist; an empty series gives an empty
					// file.
					sw.WriteLine("X" + delimiter + "Y" + delimiter + "Z" + delimiter + "Text");
					for (int index = 0, count = m_iActualPointCount; index < count; index++)
					{
						point = m_aValues[index];
						// Null entries are skipped, so saved lines can be fewer than the point
						// count.
						if (point == null) continue;
						string line = string.Format("{0}" + delimiter + "{1}" + delimiter + "{2}" + delimiter + "{3}", ChartTools.DoubleValueToLineCSV(point.X, decimalPoint), ChartTools.DoubleValueToLineCSV(point.Y, decimalPoint), ChartTools.DoubleValueToLineCSV(point.Z, decimalPoint), point.Text);
						sw.WriteLine(line);
					}
				}

				result = true;
			}
			return result;
		}

		#endregion


		#region Overrides

		/// <summary>
		/// Returns the text description of the series.
		/// </summary>
		/// <returns>String value that describes current series.</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		/// <summary>
		/// Delegate for the event for formatting a value to a custom string.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		[Description("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
		public delegate void SupplyCustomValueStringEventHandler(object sender, SupplyCustomValueStringEventArgs e);

        #region Public members
		/// <summary>
		/// Bar values of the series.
		/// </summary>
		[Description("Values array."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BarSeriesValue3D[] Values
        {
            get
            {
                return m_aValues;
            }
            set
            {
                m_aValues = value;
                // The count becomes the full array length, so every slot counts as used, including
                // nulls.
                this.m_iActualPointCount = (value != null) ? value.Length : 0;
                this.FreeDrawData();
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets the number of bar values added so far.
        /// </summary>
        [Description("Value count stored in the Values array.")]
        public int ValueCount
        {
            get
            {
                return this.m_iActualPointCount;
            }
        }

		/// <summary>
		/// Contains the <see cref="ValueTitle3DBase">settings for drawing value text</see>, the text is drawn above the bars' ends.
		/// </summary>
		[Description("Series value text display properties.")]
		public ValueTitle3DBar ValueLabelSettings
        {
			get
			{
				return this.m_valueLabelStyle;
			}
			set
			{
				this.SetValueLabelStyle(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Contains the <see cref="SeriesTitle3DBase">settings for drawing series title text</see>, drawn above the series in the View3D area.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle3DBar Title
        {
			get
			{
				return m_title;
			}
			set
			{
				this.SetTitle(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

        /// <summary>
        /// Bottom level of the bars.
        /// </summary>
		[Description("Base level.")]
		public double BaseLevel
        {
			get
			{
				return this.m_dBaseLevel;
			}
			set
			{
				this.m_dBaseLevel = value;
				this.FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Bar shape.
		/// </summary>
		[Description("Bar shape.")]
		public BarShape3D Shape
        {
			get
			{
				return this.m_shape;
			}
			set
			{
				this.m_shape = value;
				this.FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Width of the bars. Values not above zero are replaced with 1.
		/// </summary>
		[Description("Bar width.")]
		public double BarWidth
        {
			get
			{
				return m_dBarWidth;
			}
			set
			{
				// Zero or negative widths become 1.
				m_dBarWidth = (value > 0) ? value : 1;
				this.FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Depth of the bars. Values not above zero are replaced with 1.
		/// </summary>
		[Description("Bar depth.")]
		public double BarDepth
        {
			get
			{
				return this.m_dBarDepth;
			}
			set
			{
				this.m_dBarDepth = (value > 0) ? value : 1;
				this.FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Rounded cylinder and beveled cylinder style: corner size as a percentage of the bar width, at most 50.
		/// </summary>
		[Description("Corner percentage on rounded cylinder and beveled styles.")]
		public double CornerPercentage
        {
			get
			{
				return m_dCornerPercentage;
			}
			set
			{
				// A negative value becomes 1, not 0, and anything above 50 becomes 50.
				if (value < 0)
				{
					m_dCornerPercentage = 1;
				}
				else if (value > 50)
				{
					m_dCornerPercentage = 50;
				}
				else
				{
					m_dCornerPercentage = value;
				}

				FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Detail level of the rounded bar shapes, at least 4.
		/// </summary>
		[Description("Detail level on some draw styles.")]
		public int DetailLevel
        {
			get
			{
				return m_iDetailLevel;
			}
			set
			{
				// Values of 4 or less become 4.
				m_iDetailLevel = (value > 4) ? value : 4;

				FreeDrawData();
				this.OnPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
	}
}
