/*
 * Holds the data of one XY line series in one of two collections: plain points or points with
 * error bars, chosen by PointsType. Every read goes through m_pointsType and m_iActualPointCount,
 * which together decide which collection is used and how many entries are valid.
 * Dependency-property callbacks swap collections, reset the seek indexes, mark the regression as
 * dirty and invalidate the chart. PointsToCoords and PointsToErrorCoords turn the visible X range
 * into screen coordinates under m_lockDataPoints, resuming after the last sample index recorded by
 * the previous update. DeletePointsBeforeX and FreeDrawDataBeforeX move that bookkeeping and free
 * render data when old samples leave the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Mathematics;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
  /// <summary>[en] Point line series. </summary>
	[Serializable]
	[Description("Point line series.")]
	public class PointLineSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader
	{
		#region Events and delegates
		/// <summary>
		/// [en] The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedHandler(object sender, OldDataDroppedPointLineSeriesEventArgs e);

		/// <summary>[en] Occurs when old data points have been dropped.</summary>
		[Description("Occurs when old data points have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedHandler OldDataDropped;
		#endregion

		#region Fields
		/// <summary>
		/// Mirror of the RegressionFitting property, set only by RegressionFittingChanged; None
		/// makes GetRegressionFactors return null whatever factors are cached.
		/// </summary>
		internal Regression m_regressionFitting = Regression.None;
		/// <summary>
		/// Mirror of RegressionPolyOrder, which is coerced to at least -1; UpdateRegressionFactors
		/// reads -1 as "point count minus one", so the fit passes through every point.
		/// </summary>
		internal int m_iRegressionPolyOrder = 3;
		[NonSerialized]
		private double[] m_aRegressionPolynomialFactors = null;
		protected const int ciPointInitialSize = 0;
		/// <summary>
		/// Chooses which collection, Points or PointsWithErrors, every accessor and conversion
		/// reads; it is changed through SetPointsType so the active count follows it.
		/// </summary>
		internal PointsType m_pointsType;

		/// <summary>
		/// Mirror of ScrollModePointsKeepLevel, kept in the range 1 to 100 by
		/// CoerceScrollModePointsKeepLevel.
		/// </summary>
		internal int m_iScrollModePointsKeepLevel = 5;

		/// <summary>
		/// Error bar settings owned by this series; every path that replaces them disposes the
		/// previous instance first.
		/// </summary>
		internal ErrorBarSettings m_errorBarSettings = null;
		/// <summary>
		/// Active plain-point collection; SetPoints keeps this field, the count holders and the
		/// statistics in step with the Points property.
		/// </summary>
		internal SeriesPointCollection m_points = null;
		/// <summary>
		/// Active error-point collection, assigned in PointsWithErrorsChanged when a different
		/// instance is bound.
		/// </summary>
		internal SeriesErrorPointCollection m_pointsWithErrors = null;

		/// <summary>
		/// Seek start hint for error bars on sweep page 0; PointsToErrorCoords passes it to
		/// SeekVisibleRangeStartPointIndex so the search begins near the last visible start.
		/// </summary>
		[NonSerialized]
		internal int m_iEBLastRangeSeekStartPointIndex0 = 0;

		/// <summary>
		/// Same seek hint as above, for sweep page 1.
		/// </summary>
		[NonSerialized]
		internal int m_iEBLastRangeSeekStartPointIndex1 = 0;

		/// <summary>
		/// Index of the last error point converted by the previous PointsToErrorCoords call; -1
		/// means no incremental state, so the next call seeks the start by X value.
		/// </summary>
		[NonSerialized]
		internal int m_iEBPreviousUpdateLastSampleIndex = -1;

		/// <summary>
		/// X value of that last converted error point; it is used as a lower bound for the next
		/// seek when the index is -1.
		/// </summary>
		[NonSerialized]
		internal double m_dEBPreviousUpdateLastPointX = 0;

		/// <summary>
		/// Reset to double.MinValue by FreeDrawData and OnDeserialized together with the other
		/// error-bar state.
		/// </summary>
		[NonSerialized]
		internal double m_dEBXAxisMaxPreviousRound = double.MinValue;

		/// <summary>
		/// Render data for the X error bars on page 0. The four lists below are cut by
		/// FreeDrawDataBeforeX and emptied by Clear and DiposeErrorBarsDrawData.
		/// </summary>
		[NonSerialized]
		internal List<DrawData> m_ddErrorBarsX0 = new List<DrawData>();

		[NonSerialized]
		internal List<DrawData> m_ddErrorBarsX1 = new List<DrawData>();

		[NonSerialized]
		internal List<DrawData> m_ddErrorBarsY0 = new List<DrawData>();

		[NonSerialized]
		internal List<DrawData> m_ddErrorBarsY1 = new List<DrawData>();

		/// <summary>
		/// Set whenever points, points type or regression settings change; UpdateRegressionFactors
		/// clears it after refitting.
		/// </summary>
		[NonSerialized]
		internal bool m_bRegressionFactorsDirty = true;

		/// <summary>
		/// The regression object from the last fit; its Factors are copied into
		/// m_aRegressionPolynomialFactors.
		/// </summary>
		[NonSerialized]
		internal PolynomialRegression m_polynomialRegression = null;
    /// <summary>
    /// Mirror of IndividualPointColoring; any value other than Off makes PointsToCoords read a
    /// color from each point.
    /// </summary>
    internal PointColoringTarget m_eColoringSource = PointColoringTarget.Off;

		/// <summary>
		/// Command behind SaveToCsv, created in Construct2 during Construct.
		/// </summary>
		private DelegateCommand m_saveToCsv = null;
		#endregion

		#region Constructor
		/// <summary>[en] Creates new default instance of PointLineSeries object.</summary>
		public PointLineSeries()
		{
			// The parameterless path skips axis assignment, so axes and owner are attached later.
			Construct();
		}//PointLineSeries

		/// <summary>[en] Creates new instance
		/// of PointLineSeries object.</summary>
		/// <param name="owner">[en] Owner view.</param>
		/// <param name="axisX">[en] X axis.</param>
		/// <param name="axisY">[en] Y axis.</param>
		public PointLineSeries(ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY):base(owner)
		{
			// Both axes are stored before UpdateAxisIndexes receives the owner view, and Construct
			// runs only after that.
			m_axisY = axisY;
			m_axisX = axisX;
			UpdateAxisIndexes(owner);
			Construct();
		}//PointLineSeries

		//frees the resources
		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
      // Managed settings are disposed only on the explicit disposing path; the field is cleared on
      // both paths before base cleanup runs.
      if(disposing && m_errorBarSettings != null)
        m_errorBarSettings.Dispose();
			m_errorBarSettings = null;
			base.Dispose(disposing);
		}//Dispose
		#endregion

		#region Construct
		//construct instance
		/// <inheritdoc/>
		protected override void Construct()
		{
			// Base construction runs first, then each new collection is pushed through
			// SetCurrentValue. That fires PointsChanged and PointsWithErrorsChanged, which
			// subscribe the collection and set the counts and statistics.
			base.Construct();
			m_points = new SeriesPointCollection();
			SetCurrentValue(PointsProperty, m_points);

			m_pointsWithErrors = new SeriesErrorPointCollection();
			SetCurrentValue(PointsWithErrorsProperty, m_pointsWithErrors);

			// Builds the SaveToCsv command before error bar settings are created.
			Construct2();

			CreateErrorBarSettings();
		}//Construct

		private void CreateErrorBarSettings()
		{
			if(m_errorBarSettings != null)
				m_errorBarSettings.Dispose();
			// The field is assigned before SetCurrentValue on purpose. ErrorBarsChanged returns
			// early when the incoming value equals the field and is not null, so the new settings
			// are not disposed by their own change callback.
			m_errorBarSettings = new ErrorBarSettings(this);
			SetCurrentValue(ErrorBarsProperty, m_errorBarSettings);
		}
		#endregion

		#region SetPointsType
		/// <summary>
		/// Switching type swaps in the count saved for that collection, so each collection keeps
		/// its own length across switches. Statistics are reset and the regression is marked for
		/// refit.
		/// </summary>
		private void SetPointsType(PointsType value)
		{
			m_bRegressionFactorsDirty = true;
			m_pointsType = value;
			if(value == PointsType.ErrorPoints)
				m_iActualPointCount =  m_iErrorPointCountHolder;
			else if(value == PointsType.Points)
				m_iActualPointCount = m_iPointCountHolder;
			m_stat.Reset();
		}//SetPointsType
		#endregion

		#region SetPoints
		/// <summary>
		/// A null collection counts as 0 points. The line seek hints return to 0, and the count is
		/// stored both as the active count and in the plain-point holder that SetPointsType
		/// restores later.
		/// </summary>
		private void SetPoints(SeriesPointCollection value)
		{
			int count = (null != value) ? value.Count: 0;
			m_points = value;
			m_bPointsCreatedByDesignerRandomizer = false;
			m_bRegressionFactorsDirty = true;
			m_iLineLastRangeSeekStartPointIndex0 = 0;
			m_iLineLastRangeSeekStartPointIndex1 = 0;
			m_iActualPointCount = count;
			m_iPointCountHolder = m_iActualPointCount;
			m_stat.Reset();
			// XMin and XMax come from the first and last entries, which matches the ascending-X
			// order the seeks and binary search rely on.
			if(count > 0)
			{
				m_stat.XMin = m_points[0].X;
				m_stat.XMax = m_points[m_iActualPointCount-1].X;
			}
		}//SetPoints
		#endregion

		#region SetErrorBars
		private void SetErrorBars(ErrorBarSettings value)
		{
			if(m_errorBarSettings != null)
				m_errorBarSettings.Dispose();
			m_errorBarSettings = value;
			if(null != m_errorBarSettings)
				m_errorBarSettings.SetSubNodeOwners(this);
			else
				CreateErrorBarSettings();
		}//SetErrorBars
		#endregion

    /// <summary>
    /// Explicit interface member that returns the coloring target stored by
    /// IndividualPointColoringChanged.
    /// </summary>
    PointColoringTarget IPerPointColoredSeries.PointColoringTaget
    {
      get { return m_eColoringSource; }
    }

		#region GetXValues
    /// <summary>
    /// [en] Gets the series points X values as an array.
    /// </summary>
		public double[] GetXValues()
		{
			// Copies under the data lock so the array length and the contents come from one
			// consistent state; with no points an empty array is returned.
			lock (m_lockDataPoints)
			{
				double[] aXValues = new double[m_iActualPointCount];
        if(this.m_pointsType == PointsType.Points)
				{
					SeriesPointCollection l_points = this.Points;
					for(int i = 0; i < m_iActualPointCount; ++i)
						aXValues[i] = l_points[i].X;
				}
				else
				{
					SeriesErrorPointCollection pointsWithErrors = this.PointsWithErrors;
					for(int i = 0; i < m_iActualPointCount; ++i)
						aXValues[i] = pointsWithErrors[i].X;
				}
				return aXValues;
			}
		}
		#endregion

		#region GetYValues
    /// <summary>
    /// [en] Gets the series points Y values as an array.
    /// </summary>
		public double[] GetYValues()
		{
			// Same as GetXValues but reads Y; the local array holds Y values, and its length comes
			// from m_iActualPointCount rather than the collection count.
			lock (m_lockDataPoints)
			{
				double[] aXValues = new double[m_iActualPointCount];
        if(this.m_pointsType == PointsType.Points)
				{
					SeriesPointCollection l_points = this.Points;
					for(int i = 0; i < m_iActualPointCount; ++i)
						aXValues[i] = l_points[i].Y;
				}
				else
				{
					SeriesErrorPointCollection pointsWithErrors = this.PointsWithErrors;
					for(int i = 0; i < m_iActualPointCount; ++i)
						aXValues[i] = pointsWithErrors[i].Y;
				}
				return aXValues;
			}
		}
		#endregion

		#region SetXValue
    /// <summary>
    /// [en] Sets the X value of the data point at index.
    /// </summary>
		public void SetXValue(int index, double xValue)
		{
			// An index outside 0..count-1 is ignored silently, with no exception; the check runs
			// before the lock is taken.
			if(index >= m_iActualPointCount || index < 0)
				return;
			lock (this.m_lockDataPoints)
			{
				if(m_pointsType == PointsType.Points)
					this.Points[index].X = xValue;
				else
					this.PointsWithErrors[index].X = xValue;
			}
		}
		#endregion

		#region CheckDataPointsAreInAscendingOrder

    /// <summary>
    /// [en] Check if all data points X values are in ascending order.
    /// </summary>
		public bool CheckDataPointsAreInAscendingOrder()
		{
			// Zero or one point always counts as ordered. Equal neighbours pass, because only a
			// strictly smaller X fails; for example X 1, 2, 2, 3 gives true and 1, 3, 2 gives
			// false.
			if(m_iActualPointCount <= 1)
				return true;
			lock (this.m_lockDataPoints)
			{
				if(this.m_pointsType == PointsType.Points)
				{
					SeriesPointCollection l_points = this.Points;
					for(int i = 1; i < m_iActualPointCount; ++i)
					{
						if(l_points[i].X < l_points[i-1].X)
							return false;
					}
				}
				else
				{
					SeriesErrorPointCollection l_points = this.PointsWithErrors;
					for(int i = 1; i < m_iActualPointCount; ++i)
					{
						if(l_points[i].X < l_points[i-1].X)
							return false;
					}
				}
				return true;
			}
		}
		#endregion

		#region SetYValue
    /// <summary>
    /// [en] Sets the Y value of the data point at index.
    /// </summary>
		public void SetYValue(int index, double yValue)
		{
			if(index >= m_iActualPointCount || index < 0)
				return;
			lock (this.m_lockDataPoints)
			{
				if(m_pointsType == PointsType.Points)
					this.Points[index].Y = yValue;
				else
					this.PointsWithErrors[index].Y = yValue;
			}
		}
		#endregion

		#region DeletePointsBeforeX
    /// <summary>[en] Delete all data points before x value given.</summary>
		public void DeletePointsBeforeX(double xValue)
		{
			// Removes leading points whose X is below xValue from the active collection. The
			// removed count is taken from the collection length before and after the removal.
			lock (this.m_lockDataPoints)
			{
				int removedPointCount = 0;
				if(m_pointsType == PointsType.Points)
				{	
					SeriesPointCollection l_points = this.m_points;
					if(m_iActualPointCount > 0)
					{
						int countBefore = l_points.Count;
						l_points.RemoveAllBefore(xValue);
						removedPointCount = countBefore - l_points.Count;
						if(l_points.Count > 0)
						{
							m_stat.XMin = l_points[0].X;
							m_stat.XMax = l_points[m_iActualPointCount-1].X;
						}
					}
					m_stat.PointCount = m_iActualPointCount;
				}
				else
				{
					SeriesErrorPointCollection l_points = this.PointsWithErrors;
					if(m_iActualPointCount > 0)
					{
						int countBefore = l_points.Count;
						l_points.RemoveAllBefore(xValue);
						removedPointCount = countBefore - l_points.Count;
						if(l_points.Count > 0)
						{
							m_stat.XMin = l_points[0].X;
							m_stat.XMax = l_points[m_iActualPointCount-1].X;
						}
					}
					m_stat.PointCount = m_iActualPointCount;
				}
				// The incremental indexes from the previous updates point into the old array, so
				// each is moved down by the removed count. For example, a last index of 99 with 30
				// removed becomes 69. Values that fall below -1 are clamped: the line index to -2,
				// the points and error-bar indexes to -1.
				m_iLinePreviousUpdateLastSampleIndex -= removedPointCount;
				if(m_iLinePreviousUpdateLastSampleIndex < -1)
					m_iLinePreviousUpdateLastSampleIndex = -2;
				m_iPointsPreviousUpdateLastSampleIndex -= removedPointCount;
				if(m_iPointsPreviousUpdateLastSampleIndex < -1)
					m_iPointsPreviousUpdateLastSampleIndex = -1;
				m_iEBPreviousUpdateLastSampleIndex -= removedPointCount;
				if(m_iEBPreviousUpdateLastSampleIndex < -1)
					m_iEBPreviousUpdateLastSampleIndex = -1;
			}//lock
		}//DeletePointsBeforeX
		#endregion

		#region GetFirstPointIndexBeforeX
    /// <summary>[en] Returns the index of the first point whose X coordinate is not smaller than given x value. (Note!: no look ups are made from series different than this. Identical point X search order are used as in PointsToCoords)</summary>
    /// <param name="xValue"></param>
		private int GetFirstPointIndexBeforeX(double xValue)
		{
			// Linear scan with no lock that counts the leading points whose X is below xValue.
			// With X 1, 2, 3, 5 and xValue 3 it returns 2. If every point is below, it returns the
			// point count. A NaN X stops the scan, because the negated comparison is true for NaN.
			int firstIndex = 0;
			if(m_pointsType == PointsType.Points)
			{
				for(int i = 0; i < m_iActualPointCount; ++i)
				{
					if(!(m_points[i].X < xValue))
						break;
					++firstIndex;
				}
			}
			else
			{
				for(int i = 0; i < m_iActualPointCount; ++i)
				{
					if(!(m_pointsWithErrors[i].X < xValue))
						break;
					++firstIndex;
				}
			}
			return firstIndex;
		}//GetFirstPointIndexBeforeX
		#endregion

		#region RaiseOldDataDroppedEvent
		internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
		{
			// The argument object is built only when at least one handler is attached. The series
			// passes itself both as sender and inside the arguments.
			if(null != OldDataDropped)
			{
				OldDataDroppedPointLineSeriesEventArgs oddlseea = new OldDataDroppedPointLineSeriesEventArgs();
				oddlseea.DroppedBeforeX = droppedBeforeX;
				oddlseea.ExistingDataPointMinX = existingDataPointMinX;
				oddlseea.Series = this;
				OldDataDropped(this, oddlseea);
			}
		}//RaiseOldDataDroppedEvent
		#endregion

		#region FreeDrawDataBeforeX
		/// <summary>[en] Frees the draw data before X axis value. Used by ScrollWhenSweep mode.</summary>
		/// <param name="xAxis"></param>
		/// <param name="xValue"></param>
		internal void FreeDrawDataBeforeX(AxisX xAxis, double xValue)
		{
			// The X value is converted to a pixel coordinate once, and every render list is cut at
			// that pixel. On a reversed axis older data lies to the right, so
			// DeleteRenderingDataAfterX is used in place of DeleteRenderingDataBeforeX.
			float coordX = xAxis.ValueToCoordNonDPI(xValue, false, null);

			// Page 0 line and point lists hold groups that each carry their own ListDrawData, so
			// they need two loops. The page 1 lists and the error bar lists hold DrawData
			// directly.
			if(null != m_ddLineList0)
			{
				for(int i = 0;i < m_ddLineList0.Count;i++)
				{
					for(int j = 0; j < m_ddLineList0[i].ListDrawData.Count; j++)
					{
            DrawData dd = m_ddLineList0[i].ListDrawData[j];
            if(xAxis.m_bReversed)
							m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
						else
							m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
					}
				}
			}
			if(null != m_ddLineList1)
			{
				for(int i = 0;i < m_ddLineList1.Count;i++)
				{
					DrawData dd = m_ddLineList1[i];
					if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			if(null != m_ddPointsList0)
			{
				for(int i = 0; i < m_ddPointsList0.Count; ++i)
				{
					for(int j = 0; j < m_ddPointsList0[i].ListDrawData.Count; j++)
					{
            DrawData dd = m_ddPointsList0[i].ListDrawData[j];
            if(xAxis.m_bReversed)
							m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
						else
							m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
					}
				}
			}
			if(null != m_ddPointsList1)
			{
				for(int i = 0; i < m_ddPointsList1.Count; ++i)
				{
					DrawData dd = m_ddPointsList1[i];
          if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			if(null != m_ddErrorBarsX0)
			{
				for(int i = 0; i < m_ddErrorBarsX0.Count; ++i)
				{
					DrawData dd = m_ddErrorBarsX0[i];
          if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			if(null != m_ddErrorBarsX1)
			{
				for(int i = 0; i < m_ddErrorBarsX1.Count; ++i)
				{
					DrawData dd = m_ddErrorBarsX1[i];
          if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			if(null != m_ddErrorBarsY0)
			{
				for(int i = 0; i < m_ddErrorBarsY0.Count; ++i)
				{
					DrawData dd = m_ddErrorBarsY0[i];
          if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			if(null != m_ddErrorBarsY1)
			{
				for(int i = 0; i < m_ddErrorBarsY1.Count; ++i)
				{
					DrawData dd = m_ddErrorBarsY1[i];
          if(xAxis.m_bReversed)
						m_chart.m_rd.DeleteRenderingDataAfterX(dd, coordX);
					else
						m_chart.m_rd.DeleteRenderingDataBeforeX(dd, coordX);
				}
			}
			// Cursor-tracking data for the removed X range is freed as well, so hit tests do not
			// find points that are no longer drawn.
			FreeCursorResolverDataBeforeX(xAxis, xValue);
		}//FreeDrawDataBeforeX
		#endregion

		#region InvalidateData
		/// <inheritdoc/>
		public override void InvalidateData()
		{
			// X bounds are refreshed from the first and last points of the active collection
			// before the base invalidation runs; with no points the previous bounds stay.
			if(m_iActualPointCount > 0)
			{
				if(m_pointsType == PointsType.Points)
				{
					m_stat.XMin = Points[0].X;
					m_stat.XMax = Points[m_iActualPointCount-1].X;
				}
				else
				{
					m_stat.XMin = m_pointsWithErrors[0].X;
					m_stat.XMax = m_pointsWithErrors[m_iActualPointCount-1].X;
				}
			}//if
						
			base.InvalidateData();
		}//InvalidateData
		#endregion
				
		#region Clear
		/// <inheritdoc/>
		public override void Clear()
		{
			// Only the active collection is emptied, so the other one keeps its points. The count
			// is reset while the lock is held.
			lock (this.m_lockDataPoints)
			{
				if(m_pointsType == PointsType.Points)
					Points.Clear();
				else
					PointsWithErrors.Clear();
				m_iActualPointCount = 0;
				m_stat.Reset();
				m_stat.PointCount = m_iActualPointCount;
			}
			// Both sweep pages are flagged as changed, and every seek hint returns to 0 so the
			// next conversion searches from the start.
			m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
			m_iLineLastRangeSeekStartPointIndex0 = 0;
			m_iLineLastRangeSeekStartPointIndex1 = 0;
			m_iPointsLastRangeSeekStartPointIndex0 = 0;
			m_iPointsLastRangeSeekStartPointIndex1 = 0;
			m_iEBLastRangeSeekStartPointIndex0 = 0;
			m_iEBLastRangeSeekStartPointIndex1 = 0;
			// Base clearing runs before the error bar render data is disposed; the final
			// ChildPropertyChanged call notifies listeners with an empty property name.
			base.Clear();
			m_ddErrorBarsX0.DisposeAllAndClear();
			m_ddErrorBarsX1.DisposeAllAndClear();
			m_ddErrorBarsY0.DisposeAllAndClear();
			m_ddErrorBarsY1.DisposeAllAndClear();
			ChildPropertyChanged(this, this, 0, "");
		}//Clear
		#endregion

		#region SeekVisibleRangeStartPointIndex
		//assumed that point array is sorted in ascending order; returns 0 if search is not successful
		//NOTE! owner must lock m_lockDataPoints array!
		//returns -1 if X range is not found from points array
		protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
		{
			// Returns -1 when there are no points or the last X is below startXValue. The search
			// starts at the hint when the hint is below the count, and at 0 otherwise.
			int nearestLeftIndex = 0;
			int firstCheckIndex = currentRangeStartPointIndex;
			if(m_iActualPointCount == 0)
				return -1; //means not found, but can't find
			bool bSearchSuccess = false;
			if(m_pointsType == PointsType.Points)
			{
				SeriesPointCollection l_points = this.Points;
				if(l_points[m_iActualPointCount-1].X < startXValue)
					return -1; //means not found
				int searchStartPointIndex = 0;
				if(firstCheckIndex < this.m_iActualPointCount)
					searchStartPointIndex = firstCheckIndex;
				// If the point at the hint is already right of startXValue, the loop walks left to
				// the last point at or below it. For plain points the found index is then raised
				// to the hint, so this walk returns the hint itself.
				if(l_points[searchStartPointIndex].X > startXValue)
				{
					for(int i = searchStartPointIndex;i >= 0;i--)
					{
						if(l_points[i].X <= startXValue)
						{
							nearestLeftIndex = i;
							if(nearestLeftIndex < currentRangeStartPointIndex)
								nearestLeftIndex = currentRangeStartPointIndex; //extra points
							bSearchSuccess = true;
							break;
						}//if
					}	//for
				}
				else
				{
					// Otherwise the loop walks right to the first point at or past startXValue.
					// With X 0, 10, 20, 30, start 15 and hint 0, it stops at index 2.
					for(int i = searchStartPointIndex;i < m_iActualPointCount;i++)
					{
						if(l_points[i].X >= startXValue)
						{
							nearestLeftIndex = i;
							bSearchSuccess = true;
							break;
						}//if
					} //for
				}
			}//if(m_pointsType == PointsType.Points)
			else
			{
				// The error-point branch repeats the same two walks, but keeps the index found by
				// the left walk without raising it to the hint.
				if(this.PointsWithErrors[m_iActualPointCount-1].X < startXValue)
					return -1; //means not found
				int nearestLeftIndex2 = 0;
				int searchStartPointIndex = 0;
				if(firstCheckIndex < this.m_iActualPointCount)
					searchStartPointIndex = firstCheckIndex;
				if(this.PointsWithErrors[searchStartPointIndex].X > startXValue)
				{
					for(int i = searchStartPointIndex;i >= 0;i--)
					{
						if(this.PointsWithErrors[i].X <= startXValue)
						{
							nearestLeftIndex2 = i;
							bSearchSuccess = true;
							break;
						}//if
					}//for
				}
				else
				{
					for(int i = searchStartPointIndex;i < m_iActualPointCount;i++)
					{
						if(this.PointsWithErrors[i].X >= startXValue)
						{
							nearestLeftIndex2 = i;
							bSearchSuccess = true;
							break;
						}//if
					}//for
				}
				nearestLeftIndex = nearestLeftIndex2;
			}//else
			// If neither walk finds a point, for example when every point from the hint down lies
			// right of startXValue, the result is 0 and not -1.
			if(!bSearchSuccess)
				return 0;
			return nearestLeftIndex;
		}//SeekVisibleRangeStartPointIndex
		#endregion

		#region GetXMinMax
		/// <inheritdoc/>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			// Outputs are 0 and the result is false when there are no points. Otherwise the first
			// and last X are returned, which are the true bounds only when the points are sorted.
			xMin = 0;
			xMax = 0;
			if(m_iActualPointCount <= 0)
				return false;
			
      if(m_pointsType == PointsType.Points)
			{
				xMin = this.Points[0].X;
				xMax = this.Points[this.Points.Count-1].X;
			}
			else
			{
				xMin = this.m_pointsWithErrors[0].X;
				xMax = this.m_pointsWithErrors[m_iActualPointCount-1].X;
			}
			return true;
		}//GetXMinMax
		#endregion

		#region SeekTriggerPos
    /// <inheritdoc/>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			// Scans consecutive pairs and skips points before seekStartX; the scan stops at the
			// first point beyond seekEndX. The reported position is the X of the sample that
			// reaches the level, with no interpolation. For example, with level 5, a rising edge
			// and Y values 3 then 6 at X 2, trigPosX is 2.
			trigPosX = 0;
			lock (m_lockDataPoints)
			{
				if(m_pointsType == PointsType.Points)
				{
					SeriesPointCollection l_points = this.Points;
					int pointCount = l_points.Count;
					for(int i = 1;i < pointCount;i++)
					{
						if(l_points[i].X >= seekStartX)
						{
							if(l_points[i].X <= seekEndX)
							{
								if(edge == TriggeringEdge.Rising)
								{
									if(l_points[i-1].Y < trigLevel && l_points[i].Y >= trigLevel)
									{
										trigPosX = l_points[i].X;
										return true;
									}//if
								}
								else
								{
									// A falling edge needs the previous Y strictly above the level
									// and the current Y at or below it; a sample that only touches
									// the level from one side counts once.
									if(l_points[i-1].Y > trigLevel && l_points[i].Y <= trigLevel)
									{
										trigPosX = l_points[i].X;
										return true;
									}//if
								}//else
							}//if
							else
								break;
						}//if
					}//for
				}
				else
				{
					// The error-point loop is bounded by m_iActualPointCount, while the
					// plain-point loop above uses the collection count.
					for(int i = 1;i < m_iActualPointCount;i++)
					{
						if(m_pointsWithErrors[i].X >= seekStartX)
						{
							if(m_pointsWithErrors[i].X <= seekEndX)
							{
								if(edge == TriggeringEdge.Rising)
								{
									if(m_pointsWithErrors[i-1].Y < trigLevel && m_pointsWithErrors[i].Y >= trigLevel)
									{
										trigPosX = m_pointsWithErrors[i].X;
										return true;
									}//if
								}
								else
								{
									if(m_pointsWithErrors[i-1].Y > trigLevel && m_pointsWithErrors[i].Y <= trigLevel)
									{
										trigPosX = m_pointsWithErrors[i].X;
										return true;
									}//if
								}//else
							}//if
							else
								break;
						}//if
					}//for
				}//else
			}//lock
			return false;
		}//SeekTriggerPos

		#endregion

		#region UpdateRegressionFactors
		//NOTE! Must be called lock(m_lockDataPoints) from owner!
		private void UpdateRegressionFactors()
		{
			// Copies X and Y of the active collection into arrays and fits them. The caller must
			// already hold m_lockDataPoints, since no lock is taken here.
			double[] xArray;
			double[] yArray;
			int pointCount;
			if(m_pointsType == PointsType.Points)
			{
				SeriesPointCollection l_points = this.Points;
				pointCount = l_points.Count;
				xArray = new double[pointCount];
				yArray = new double[pointCount];
				for(int pointIndex = 0;pointIndex < pointCount;++pointIndex)
				{
					xArray[pointIndex] = l_points[pointIndex].X;
					yArray[pointIndex] = l_points[pointIndex].Y;
				}
			}
			else
			{
				pointCount = m_iActualPointCount;
				xArray = new double[pointCount];
				yArray = new double[pointCount];
				for(int pointIndex = 0;pointIndex < pointCount;++pointIndex)
				{
					xArray[pointIndex] = m_pointsWithErrors[pointIndex].X;
					yArray[pointIndex] = m_pointsWithErrors[pointIndex].Y;
				}
			}
			//check regression fitting:
			if(m_regressionFitting == Regression.LineFit)
			{
				// A line fit is a first-order polynomial.
				m_polynomialRegression = new PolynomialRegression(xArray, yArray, 1);
				m_aRegressionPolynomialFactors = m_polynomialRegression.Factors;
			}
			else if(m_regressionFitting == Regression.PolynomialFit)
			{
				// An order of -1 becomes pointCount-1; for example, 5 points give a 4th-order
				// polynomial through all of them. With Regression.None no fit runs and the cached
				// factors stay as they were, yet the dirty flag is still cleared.
				int iRegPolyOrder = m_iRegressionPolyOrder;
				if(m_iRegressionPolyOrder == -1)
					iRegPolyOrder = pointCount-1; //auto regression fitting
				m_polynomialRegression = new PolynomialRegression(xArray, yArray, iRegPolyOrder);
				m_aRegressionPolynomialFactors = m_polynomialRegression.Factors;
			}
			m_bRegressionFactorsDirty = false;
		}//UpdateRegressionFactors
		#endregion
				
		#region GetRegressionFactors
    /// <summary>[en] Gets the regression factors. Returns null if regression fitting is off.</summary>
		public double[] GetRegressionFactors()
		{
			// Returns the cached factors without refitting, so the result may be null before the
			// first fit or older than the current data.
			if(m_regressionFitting == Regression.None)
				return null;
			return m_aRegressionPolynomialFactors;
		}//GetRegressionFactors
		#endregion

		#region GetLastXInArray
		//Call only inside lockSeries(m_lockDataPoints).
		//Returns double.MinValue if point count is 0; call first GetPointCount()-method
		internal double GetLastXInArray()
		{
			// The caller must hold m_lockDataPoints. With no points the result is double.MinValue,
			// which callers should check before using.
			double xMax = 0;
			if(m_iActualPointCount < 1)
				return double.MinValue;
			if(this.IsDataBreakingEnabled())
			{
				if(m_pointsType == PointsType.Points)
				{
					SeriesPointCollection l_points = this.Points;
					// With data breaking on, the loop walks back from the end past points whose X
					// or Y is the break value, here NaN. For X 1, 2, 3 and Y 4, NaN, NaN the
					// result is 1. It stops at index 0 even if that point is also a break.
					if(m_dataBreaking.m_bValueIsNaN)
					{
						int lastIndex = m_iActualPointCount-1;
						xMax = l_points[lastIndex].X;
						while((ChartTools.IsNaN(xMax) || ChartTools.IsNaN(l_points[lastIndex].Y)) && 0 < lastIndex)
							xMax = l_points[--lastIndex].X;
					}
					else
					{
						// Same walk back when the break marker is a fixed number and not NaN; both
						// X and Y are compared with it.
						int lastIndex = m_iActualPointCount-1;
						xMax = l_points[lastIndex].X;
						while((xMax == m_dataBreaking.m_dValue || l_points[lastIndex].Y == m_dataBreaking.m_dValue) && 0 < lastIndex)
							xMax = l_points[--lastIndex].X;
					}
				}
				else
				{
					if(m_dataBreaking.m_bValueIsNaN)
					{
						int lastIndex = m_iActualPointCount-1;
						xMax = m_pointsWithErrors[lastIndex].X;
						while((ChartTools.IsNaN(xMax) || ChartTools.IsNaN(m_pointsWithErrors[lastIndex].Y)) && 0 < lastIndex)
							xMax = m_pointsWithErrors[--lastIndex].X;
					}
					else
					{
						int lastIndex = m_iActualPointCount-1;
						xMax = m_pointsWithErrors[lastIndex].X;
						while((xMax == m_dataBreaking.m_dValue || m_pointsWithErrors[lastIndex].Y == m_dataBreaking.m_dValue) && 0 < lastIndex)
							xMax = m_pointsWithErrors[--lastIndex].X;
					}
				}
			}
			else
			{
				if(m_pointsType == PointsType.Points)
					xMax = m_points[m_iActualPointCount-1].X;
				else
					xMax = m_pointsWithErrors[m_iActualPointCount-1].X;
			}
			return xMax;
		}//GetLastXInArray
		#endregion
				
		#region PointsToCoords
		//NOTE! Must be called lock(m_lockDataPoints) from owner!
		//Call only inside lockSeries(m_lockDataPoints).
		/// <inheritdoc/>
		internal override PointFloat[] PointsToCoords(double xAxisMin, double xAxisMax, int chartWidth, int graphMarginLeft, int graphMarginRight, int sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError, out int[] colors)
		{
			// colors starts as an empty array, so callers get a usable out value even when null is
			// returned.
			colors = new int[0];
			if(null == m_axisY || null == m_axisX || null == m_chart)
				return null;
			if(m_iActualPointCount < 1)
				return null;
			float graphSegmentTop, graphSegmentHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
			double xFrame = 1;
			double yFrame = 1;
			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;
			double xCoordZero = graphMarginLeft;
			// xCoordMax is the right edge of the plot area, one pixel further left on a reversed
			// axis.
			double xCoordMax = (double)(chartWidth - graphMarginRight);
			if(xReversed) xCoordMax -= 1;
			double graphSegmentWidth = chartWidth - xCoordZero - graphMarginRight;
			double yMin = m_axisY.m_dMinimum;
			double yMax = m_axisY.m_dMaximum;
			bool xAxisLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
			bool yAxisLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool dynamicRangeVisibleRange = false;
			double dLogBase = m_axisX.m_dLogBase;
			double dLogXAxisMin = m_axisX.LogClamp(xAxisMin);
			double dLogXAxisMax = m_axisX.LogClamp(xAxisMax);

			double nDPIGraphSegmentHeight = graphSegmentHeight - 1;
			// xFrame is pixels per X unit. For example, width 1000, margins 50 and 50 and a range
			// of 0 to 100 give 899/100 = 8.99. A zero range keeps the default of 1 to avoid
			// dividing by zero.
			if(xAxisMax - xAxisMin != 0)
				xFrame = (chartWidth - 1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
			if(yMax - yMin != 0)
				yFrame = nDPIGraphSegmentHeight / (yMax - yMin);
			// On page 0 with an active axis range, such as a range between scale breaks, that
			// range's rectangle, X factor and limits replace the whole-chart values.
			if(sweepPageIndex == 0 && null != m_axisX.m_activeAxisRange && null != m_axisX.m_drawingSettings)
			{
				dynamicRangeVisibleRange = true;
				xCoordZero = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				xCoordMax = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xFrame = m_axisX.m_drawingSettings.PageSettings0.XFactor;
				graphSegmentWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				xAxisMin = m_axisX.m_activeAxisRange.Minimum;
				xAxisMax = m_axisX.m_activeAxisRange.Maximum;
			}
			int lastPointsToCoordsIndex = -1;
			PointFloat[] pf = null;

			bool bPerPointColoring = m_eColoringSource != PointColoringTarget.Off;
			lock (m_lockDataPoints)
			{
				// l_points is read even in error-point mode, but it is used only in the
				// plain-point branches.
				SeriesPointCollection l_points = this.Points;
				double lastX = 0;
				if(this.m_pointsType == PointsType.Points)
					lastX = l_points[m_iActualPointCount-1].X;
				else
					lastX = this.m_pointsWithErrors[m_iActualPointCount-1].X;
				// The start X is the larger of the axis minimum and firstValueToDraw. If the last
				// point lies left of it, nothing is visible and null is returned.
				double currentX_LastStartIndex = xAxisMin;
				if(firstValueToDraw > currentX_LastStartIndex)
					currentX_LastStartIndex = firstValueToDraw;
				if(lastX < currentX_LastStartIndex)
					return null;
				// An index of -1 means no incremental state, so the start is found by X; it never
				// begins before the last X drawn earlier and uses the seek hint of the current
				// page. Otherwise conversion resumes right after the last processed sample.
				if(m_iPointsPreviousUpdateLastSampleIndex == -1)
				{
					if(m_dPointsPreviousUpdateLastPointX > currentX_LastStartIndex)
						currentX_LastStartIndex = m_dPointsPreviousUpdateLastPointX;
					int verifiedLastRangeSeekStartPointIndex = m_iPointsLastRangeSeekStartPointIndex0;
					if(sweepPageIndex == 1)
						verifiedLastRangeSeekStartPointIndex = m_iPointsLastRangeSeekStartPointIndex1;

					lastPointsToCoordsIndex = SeekVisibleRangeStartPointIndex(currentX_LastStartIndex, verifiedLastRangeSeekStartPointIndex);
				}
				else
				{
					//FirstIndex where to add new points, LastIndex where to cut points away
					lastPointsToCoordsIndex = m_iPointsPreviousUpdateLastSampleIndex+1;
				}
				// When overlapping scale breaks are enabled, the start is sought again from the
				// axis minimum, one point before the current candidate.
				if(m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex))
				{
					lastPointsToCoordsIndex = this.SeekVisibleRangeStartPointIndex(xAxisMin, 0 < lastPointsToCoordsIndex ? lastPointsToCoordsIndex-1 : 0);
				}
				// Steps back by up to seekStartPointsRewind points but never below 0: index 10
				// with a rewind of 3 gives 7, and index 2 with a rewind of 5 gives 0. The step is
				// skipped for a dynamic range that draws continuously over scale breaks.
				if(!dynamicRangeVisibleRange || !this.m_bContinuousOverScaleBreak)
					lastPointsToCoordsIndex = lastPointsToCoordsIndex - Math.Min(lastPointsToCoordsIndex, seekStartPointsRewind);
				// A -1 from the seek, meaning every point is left of the start, ends here with
				// null.
				if(lastPointsToCoordsIndex < 0)
					return null;
				if(sweepPageIndex == 1)
					m_iPointsLastRangeSeekStartPointIndex1 = lastPointsToCoordsIndex;
				else
					m_iPointsLastRangeSeekStartPointIndex0 = lastPointsToCoordsIndex;
				m_stat.PointCount = m_iActualPointCount;
				if(lastPointsToCoordsIndex <= m_iActualPointCount-1)
				{
					if(m_pointsType == PointsType.Points)
						m_stat.VisibleXMin = l_points[lastPointsToCoordsIndex].X;
					else
						m_stat.VisibleXMin = this.m_pointsWithErrors[lastPointsToCoordsIndex].X;

				}
				//+1 since the first point cordinates don't need compared.
				int c = m_iActualPointCount-lastPointsToCoordsIndex+1;

        // Each scale break reserves two extra slots for the bridging points added when the line
        // continues onto the next page.
        if(dynamicRangeVisibleRange && m_bContinuousOverScaleBreak && null != m_axisX.m_listScaleBreaks && 0 < m_axisX.m_listScaleBreaks.Count) {
          c += m_axisX.m_listScaleBreaks.Count * 2;
        }

				pf = new PointFloat[c];
				colors = new int[c];

				// Per-pixel columns are collected only when the line is hidden; they are handed to
				// the cursor resolver after the loop.
				List<DrawColumn> listVerticalLines = new List<DrawColumn>();
				int drawDataPointCount = 0;

				double visibleYMax = double.MinValue;
				double visibleYMin = double.MaxValue;
				UpdateStatsXMinXMaxVisibleXMaxAndVisibleYMinAndYMax(this, ref visibleYMin, ref visibleYMax, m_iActualPointCount-1);
				double yValue = 0;
				double xValue = 0;

				int visibleRangePointCount = 0;
				bool eventRaiseCompleted = false;

				// The shift error from the previous update is added to every X coordinate before
				// rounding, which keeps scrolled points on the same pixel grid.
				float xValCoordCalculationError = (float)oldShiftError;
				double xPrevious = 0;
				float xRoundedValCoord = 0;
				float yValCoord = 0;

        // A bridging point saved by the previous page's continuation goes into slot 0 with its
        // color, and the loop resumes at the index stored with it. The index is reset to -1, so it
        // is used only once.
        if(0 <= this.m_iNextContinuousPointIndex)
        {
          lastPointsToCoordsIndex = this.m_iNextContinuousPointIndex;
          this.m_iNextContinuousPointIndex = -1;
          pf[0] = this.m_lastPointForContinous;
          colors[0] = m_iLastPointColor;
          drawDataPointCount = 1;
        }

        bool dataBreakUsage = this.IsDataBreakingEnabled();
        double dataBreakValue = m_dataBreaking.m_dValue;
				for(int i = lastPointsToCoordsIndex;i < m_iActualPointCount;++i)
				{
					int iIndividualColoring = 0;
					if(m_pointsType == PointsType.Points)
					{
						yValue = l_points[i].Y;
						xValue = l_points[i].X;
						if(bPerPointColoring)
							iIndividualColoring = ((IColorPointInt)l_points[i]).ColorInt;
						if(0 < i)
						{
							// The previous X skips back over NaN X or Y entries so the
							// beyond-the-axis test compares against a real sample; the error-point
							// branch uses i-1 directly.
							int iIgnoreNaNPrev = i-1;
							xPrevious = l_points[iIgnoreNaNPrev].X;
							while((ChartTools.IsNaN(xPrevious) || ChartTools.IsNaN(l_points[iIgnoreNaNPrev].Y)) && 0 < iIgnoreNaNPrev)
								xPrevious = l_points[--iIgnoreNaNPrev].X;
						}
					}
					else 
					{
						yValue = m_pointsWithErrors[i].Y;
						xValue = m_pointsWithErrors[i].X;
						if(bPerPointColoring)
							iIndividualColoring = ((IColorPointInt)m_pointsWithErrors[i]).ColorInt;
						if(0 < i)
						{
							int iPrev = i-1;
							xPrevious = m_pointsWithErrors[iPrev].X;
						}
					}

					// Points matching the data-break marker are skipped before they are counted,
					// so they add nothing to the visible point count or the Y range.
					if(dataBreakUsage)
					{
						if(m_dataBreaking.m_bValueIsNaN) {
							if(ChartTools.IsNaN(xValue))
								continue;
							if(ChartTools.IsNaN(yValue))
								continue;
						} else {
							if(xValue == dataBreakValue)
								continue;
							if(yValue == dataBreakValue)
								continue;
						}
					}
					visibleRangePointCount++;
					if(0 < i)
					{						
						bool eventRaiseCompleted0 = false;
						// When continuing over a scale break and this point is past the axis
						// maximum, the first point of the next visible page is found. It is mapped
						// with that page's limits and rectangle and appended as a bridging point.
						// The point and its index are saved for the next page, and the page
						// variables are then restored.
						if(this.m_bContinuousOverScaleBreak && xAxisMax < xValue)
						{
							int iNextPage = m_axisX.m_iVisibleRangeIndex0 + 1;
							if(null != m_axisX.m_drawingSettings && iNextPage < m_axisX.m_drawingSettings.ListVisibleRangePage0.Count)
							{
								var vr = m_axisX.m_drawingSettings.ListVisibleRangePage0[iNextPage];
								double xAxisMinBefore = xAxisMin;
								double xValueBefore = xValue;
								xAxisMin = vr.Minimum;
								int iNext = this.SeekVisibleRangeStartPointIndex(xAxisMin, i);
								if(i <= iNext)
								{
									double xAxisMaxBefore = xAxisMax;
									double xCoordZeroBefore = xCoordZero;
									double xCoordMaxBefore = xCoordMax;
									double graphSegmentWidthBefore = graphSegmentWidth;

									//Compute again with the new page
									xAxisMax = vr.Maximum;
									xCoordZero = vr.DrawRectangle.Left;
									xCoordMax = vr.DrawRectangle.Right;
									graphSegmentWidth = vr.DrawRectangle.Width;
									if(m_pointsType == PointsType.Points) {
										xValue = m_points[iNext].X;
										yValue = m_points[iNext].Y;
									} else {
										xValue = m_pointsWithErrors[iNext].X;
										yValue = m_pointsWithErrors[iNext].Y;
									}

									var xValue_ = (int)Math.Floor(this.m_axisX.ValueToCoordNonDPId(xAxisMin, xAxisMin, xAxisMax, xValue, xFrame, graphSegmentWidth, xCoordZero, xCoordMax));
									var yValue_ = m_axisY.ValueToCoordNonDPI(yValue);

									pf[drawDataPointCount].X = xValue_;
									pf[drawDataPointCount].Y = yValue_;

									drawDataPointCount++;
									m_lastPointForContinous = xAxisMax == xValue ? pf[drawDataPointCount] : pf[drawDataPointCount - 1];
									m_iLastPointColor = colors[drawDataPointCount - 1];

									if(yValue < visibleYMin) visibleYMin = yValue;
									if(yValue > visibleYMax) visibleYMax = yValue;

									m_iNextContinuousPointIndex = iNext;

									xAxisMax = xAxisMaxBefore;
									xCoordZero = xCoordZeroBefore;
									xCoordMax = xCoordMaxBefore;
									graphSegmentWidth = graphSegmentWidthBefore;
								}
								xAxisMin = xAxisMinBefore;
								xValue = xValueBefore;

								m_stat.VisibleXMax = xValue;

								eventRaiseCompleted0 = true;
							}
						}
						// Once the previous sample is at or past the axis maximum, or a
						// continuation has been handled, the loop records that sample as the last
						// one processed so the next update resumes right after it.
						if(xPrevious >= xAxisMax || eventRaiseCompleted0)
						{
							m_stat.VisibleXMax = xPrevious;
							if(m_pointsType == PointsType.Points)
								this.m_dPointsPreviousUpdateLastPointX = l_points[i-1].X;
							else
								throw new Exception("Not implemented, yet.");
							// yValCoord holds the X pixel of the previous sample, because it is
							// assigned from xValCoord at the end of each pass.
							m_fPointsPreviousUpdateCoordX = yValCoord;
							m_iPointsPreviousUpdateLastSampleIndex = i-1;
							eventRaiseCompleted = true;
							break;
						}
					}
					float xValCoord;//will be screen coordinate value
					// On a logarithmic axis, the position inside the log range is scaled to
					// width-1 pixels. On a linear axis, xCoordZero + (x - min) * xFrame is used;
					// with zero 50, min 0, factor 8.99 and x 10 that gives 139.9. A reversed axis
					// measures from xCoordMax instead.
					if(xAxisLogarithmic)
					{
						if(xReversed)
							xValCoord = (float)(xCoordMax -(m_axisX.LogClamp(xValue)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
						else
							xValCoord = (float)(xCoordZero + (m_axisX.LogClamp(xValue)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
					}
					else
					{
						if(xReversed)
							xValCoord = (float)(xCoordMax -(xValue-xAxisMin)*xFrame);
						else
							xValCoord = (float)(xCoordZero + (xValue-xAxisMin)*xFrame);
					}

					// Screen Y grows downward, so a normal axis subtracts from the bottom row, top
					// + height - 1. For example, top 20, height 401 and range 0 to 100 give a
					// factor of 4, and y 25 maps to 20 + 400 - 100 = 320. A reversed axis adds
					// from the top, and the int cast truncates.
					if(yAxisLogarithmic)
					{
						if(yReversed)
							pf[drawDataPointCount].Y = (int)(graphSegmentTop +	(float)((m_axisY.LogClamp(yValue)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum)));
						else
							pf[drawDataPointCount].Y = (int)(graphSegmentTop + graphSegmentHeight-1 - (float)((m_axisY.LogClamp(yValue)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum)));
					}
					else
					{
						if(yReversed)
							pf[drawDataPointCount].Y = (int)(graphSegmentTop - (float)((yValue-yMin)*-yFrame));
						else
							pf[drawDataPointCount].Y = (int)(graphSegmentTop + graphSegmentHeight-1 - (float)((yValue-yMin)*yFrame));
					}

					// Rounds half away from zero after adding the shift error: 12.4 becomes 12,
					// 12.5 becomes 13 and -3.6 becomes -4.
					xRoundedValCoord = xValCoord + xValCoordCalculationError;
					if(xRoundedValCoord < 0)
						xRoundedValCoord = (int)(xRoundedValCoord - 0.5);
					else
						xRoundedValCoord = (int)(xRoundedValCoord + 0.5);

					pf[drawDataPointCount].X = xRoundedValCoord;
					colors[drawDataPointCount] = iIndividualColoring;

					// With the line hidden, consecutive points on the same pixel column are merged
					// into one DrawColumn that tracks the first, last, minimum and maximum Y and a
					// count. A new X pixel starts a new column, and the updated column is written
					// back into the list.
					if(!m_bLineVisible)
					{
						int iVLineListIndex = listVerticalLines.Count-1;
						if(0 <= iVLineListIndex)
						{
							DrawColumn vl = listVerticalLines[iVLineListIndex];
							if(pf[drawDataPointCount].X != vl.iX)
							{
								DrawColumn vlNew = new DrawColumn();
								vlNew.fFirstY = pf[drawDataPointCount].Y;
								vlNew.fLastY = pf[drawDataPointCount].Y;
								vlNew.fMinY = pf[drawDataPointCount].Y;
								vlNew.fMaxY = pf[drawDataPointCount].Y;
								vlNew.iX = pf[drawDataPointCount].X;
								vlNew.iPointsInColumn = 1;
								vlNew.iMinIndex = i;
								listVerticalLines.Add(vlNew);
							}
							else
							{
								vl.fLastY = pf[drawDataPointCount].Y;
								if(pf[drawDataPointCount].Y < vl.fMinY)
									vl.fMinY = pf[drawDataPointCount].Y;
								if(vl.fMaxY < pf[drawDataPointCount].Y)
									vl.fMaxY = pf[drawDataPointCount].Y;
								vl.iPointsInColumn++;
								listVerticalLines[iVLineListIndex] = vl;
							}
						}
						else
						{
							DrawColumn vl = new DrawColumn();
							vl.fFirstY = pf[drawDataPointCount].Y;
							vl.fLastY = pf[drawDataPointCount].Y;
							vl.fMinY = pf[drawDataPointCount].Y;
							vl.fMaxY = pf[drawDataPointCount].Y;
							vl.iX = pf[drawDataPointCount].X;
							vl.iMinIndex = i;
							vl.iPointsInColumn = 1;
							listVerticalLines.Add(vl);
						}
					}
					drawDataPointCount++;

					if(yValue < visibleYMin)
						visibleYMin = yValue;
					if(yValue > visibleYMax)
						visibleYMax = yValue;
					// The X pixel is saved in yValCoord for the next pass and for the bookkeeping
					// after the loop.
					yValCoord = xValCoord;
				}//for
				// If the loop reached the end without stopping at the axis maximum, the last point
				// becomes the resume point for the next update.
				if(m_iActualPointCount > 0 && !eventRaiseCompleted)
				{
					//Taking the last point if it hasn't been done yet
					m_dPointsPreviousUpdateLastPointX = lastX;
					m_iPointsPreviousUpdateLastSampleIndex = m_iActualPointCount - 1;
					m_fPointsPreviousUpdateCoordX = yValCoord;
				}

				m_stat.VisibleYMax = visibleYMax;
				m_stat.VisibleYMin = visibleYMin; 
				m_stat.VisiblePointCount = visibleRangePointCount;

				// Both arrays are trimmed to the slots actually filled, because skipped or break
				// points leave the allocated size too large.
				Array.Resize(ref colors,drawDataPointCount);
				Array.Resize(ref pf,drawDataPointCount);

				// The per-pixel columns are stored under the cursor resolver lock for the current
				// page, together with the pixel X span they cover.
				if(!m_bLineVisible)
				{
					DrawColumn[] drawColumns = listVerticalLines.ToArray();
					lock (m_lockCursorResolverData)
					{
						DrawColumnsOnAxisRange<DrawColumn> drawColAxisRange = new DrawColumnsOnAxisRange<DrawColumn>();
						drawColAxisRange.DrawColumns = drawColumns;
						drawColAxisRange.MinX = (float)xCoordZero;
						drawColAxisRange.MaxX = (float)xCoordMax;
						if(sweepPageIndex == 1)
							m_aCursorResolverDataPage1.Add(drawColAxisRange);
						else
							m_aCursorResolverDataPage0.Add(drawColAxisRange);
					}
				}
			}//lock
			return pf;
		}//PointsToCoords
		#endregion

		#region GetSeriesDataPointFromIndex
    /// <inheritdoc/>
    internal override PointDouble2D GetSeriesDataPointFromIndex(int index)
		{
      // With data breaking on, a point matching the break marker is returned as (NaN, NaN) so
      // callers see a gap. An index outside the active range, or a missing collection, falls back
      // to the base class.
      bool dataBreaking = this.m_dataBreaking != null && this.m_dataBreaking.m_bEnabled;
			if(this.m_pointsType == PointsType.Points && null != this.m_points && 0 <= index && index < this.m_iActualPointCount)
			{
				if(dataBreaking) {
					if(this.m_dataBreaking.m_bValueIsNaN) {
						if(double.IsNaN(this.m_points[index].X) || double.IsNaN(this.m_points[index].Y))
              return new PointDouble2D(double.NaN, double.NaN);
					}
					else if(this.m_points[index].X == this.m_dataBreaking.m_dValue || this.m_points[index].Y == this.m_dataBreaking.m_dValue)
            return new PointDouble2D(double.NaN, double.NaN);
				}
        return new PointDouble2D(this.m_points[index].X, this.m_points[index].Y);
      } else if(this.m_pointsType == PointsType.ErrorPoints && null != this.m_pointsWithErrors && 0 <= index && index < this.m_iActualPointCount) {
        if(dataBreaking) {
          if(this.m_dataBreaking.m_bValueIsNaN) {
            if(double.IsNaN(this.m_pointsWithErrors[index].X) || double.IsNaN(this.m_pointsWithErrors[index].Y))
              return new PointDouble2D(double.NaN, double.NaN);
          } else if(this.m_pointsWithErrors[index].X == this.m_dataBreaking.m_dValue || this.m_pointsWithErrors[index].Y == this.m_dataBreaking.m_dValue)
            return new PointDouble2D(double.NaN, double.NaN);
        }
        return new PointDouble2D(this.m_pointsWithErrors[index].X, this.m_pointsWithErrors[index].Y);
      }
      return base.GetSeriesDataPointFromIndex(index);
		}//GetSeriesDataPointFromIndex
		#endregion

		#region PointsToErrorCoords
    //NOTE! Must be called lock(m_lockDataPoints) from owner!
    //Call only inside lock(m_lockSeries).
		internal virtual SeriesErrorPoint[] PointsToErrorCoords(double xAxisMin, double xAxisMax, int chartWidth, int graphMarginLeft, int graphMarginRight, int sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind)
		{
			// Error bar counterpart of PointsToCoords, reading m_pointsWithErrors only. Each
			// result holds the point's pixel position and its four error extents as pixel lengths
			// measured from that position.
			if(null == m_axisY || null == m_axisX || null == m_chart)
				return null;
			if(m_iActualPointCount < 1)
				return null;

			float graphSegmentTop, graphSegmentHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
			double xFrame = 1;
			double yFrame = 1;
			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;
			double xCoordMax = (double)(chartWidth - graphMarginRight);
      double xCoordZero = graphMarginLeft;
			double graphSegmentWidth = chartWidth - xCoordZero - graphMarginRight;
			double yMin = m_axisY.m_dMinimum;
			double yMax = m_axisY.m_dMaximum;
			bool yAxisLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool xAxisLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
			double dLogBase = m_axisX.m_dLogBase;
			double dLogXAxisMin = m_axisX.LogClamp(xAxisMin);
			double dLogXAxisMax = m_axisX.LogClamp(xAxisMax);

			// Same scale factors as PointsToCoords, with zero-width ranges keeping a factor of 1.
			if(xAxisMax - xAxisMin != 0)
				xFrame = (chartWidth-1 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
			if(yMax - yMin != 0)
				yFrame = (graphSegmentHeight-1) / (yMax - yMin);
			if(sweepPageIndex == 0 && null != m_axisX.m_activeAxisRange && null != m_axisX.m_drawingSettings)
			{
				xCoordZero = m_axisX.m_activeAxisRange.DrawRectangle.Left;
				xCoordMax = m_axisX.m_activeAxisRange.DrawRectangle.Right;
				xFrame = m_axisX.m_drawingSettings.PageSettings0.XFactor;
				graphSegmentWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
				xAxisMin = m_axisX.m_activeAxisRange.Minimum;
				xAxisMax = m_axisX.m_activeAxisRange.Maximum;
			}
			int lastPointsToCoordsIndex = -1;
			SeriesErrorPoint[] errorPs = null;
			double nDPIGraphSegmentHeight = graphSegmentHeight-1;
			lock (m_lockDataPoints)
			{
				double currentX_LastStartIndex = xAxisMin;
				if(firstValueToDraw > currentX_LastStartIndex)
					currentX_LastStartIndex = firstValueToDraw;
				if(m_pointsWithErrors[m_iActualPointCount-1].X < currentX_LastStartIndex)
					return null;
				// Same resume logic as PointsToCoords, using the error-bar index, X and per-page
				// hints.
				if(m_iEBPreviousUpdateLastSampleIndex == -1)
				{
					if(m_dEBPreviousUpdateLastPointX > currentX_LastStartIndex)
						currentX_LastStartIndex = m_dEBPreviousUpdateLastPointX;
					int verifiedLastRangeSeekStartPointIndex = m_iEBLastRangeSeekStartPointIndex0;
					if(sweepPageIndex == 1)
						verifiedLastRangeSeekStartPointIndex = m_iEBLastRangeSeekStartPointIndex1;
					lastPointsToCoordsIndex = SeekVisibleRangeStartPointIndex(currentX_LastStartIndex, verifiedLastRangeSeekStartPointIndex);
				}
				else
				{
					//FirstIndex where to add new points, LastIndex where to cut points away
					lastPointsToCoordsIndex = m_iEBPreviousUpdateLastSampleIndex+1;
				}
				// Unlike PointsToCoords, the rewind always applies here, with no
				// continuous-over-scale-break exception.
				lastPointsToCoordsIndex = lastPointsToCoordsIndex - Math.Min(lastPointsToCoordsIndex, seekStartPointsRewind);

				if(lastPointsToCoordsIndex < 0)
					return null;
				if(sweepPageIndex == 1)
					m_iEBLastRangeSeekStartPointIndex1 = lastPointsToCoordsIndex;
				else
					m_iEBLastRangeSeekStartPointIndex0 = lastPointsToCoordsIndex;
				m_stat.PointCount = m_iActualPointCount;
				if(lastPointsToCoordsIndex <= m_iActualPointCount-1)
					m_stat.VisibleXMin = m_pointsWithErrors[lastPointsToCoordsIndex].X;
				// One slot is allocated for each point from the start index plus one spare; the
				// array is trimmed to the filled count at the end.
				errorPs = new SeriesErrorPoint[m_iActualPointCount-lastPointsToCoordsIndex+1];
				double visibleYMax = double.MinValue;
				double visibleYMin = double.MaxValue;
				UpdateStatsXMinXMaxVisibleXMaxAndVisibleYMinAndYMax(this, ref visibleYMin, ref visibleYMax, m_iActualPointCount-1);
				float xValCoord = 0;
				int counter = 0;
				int visibleRangePointCount = 0;
				bool eventRaiseCompleted = false;
				// There is no data-break filtering here, so every point in the loop counts as
				// visible.
				for(int i = lastPointsToCoordsIndex;i < m_iActualPointCount;i++)
				{
					visibleRangePointCount++;

					double yValue = m_pointsWithErrors[i].Y;
					// The loop stops only when the previous point is strictly right of the axis
					// maximum, so one point past the edge is still converted, and that point
					// becomes the resume position.
					if(i > 0 && m_pointsWithErrors[i-1].X > xAxisMax)
					{
						m_stat.VisibleXMax = m_pointsWithErrors[i-1].X;
						m_dEBPreviousUpdateLastPointX = m_pointsWithErrors[i-1].X;
						m_iEBPreviousUpdateLastSampleIndex = i-1;
						eventRaiseCompleted = true;
						break;
					}
					// On a logarithmic X axis each extent is the pixel distance between the mapped
					// point and its mapped end X. This keeps asymmetric log spacing correct.
					if(xAxisLogarithmic)
					{
						if(xReversed)
						{
							xValCoord = (float)(xCoordMax-(m_axisX.LogClamp(m_pointsWithErrors[i].X)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
							errorPs[counter].ErrorXMinus = xValCoord - (float)(xCoordMax-(m_axisX.LogClamp(m_pointsWithErrors[i].X-m_pointsWithErrors[i].ErrorXMinus)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
							errorPs[counter].ErrorXPlus = (float)(xCoordMax-(m_axisX.LogClamp(m_pointsWithErrors[i].X+m_pointsWithErrors[i].ErrorXPlus)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin)) - xValCoord;
						}
						else
						{
							xValCoord = (float)(xCoordZero+(m_axisX.LogClamp(m_pointsWithErrors[i].X)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
							errorPs[counter].ErrorXMinus = xValCoord - (float)(xCoordZero+(m_axisX.LogClamp(m_pointsWithErrors[i].X-m_pointsWithErrors[i].ErrorXMinus)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin));
							errorPs[counter].ErrorXPlus = (float)(xCoordZero+(m_axisX.LogClamp(m_pointsWithErrors[i].X+m_pointsWithErrors[i].ErrorXPlus)-dLogXAxisMin)*(graphSegmentWidth-1)/(dLogXAxisMax-dLogXAxisMin)) - xValCoord;
						}
					}
					else
					{
						// On a linear X axis an extent is the error times xFrame, for example 2
						// units at 8.99 pixels per unit give about 18 pixels; on a reversed axis
						// the extent is negative.
						if(xReversed)
						{							
							xValCoord = (float)(xCoordMax-(m_pointsWithErrors[i].X-xAxisMin)*xFrame);
							errorPs[counter].ErrorXMinus = (float)(m_pointsWithErrors[i].ErrorXMinus*-xFrame);
							errorPs[counter].ErrorXPlus = (float)(m_pointsWithErrors[i].ErrorXPlus*-xFrame);
						}
						else
						{
							xValCoord = (float)(xCoordZero+(m_pointsWithErrors[i].X-xAxisMin)*xFrame);
							errorPs[counter].ErrorXMinus = (float)(m_pointsWithErrors[i].ErrorXMinus*xFrame);
							errorPs[counter].ErrorXPlus = (float)(m_pointsWithErrors[i].ErrorXPlus*xFrame);
						}
					}

					// Logarithmic Y extents are differences of mapped ends from the point's Y,
					// with the signs set so the minus and plus extents point in the right
					// directions on normal and reversed axes.
					if(yAxisLogarithmic)
					{
						if(yReversed)
						{
							errorPs[counter].Y = graphSegmentTop +	(float)((m_axisY.LogClamp(yValue)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum));
							errorPs[counter].ErrorYMinus = graphSegmentTop + (float)((m_axisY.LogClamp(yValue-m_pointsWithErrors[i].ErrorYMinus)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum)) - errorPs[counter].Y;
							errorPs[counter].ErrorYPlus = errorPs[counter].Y - (graphSegmentTop + (float)((m_axisY.LogClamp(yValue+m_pointsWithErrors[i].ErrorYPlus)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum)));
						}
						else
						{
							errorPs[counter].Y = graphSegmentTop + graphSegmentHeight-1 - (float)((m_axisY.LogClamp(yValue)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum));
							errorPs[counter].ErrorYMinus = (graphSegmentTop + graphSegmentHeight-1 - (float)((m_axisY.LogClamp(yValue-m_pointsWithErrors[i].ErrorYMinus)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum))) - errorPs[counter].Y;
							errorPs[counter].ErrorYPlus = errorPs[counter].Y - (graphSegmentTop + graphSegmentHeight-1 - (float)((m_axisY.LogClamp(yValue+m_pointsWithErrors[i].ErrorYPlus)-m_axisY.m_dLogMinimum)*nDPIGraphSegmentHeight/(m_axisY.m_dLogMaximum-m_axisY.m_dLogMinimum)));
						}
					}
					else
					{
						// Linear Y extents are the error times yFrame; for example an ErrorYPlus
						// of 2 at 4 pixels per unit gives 8 pixels, negated on a reversed axis.
						if(yReversed)
						{
							errorPs[counter].Y = graphSegmentTop - (float)((yValue-yMin)*-yFrame);
							errorPs[counter].ErrorYMinus = m_pointsWithErrors[i].ErrorYMinus * -yFrame;
							errorPs[counter].ErrorYPlus = m_pointsWithErrors[i].ErrorYPlus * -yFrame;
						}
						else
						{
							errorPs[counter].Y = graphSegmentTop + graphSegmentHeight-1 - (float)((yValue-yMin)*yFrame);
							errorPs[counter].ErrorYMinus = m_pointsWithErrors[i].ErrorYMinus * yFrame;
							errorPs[counter].ErrorYPlus = m_pointsWithErrors[i].ErrorYPlus * yFrame;
						}
					}
					errorPs[counter].X = xValCoord;
					counter++;

					if(yValue < visibleYMin)
						visibleYMin = yValue;
					if(yValue > visibleYMax)
						visibleYMax = yValue;
				}
				// If the loop ran to the end, the last error point becomes the resume point for
				// the next call.
				if(m_iActualPointCount > 0 && !eventRaiseCompleted)
				{
					//Taking the last point if it hasn't been done yet
					m_dEBPreviousUpdateLastPointX = m_pointsWithErrors[m_iActualPointCount-1].X;
					m_iEBPreviousUpdateLastSampleIndex = m_iActualPointCount-1;
				}
				m_stat.VisibleYMax = visibleYMax;
				m_stat.VisibleYMin = visibleYMin; 
				m_stat.VisiblePointCount = visibleRangePointCount;
				Array.Resize(ref errorPs,counter);
			}//lock
			return errorPs;
		}//PointsToErrorCoords
		#endregion
//Point arrays and error tolerance indicator arrays update ends here

		#region FreeDrawData
		/// <inheritdoc/>
		internal override void FreeDrawData(bool engineChanged = false)
		{
			// After the base frees its render data, all error-bar incremental state goes back to
			// its initial values and the regression is marked for refit. The continuation indexes
			// return to -1, so the next update rebuilds from scratch.
			base.FreeDrawData(engineChanged);
			m_iEBLastRangeSeekStartPointIndex0 = 0;
			m_iEBLastRangeSeekStartPointIndex1 = 0;
			m_iEBPreviousUpdateLastSampleIndex = -1;
			m_dEBPreviousUpdateLastPointX = 0;
			m_dEBXAxisMaxPreviousRound = double.MinValue;
			DiposeErrorBarsDrawData();
			m_bRegressionFactorsDirty = true;
			m_iNextContinuousLinePointIndex = -1;
			m_iNextContinuousPointIndex = -1;
		}//FreeDrawData
		#endregion

		#region DiposeErrorBarsDrawData
		/// <summary>
		/// Disposes the render data of every error bar list and empties the lists; the lists
		/// themselves remain for reuse.
		/// </summary>
		private void DiposeErrorBarsDrawData()
		{
			m_ddErrorBarsX0.DisposeAllAndClear();
			m_ddErrorBarsX1.DisposeAllAndClear();
			m_ddErrorBarsY0.DisposeAllAndClear();
			m_ddErrorBarsY1.DisposeAllAndClear();
		}//DiposeErrorBarsDrawData
		#endregion
		
		#region GetMinMaxFromXRange
    /// <inheritdoc/>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			// A -1 from the seek, meaning every X is below the range, leaves nothing to scan.
			int startPointIndex = this.SeekVisibleRangeStartPointIndex(xRangeMin, 0);
			// The result is always true. When no point lies in the range, or all are skipped, yMin
			// stays double.MaxValue and yMax stays double.MinValue, so callers must check for yMin
			// > yMax.
			if(startPointIndex < 0)
				startPointIndex = m_iActualPointCount;
			double dMin = double.MaxValue;
			double dMax = double.MinValue;
			double yValue;
			if(m_pointsType == PointsType.Points)
			{
				SeriesPointCollection l_points = this.Points;
				for(int i = startPointIndex;i < m_iActualPointCount;i++)
				{
					if(l_points[i].X > xRangeMax)
						break;
					yValue = l_points[i].Y;
					// With ignoreZeros set, a Y of exactly 0 is left out of both the minimum and
					// the maximum.
					if(ignoreZeros && yValue == 0)
						continue;
					if(yValue > dMax)
						dMax = yValue;
					if(yValue < dMin)
						dMin = yValue;					
				}
			}
			else
			{
				for(int i = startPointIndex;i < m_iActualPointCount;i++)
				{
					if(this.m_pointsWithErrors[i].X > xRangeMax)
						break;
					yValue = this.m_pointsWithErrors[i].Y;
					if(ignoreZeros && yValue == 0)
						continue;
					if(yValue > dMax)
						dMax = yValue;
					if(yValue < dMin)
						dMin = yValue;	
				}
			}
			yMin = dMin;
			yMax = dMax;
			return true;
		}//GetMinMaxFromXRange	
		#endregion

    #region GetMinMaxFromXRangeIgnoreValue
    /// <inheritdoc/>
    public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
    {
      // Here a -1 from the seek maps to index 0, so the scan starts at the first point and stops
      // at the first X beyond xRangeMax.
      int startPointIndex = this.SeekVisibleRangeStartPointIndex(xRangeMin, 0);
      if(startPointIndex < 0)
        startPointIndex = 0;
      double dMin = double.MaxValue;
      double dMax = double.MinValue;
      double yValue;
      if(m_pointsType == PointsType.Points)
      {
        SeriesPointCollection l_points = this.Points;
        for(int i = startPointIndex; i < m_iActualPointCount; i++)
        {
          if(l_points[i].X > xRangeMax)
            break;
          yValue = l_points[i].Y;
          // Values equal to dIgnoreValue are skipped; a NaN ignore value never matches, because
          // NaN compares unequal to everything.
          if(yValue == dIgnoreValue)
            continue;
          if(yValue > dMax)
            dMax = yValue;
          if(yValue < dMin)
            dMin = yValue;
        }
      }
      else
      {
        for(int i = startPointIndex; i < m_iActualPointCount; i++)
        {
          if(this.m_pointsWithErrors[i].X > xRangeMax)
            break;
          yValue = this.m_pointsWithErrors[i].Y;
          if(yValue == dIgnoreValue)
            continue;
          if(yValue > dMax)
            dMax = yValue;
          if(yValue < dMin)
            dMin = yValue;
        }
      }
      yMin = dMin;
      yMax = dMax;
      return true;
    }//GetMinMaxFromXRangeIgnoreValue
    #endregion

		#region GetDrawDataFirstXCoord
		//Uses m_algorithm class. Call this from inside lock (m_lockSeries)!!
		/// <summary>Gets first X coordinate which is drawn. Call this from inside lock (m_lockSeries)!!</summary>
		/// <param name="xAxis"></param>
		/// <param name="firstX"></param>
		internal bool GetDrawDataFirstXCoord(AxisX xAxis, out float firstX)
		{
			// Gathers the first page 0 group of line and point render data, the page 1 lists and
			// all error bar lists, then asks the renderer for each one's first X coordinate. A
			// normal axis keeps the smallest X and a reversed axis the largest.
			bool firstCoordIsMinimum = !xAxis.m_bReversed;
			float minCoordX = float.MaxValue;
			float maxCoordX = float.MinValue;
			float firstCoordX;
			List<DrawData> tmpddList = new List<DrawData>();
			if(null != this.m_ddLineList0 && 0 < this.m_ddLineList0.Count && null != this.m_ddLineList0[0].ListDrawData)
				tmpddList.AddRange(this.m_ddLineList0[0].ListDrawData);
			if(null != m_ddLineList1)
				tmpddList.AddRange(m_ddLineList1);
			if(null != m_ddPointsList0 && 0 < m_ddPointsList0.Count && null != m_ddPointsList0[0].ListDrawData)
				tmpddList.AddRange(m_ddPointsList0[0].ListDrawData);
			if(null != m_ddPointsList1)
				tmpddList.AddRange(m_ddPointsList1);
			if(null != m_ddErrorBarsX0)
				tmpddList.AddRange(m_ddErrorBarsX0);
			if(null != m_ddErrorBarsX1)
				tmpddList.AddRange(m_ddErrorBarsX1);
			if(null != m_ddErrorBarsY0)
				tmpddList.AddRange(m_ddErrorBarsY0);
			if(null != m_ddErrorBarsY1)
				tmpddList.AddRange(m_ddErrorBarsY1);
			for(int i = 0; i < tmpddList.Count; ++i)
			{
				DrawData drawData = tmpddList[i];
				if(m_chart.m_rd.GetFirstXCoord(drawData, out firstCoordX))
				{
					if(firstCoordIsMinimum)
					{
						if(firstCoordX < minCoordX)
							minCoordX = firstCoordX;
					}
					else
					{
						if(firstCoordX > maxCoordX)
							maxCoordX = firstCoordX;
					}
				}					
			}//for
			// The result is false when the renderer reported no coordinate, which leaves the
			// sentinel MaxValue or MinValue in firstX.
			if(firstCoordIsMinimum)
			{
				firstX = minCoordX;
				return firstX < float.MaxValue;
			}
			firstX = maxCoordX;
			return firstX > float.MinValue;
		}//GetDrawDataFirstXCoord
		#endregion

    #region SolveNearestDataPointByCoord
    /// <summary>[en] Solves the nearest data point in series by chart display coordinate.
    /// Returns false if axis is null, the point arrays are not created or point array has 0 points.</summary>
    /// <param name="xCoordinate">[en] Screen coordinate.</param>
    /// <param name="yCoordinate">[en] Screen coordinate.</param>
    /// <param name="nearestPointXValue">[en] Returns nearest X value.</param>
    /// <param name="nearestPointYValue">[en] Returns nearest Y value.</param>
    /// <param name="nearestIndex">[en] Returns the index of the point. NOTE: By default is -1 so if the point is not found the user can know that.</param>
		public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			// nearestIndex stays -1 and the values stay 0 when the axes or chart are missing, or
			// when either pixel cannot be converted to an axis value.
			nearestIndex = -1;
			nearestPointXValue = nearestPointYValue = 0;
			if(null == m_axisX || null == m_axisY)
				return false;
			if(null == m_chart)
				return false;
			double xValue = 0;
			bool statusX = m_axisX.CoordToValue(xCoordinate, out xValue, false, true);
			double yValue = 0;
			bool statusY = m_axisY.CoordToValue(yCoordinate, out yValue, true);
			if(!statusX || !statusY)
				return false;
			// The converted values are passed to the shared overload together with both
			// collections and the current points type.
			return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue,out nearestPointYValue, out nearestIndex, this.m_pointsType, this.m_points, this.m_pointsWithErrors);
		}//SolveNearestDataPointByCoord
		#endregion

    #region SolveNearestDataPointByValue
    /// <summary>[en] Solves the nearest data point in series by chart values.
    /// Returns false if axis is null, the point arrays are not created or point array has 0 points.</summary>
    /// <param name="xValue">[en] Rectangular X value in chart's internal coordinate units.</param>
    /// <param name="yValue">[en] Rectangular Y value in chart's internal coordinate units.</param>
    /// <param name="nearestPointXValue">[en] Returns nearest X value.</param>
    /// <param name="nearestPointYValue">[en] Returns nearest Y value.</param>
    /// <param name="nearestIndex">[en] Returns the index of the point. NOTE: By default is -1 so if the point is not found the user can know that.</param>
		public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
		{
			// Same search as the coordinate overload, but starting from values already in axis
			// units.
			return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue ,out nearestPointYValue, out nearestIndex, this.m_pointsType, this.Points, this.m_pointsWithErrors);
		}//SolveNearestDataPointByValue
		#endregion

		#region SolveYValueAtXValue
    /// <inheritdoc/>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			LineSeriesValueSolveResult retValue = new LineSeriesValueSolveResult();
			// A NaN x or an empty series gives NoPointsFound before the lock is taken.
			if(this.m_iActualPointCount < 1 || ChartTools.IsNaN(x))
			{
				retValue.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return retValue;
			}
			retValue.SolveStatus = LineSeriesSolveStatus.OK;
			int nIteratorBinaryMin = 0;
			int nIteratorBinaryMax = m_iActualPointCount-1;
			int currentIndex;
			double xCandidate = 0;
			lock (m_lockDataPoints)
			{
				SeriesPointCollection l_points = this.Points;

				// Binary search in which the bounds move to the midpoint itself and not past it,
				// so the search narrows until the midpoint equals the lower bound. This assumes X
				// is in ascending order.
				while(true)
				{
					currentIndex = (nIteratorBinaryMin + nIteratorBinaryMax) / 2;

					if(this.m_pointsType == PointsType.ErrorPoints)
					{
						xCandidate = this.m_pointsWithErrors[currentIndex].X;
					}
					else
					{
						xCandidate = l_points[currentIndex].X;
					}
					// An exact hit returns the Y range of every point sharing that X, through
					// UpdateYRangeOnValueSolveAtIndex.
					if(xCandidate == x)
					{
						retValue.NearestX = xCandidate;
						retValue.NearestDataPointIndex = currentIndex;
						UpdateYRangeOnValueSolveAtIndex(currentIndex, ref retValue);
						return retValue;
					}//if found
					else if(currentIndex == nIteratorBinaryMin)
					{
						double x1 = 0, y1 = 0, x2 = 0, y2 = 0;						
						// When the bounds are adjacent, the index closer to x is chosen;
						// xNearestLeft reads the upper index, and an exact match there returns
						// that point's Y.
						if(nIteratorBinaryMin+1 == nIteratorBinaryMax)
						{
							//Determine ending points:
							double xNearestLeft = 0;
							double xNearestRight = 0;
							if(this.m_pointsType == PointsType.ErrorPoints)
							{
								xNearestLeft = this.m_pointsWithErrors[nIteratorBinaryMax].X;
								xNearestRight = this.m_pointsWithErrors[currentIndex].X;
							}
							else
							{
								xNearestLeft = l_points[nIteratorBinaryMax].X;
								xNearestRight = l_points[currentIndex].X;
							}
							if(xNearestLeft == x)
							{
								retValue.NearestX = x;
								retValue.NearestDataPointIndex = nIteratorBinaryMax;
								if(this.m_pointsType == PointsType.ErrorPoints)
									retValue.YMin = retValue.YMax = this.m_pointsWithErrors[nIteratorBinaryMax].Y;
								else
									retValue.YMin = retValue.YMax = l_points[nIteratorBinaryMax].Y;
								return retValue;
							}
							if(Math.Abs(xNearestLeft-x) < Math.Abs(xNearestRight-x))
								currentIndex = nIteratorBinaryMax;

						}
						int m_iActualPointCount_MinusOne = m_iActualPointCount-1;
						// In error-point mode, an x before the first point or after the last point
						// returns that end point's values and not NoPointsFound.
						if(this.m_pointsType == PointsType.ErrorPoints)
						{
							if(this.m_pointsWithErrors[currentIndex].X < x)
							{
								x1 = this.m_pointsWithErrors[currentIndex].X; 
								y1 = this.m_pointsWithErrors[currentIndex].Y; 
								if(currentIndex < m_iActualPointCount_MinusOne)
								{
									x2 = this.m_pointsWithErrors[currentIndex+1].X; 
									y2 = this.m_pointsWithErrors[currentIndex+1].Y; 
									retValue = UpdateSolveStatus(x, retValue, x1, y1, x2, y2);
									if(Math.Abs(x1-x) < Math.Abs(x2-x))
										retValue.NearestDataPointIndex = currentIndex;
									else
										retValue.NearestDataPointIndex = currentIndex+1;
									return retValue;
								}
								else
								{
									retValue.NearestX = this.m_pointsWithErrors[m_iActualPointCount_MinusOne].X;
									retValue.YMin = retValue.YMax = this.m_pointsWithErrors[m_iActualPointCount_MinusOne].Y;
									retValue.NearestDataPointIndex = m_iActualPointCount_MinusOne;
									return retValue;
								}
							}
							else
							{
								if(0 < currentIndex)
								{
									x1 = this.m_pointsWithErrors[currentIndex-1].X; 
									y1 = this.m_pointsWithErrors[currentIndex-1].Y; 
									x2 = this.m_pointsWithErrors[currentIndex].X; 
									y2 = this.m_pointsWithErrors[currentIndex].Y; 
									retValue = UpdateSolveStatus(x, retValue, x1, y1, x2, y2);
									if(Math.Abs(x1-x) < Math.Abs(x2-x))
										retValue.NearestDataPointIndex = currentIndex-1;
									else
										retValue.NearestDataPointIndex = currentIndex;
									return retValue;
								}
								//go deep as left as possible:
								else
								{
									retValue.NearestX = this.m_pointsWithErrors[0].X;
									retValue.YMin = retValue.YMax = this.m_pointsWithErrors[0].Y;
									retValue.NearestDataPointIndex = 0;
									return retValue;
								}
							}
						}
						else
						{
							// In plain-point mode, Y is interpolated between the chosen point and
							// its neighbour. For X 0, 10, 20, 30, Y 0, 100, 200, 300 and x 15, the
							// search settles at index 1 and gives Y 150. The nearest index is 2,
							// because the tie on distance goes to the right point.
							double currentX = 0;
							double currentY = 0;
							currentX = l_points[currentIndex].X; 
							currentY = l_points[currentIndex].Y; 
							if(currentX < x)
							{
								x1 = currentX; 
								y1 = currentY; 
								if(currentIndex < m_iActualPointCount_MinusOne)
								{
									x2 = l_points[currentIndex+1].X; 
									y2 = l_points[currentIndex+1].Y; 
									retValue = UpdateSolveStatus(x, retValue, x1, y1, x2, y2);
									if(Math.Abs(x1-x) < Math.Abs(x2-x))
										retValue.NearestDataPointIndex = currentIndex;
									else
										retValue.NearestDataPointIndex = currentIndex+1;
									return retValue;
								}
								else
								{
									// Past the last plain point there is no neighbour to
									// interpolate with, so the result is NaN with NoPointsFound;
									// the same happens before the first point.
									retValue.NearestX = double.NaN;
									retValue.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
									return retValue;
								}
							}
							else
							{
								if(0 < currentIndex)
								{
									x1 = l_points[(int)currentIndex-1].X; 
									y1 = l_points[(int)currentIndex-1].Y; 
									x2 = l_points[currentIndex].X; 
									y2 = l_points[currentIndex].Y; 
									retValue = UpdateSolveStatus(x, retValue, x1, y1, x2, y2);
									if(Math.Abs(x1-x) < Math.Abs(x2-x))
										retValue.NearestDataPointIndex = currentIndex-1;
									else
										retValue.NearestDataPointIndex = currentIndex;
									
									return retValue;
								}
								else
								{
									retValue.NearestX = double.NaN;
									retValue.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
									return retValue;
								}
							}

						}
					}

					if(xCandidate < x)
						nIteratorBinaryMin = currentIndex; 
					else if(x < xCandidate)						
						nIteratorBinaryMax = currentIndex; 					
				}//while
			}//lock
		}//SolveYValueAtXValue
		#endregion

        #region UpdateSolveStatus
        /// <summary>
        /// Linear interpolation between two samples, with YMin and YMax both set to the result.
        /// When both X values are equal, the midpoint of the two Y values is used to avoid dividing
        /// by zero.
        /// </summary>
        private static LineSeriesValueSolveResult UpdateSolveStatus(double x, LineSeriesValueSolveResult sr, double dPrevX, double dPrevY, double dNextX, double dNextY)
		{
			double xDiff = dNextX-dPrevX;
			double yDiff = dNextY-dPrevY;
			sr.NearestX = x;

			if(xDiff != 0)
				sr.YMin = sr.YMax = dPrevY + ((x-dPrevX) / xDiff) * (yDiff);
			else
				sr.YMin = sr.YMax = dPrevY + yDiff/2;
			return sr;
		}//UpdateSolveStatus
		#endregion

		#region UpdateYRangeOnValueSolveAtIndex
		/// <summary>
		/// Scans backward and forward from the index across the run of points with exactly the same
		/// X, collecting the lowest and highest Y. For example, X 5, 5, 5 with Y 1, 7, 3 gives 1 to
		/// 7. Duplicates must be adjacent, which sorted data provides.
		/// </summary>
		private void UpdateYRangeOnValueSolveAtIndex(int iIndex, ref LineSeriesValueSolveResult lsst)
		{
			if(this.m_pointsType == PointsType.ErrorPoints)
			{
				double currentX = this.m_pointsWithErrors[iIndex].X;
				lsst.YMax = double.MinValue;
				lsst.YMin = double.MaxValue;
				//Look behind:
				for(int i = iIndex;0 <= i;i--)
				{
					if(this.m_pointsWithErrors[i].X != currentX)
						break;
					if(lsst.YMax < this.m_pointsWithErrors[i].Y)
						lsst.YMax = this.m_pointsWithErrors[i].Y;
					if(this.m_pointsWithErrors[i].Y < lsst.YMin)
						lsst.YMin = this.m_pointsWithErrors[i].Y;
				}//for
				//Look forward:
				for(int i = iIndex+1;i < this.m_iActualPointCount;i++)
				{
					if(this.m_pointsWithErrors[i].X != currentX)
						break;
					if(lsst.YMax < this.m_pointsWithErrors[i].Y)
						lsst.YMax = this.m_pointsWithErrors[i].Y;
					if(this.m_pointsWithErrors[i].Y < lsst.YMin)
						lsst.YMin = this.m_pointsWithErrors[i].Y;
				}//for
			}
			else
			{
				SeriesPointCollection l_points = this.Points;
				double currentX = l_points[iIndex].X;
				lsst.YMax = double.MinValue;
				lsst.YMin = double.MaxValue;
				//Look behind:
				for(int i = iIndex;0 <= i;i--)
				{
					if(l_points[i].X != currentX)
						break;
					if(lsst.YMax < l_points[i].Y)
						lsst.YMax = l_points[i].Y;
					if(l_points[i].Y < lsst.YMin)
						lsst.YMin = l_points[i].Y;
				}//for
				//Look forward:
				for(int i = iIndex+1;i < m_iActualPointCount;i++)
				{
					if(l_points[i].X != currentX)
						break;
					if(lsst.YMax < l_points[i].Y)
						lsst.YMax = l_points[i].Y;
					if(l_points[i].Y < lsst.YMin)
						lsst.YMin = l_points[i].Y;
				}//for
			}
		}//UpdateYRangeOnValueSolveAtIndex
		#endregion

		#region OnDeserialized
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// Non-serialized fields come back from deserialization as default values, including
			// null lists, so the error bar lists are recreated and the incremental index is reset
			// to -1.
			m_iEBPreviousUpdateLastSampleIndex = -1;
			m_dEBXAxisMaxPreviousRound = double.MinValue;
			m_ddErrorBarsX0 = new List<DrawData>();
			m_ddErrorBarsX1 = new List<DrawData>();
			m_ddErrorBarsY0 = new List<DrawData>();
			m_ddErrorBarsY1 = new List<DrawData>();
			m_bRegressionFactorsDirty = true;
		}//OnDeserialized
		#endregion

		#region CSV
    /// <inheritdoc/>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// The file must be ready for access, otherwise the result is false. Each line is
			// parsed by a helper callback into a temporary list.
			if(!ChartTools.FileReadyForAccess(file))
				return false;
			char separValues, separThousands;
			ChartTools.GetCSVSeparatorChars(separator, out separValues, out separThousands);
      ChartTools.CSVLoadHelperMethod func = null;
      List<SeriesPoint> listPoints = new List<SeriesPoint>();
      List<SeriesErrorPoint> listErrorPoints = new List<SeriesErrorPoint>();            
      if(this.m_pointsType == PointsType.Points) {
        // A plain-point line needs exactly two fields; any other count makes the callback report
        // failure for that line.
        func = new ChartTools.CSVLoadHelperMethod((line) => {
          var data = line.Split(new char[] { separValues });
          if(data.Length != 2)
            return false;
          SeriesPoint sp = new SeriesPoint();

          sp.X = this.ParseDouble(data[0]);
          sp.Y = this.ParseDouble(data[1]);
          listPoints.Add(sp);

          return true;
        });
      }
      else if(this.m_pointsType == PointsType.ErrorPoints) {
        // An error-point line needs three or six fields. With three, the third field is not read
        // and the error extents keep their defaults; with six, all four extents are parsed.
        func = new ChartTools.CSVLoadHelperMethod((line) => {
          var data = line.Split(new char[] { separValues });
          if(data.Length != 3 && data.Length != 6)
            return false;
          SeriesErrorPoint sp = new SeriesErrorPoint();

          sp.X = this.ParseDouble(data[0]);
          sp.Y = this.ParseDouble(data[1]);
          if(data.Length == 6)
          {
            sp.ErrorXMinus = this.ParseDouble(data[2]);
            sp.ErrorXPlus = this.ParseDouble(data[3]);
            sp.ErrorYMinus = this.ParseDouble(data[4]);
            sp.ErrorYPlus = this.ParseDouble(data[5]);
          }
          listErrorPoints.Add(sp);

          return true;
        });
      }
      var retVal = ChartTools.LoadFromCSVHelper(file, separator, func);
      // Only the active collection is replaced, and only after the helper reports success, so a
      // failed load leaves the current points in place.
      if (retVal.Item1){
        if (m_pointsType == PointsType.Points)
        {
          Points.Clear();
          Points.AddRange(listPoints);
        }
        else if (m_pointsType == PointsType.ErrorPoints)
        {
          PointsWithErrors.Clear();
          PointsWithErrors.AddRange(listErrorPoints);
        }
        return true;
      }
      return false;
		}//LoadFromCSV
    /// <inheritdoc/>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			// Any existing file is deleted and then recreated, and a header row is written.
			// Exceptions from file creation or writing are not caught here.
			bool returnValue = false;
			ChartTools.DeleteFile(file);
			using(StreamWriter sw = File.CreateText(file))
			{
				if(this.m_pointsType == PointsType.Points)
				{
					char separValues, separThousands;
					ChartTools.GetCSVSeparatorChars(separator, out separValues, out separThousands);
					sw.WriteLine("X" + separValues + "Y");
					SeriesPointCollection l_points = this.Points;
					int pointCount = l_points.Count;
					for(int i = 0;i < pointCount;i++)
						sw.WriteLine(String.Format("{0}" + separValues + "{1}", ChartTools.FormatValueForCSV(l_points[i].X, separThousands), ChartTools.FormatValueForCSV(l_points[i].Y, separThousands)));
				}
				else if(null != this.m_pointsWithErrors && this.m_pointsType == PointsType.ErrorPoints)
				{
					char separValues, separThousands;
					ChartTools.GetCSVSeparatorChars(separator, out separValues, out separThousands);
					// The error-point header and column order match the six-field format that
					// LoadFromCSV reads back.
					sw.WriteLine("X" + separValues + "Y" + separValues + "ErrorXMinus" + separValues + "ErrorXPlus" + separValues + "ErrorYMinus" + separValues + "ErrorYPlus");
					for(int i = 0;i < m_iActualPointCount;i++)
					{
						SeriesErrorPoint sep = this.m_pointsWithErrors[i];
						string separatedValuesAfter = String.Format("{0}" + separValues + "{1}" + separValues + "{2}" + separValues + "{3}" + separValues + "{4}" + separValues + "{5}", ChartTools.FormatValueForCSV(sep.X, separThousands), ChartTools.FormatValueForCSV(sep.Y, separThousands), ChartTools.FormatValueForCSV(sep.ErrorXMinus, separThousands), ChartTools.FormatValueForCSV(sep.ErrorXPlus, separThousands), ChartTools.FormatValueForCSV(sep.ErrorYMinus, separThousands), ChartTools.FormatValueForCSV(sep.ErrorYPlus, separThousands));
						sw.WriteLine(separatedValuesAfter);
					}
				}
				// True is returned once the writer closes, even if only the header was written.
				returnValue = true;
			}
			return returnValue;
		}//SaveToCSV
		#endregion

    #region IDataReader
    /// <summary>
    /// Out-of-range indexes and a missing collection give NaN. The bounds come from the
    /// collection's Length rather than m_iActualPointCount.
    /// </summary>
    double IDataReader.GetXAtIndex(int index)
    {
      if(m_pointsType == PointsType.Points)
      {
        if(this.m_points == null || 0 > index || index >= this.m_points.Length)
          return double.NaN;

        return m_points[index].X;
      }
      else
      {
        if(this.m_pointsWithErrors == null || 0 > index || index >= this.m_pointsWithErrors.Length)
          return double.NaN;

        return m_pointsWithErrors[index].X;
      }
    }

    double IDataReader.GetYAtIndex(int index)
    {
      if(m_pointsType == PointsType.Points)
      {
        if(this.m_points == null || 0 > index || index >= this.m_points.Length)
          return double.NaN;

        return m_points[index].Y;
      }
      else
      {
        if(this.m_pointsWithErrors == null || 0 > index || index >= this.m_pointsWithErrors.Length)
          return double.NaN;

        return m_pointsWithErrors[index].Y;
      }
    }
    #endregion

    #region GetNearestDataPoint
    /// <summary>
    /// Finds the nearest point from pixel input, then maps its values back to screen coordinates on
    /// the non-DPI scale. If nothing is found, the base class answers.
    /// </summary>
    internal override PointDouble2D GetNearestDataPoint(int x, int y, out PointFloat screenCoordinates)
    {
      double nearestPointXValue, nearestPointYValue;
      int nearestIndex;
      if(this.SolveNearestDataPointByCoord(x, y, out nearestPointXValue, out nearestPointYValue, out nearestIndex))
      {
        screenCoordinates.X = this.m_axisX.ValueToCoordNonDPI(nearestPointXValue, false, null);
        screenCoordinates.Y = this.m_axisY.ValueToCoordNonDPI(nearestPointYValue);
        return new PointDouble2D(nearestPointXValue, nearestPointYValue);
      }
      return base.GetNearestDataPoint(x, y, out screenCoordinates);
    }//GetNearestDataPoint
    #endregion

    #region Dependency properties

    #region RegressionFitting
    /// <summary>[en] RegressionFitting dependency property identifier. See <see cref="RegressionFitting"/></summary>
    public static readonly DependencyProperty RegressionFittingProperty =
        DependencyProperty.Register("RegressionFitting", typeof(Regression), typeof(PointLineSeries), new PropertyMetadata(Regression.None, new PropertyChangedCallback(RegressionFittingChanged)));
    /// <summary>
    /// Ignores a repeated value; otherwise it stores the mode, marks the regression for refit and
    /// invalidates the data.
    /// </summary>
    internal static void RegressionFittingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = (PointLineSeries)d;
      Regression coerceValue = (Regression)e.NewValue;
      if(series.m_regressionFitting == coerceValue)
        return;
      series.m_regressionFitting = coerceValue;
      series.m_bRegressionFactorsDirty = true;
      series.InvalidateChart(InvalidateFlags.Data);
    }//RegressionFittingChanged

    /// <summary>[en] Gets or sets regression fitting to data points. This is a dependency property.</summary>
    [Description("Gets or sets regression fitting to data points. This is a dependency property.")]
    public Regression RegressionFitting
    {
      get
      {
        return (Regression)GetValue(RegressionFittingProperty);
      }
      set
      {
        SetValue(RegressionFittingProperty, value);
      }
    }//RegressionFitting
    #endregion

    #region RegressionPolyOrder
    /// <summary>[en] RegressionPolyOrder dependency property identifier. See <see cref="RegressionPolyOrder"/></summary>
    public static readonly DependencyProperty RegressionPolyOrderProperty =
        ChartNode.RegisterDependencyProperty<int, PointLineSeries>("RegressionPolyOrder", 3, new PropertyChangedCallback(RegressionPolyOrderChanged), new CoerceValueDelegate(CoerceRegressionPolyOrder));
    /// <summary>
    /// Same pattern as RegressionFittingChanged, for the polynomial order.
    /// </summary>
    internal static void RegressionPolyOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = (PointLineSeries)d;
      int coerceValue = (int)e.NewValue;
      if(series.m_iRegressionPolyOrder == coerceValue)
        return;
      series.m_iRegressionPolyOrder = coerceValue;
      series.m_bRegressionFactorsDirty = true;
      series.InvalidateChart(InvalidateFlags.Data);
    }//RegressionPolyOrderChanged

    internal static object CoerceRegressionPolyOrder(DependencyObject d, object value)
    {
      int coerceValue = (int)value;
      // Orders below -1 become -1, the automatic order; for example -5 is coerced to -1.
      if(coerceValue < -1)
        coerceValue = -1;
      return coerceValue;
    }//CoerceRegressionPolyOrder

    /// <summary>[en] Gets or sets polynomial regression order. This is a dependency property.</summary>
    [Description("Gets or sets polynomial regression order. This is a dependency property.")]
    public int RegressionPolyOrder
    {
      get
      {
        return (int)GetValue(RegressionPolyOrderProperty);
      }
      set
      {
        SetValue(RegressionPolyOrderProperty, value);
      }
    }//RegressionPolyOrder
    #endregion

    #region PointsType
    /// <summary>[en] PointsType dependency property identifier. See <see cref="PointsType"/></summary>
    public static readonly DependencyProperty PointsTypeProperty =
        DependencyProperty.Register("PointsType", typeof(PointsType), typeof(PointLineSeries), new PropertyMetadata(PointsType.Points, new PropertyChangedCallback(PointsTypeChanged)));
    /// <summary>
    /// There is no equality check, so setting the same type again still resets statistics and
    /// invalidates the chart.
    /// </summary>
    internal static void PointsTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = d as PointLineSeries;
      PointsType coerceValue = (PointsType)e.NewValue;
      series.SetPointsType(coerceValue);
      series.InvalidateChart(InvalidateFlags.Data);
    }//PointsTypeChanged

    /// <summary>[en] Gets or sets points type. This is a dependency property.</summary>
    [Description("Gets or sets points type. This is a dependency property.")]
    public PointsType PointsType
    {
      get
      {
        return (PointsType)GetValue(PointsTypeProperty);
      }
      set
      {
        SetValue(PointsTypeProperty, value);
      }
    }//PointsType
    #endregion

    #region PointsWithErrors
		/// <summary>[en] PointsWithErrors dependency property identifier. See <see cref="PointsWithErrors"/></summary>
    public static readonly DependencyProperty PointsWithErrorsProperty =
        DependencyProperty.Register("PointsWithErrors", typeof(SeriesErrorPointCollection), typeof(PointLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(PointsWithErrorsChanged)));
    internal static void PointsWithErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = d as PointLineSeries;
			SeriesErrorPointCollection oldValue = e.OldValue as SeriesErrorPointCollection;
			SeriesErrorPointCollection coerceValue = e.NewValue as SeriesErrorPointCollection;
			// When the same instance is set again with an unchanged count and the ignore flag
			// clear, the chart is only invalidated. In other same-instance cases nothing happens.
			if(oldValue == coerceValue)
			{
				if(coerceValue.m_iPreviousCount == coerceValue.Count && !coerceValue.m_bIgnoreChangedCallback)
				{
					series.InvalidateChart(InvalidateFlags.Data);
					return;
				}
			}
			else
			{
				// The old collection is detached by clearing its owner reference and unsubscribing
				// from its change events. The new one is attached the same way before the series
				// adopts its count.
				if(null != oldValue)
				{
					oldValue.m_ownerWeakReference.Target = null;
					oldValue.UnsubscribeFromCollectionChanged();
				}
				if(null != coerceValue)
				{
					coerceValue.m_ownerWeakReference.Target = series;
					coerceValue.SubscribeToCollectionChanged();
					int pointCount = coerceValue.Count;
					series.m_pointsWithErrors = coerceValue;
					series.m_iErrorPointCountHolder = pointCount;
					// The active count is overwritten with the new collection's count, and the X
					// bounds come from its first and last entries.
					series.m_iActualPointCount = pointCount;		
					series.m_iLineLastRangeSeekStartPointIndex0 = 0;
					series.m_iLineLastRangeSeekStartPointIndex1 = 0;
					series.m_bPointsCreatedByDesignerRandomizer = false;
					series.m_bRegressionFactorsDirty = true;
					series.m_stat.PointCount = pointCount;
					if(pointCount > 0)
					{
						series.m_stat.XMin = series.m_pointsWithErrors[0].X;
						series.m_stat.XMax = series.m_pointsWithErrors[pointCount-1].X;
					}
				}
				else
				{
					// Binding null leaves the series with zero active points, and it does not
					// restore the plain-point count.
					series.m_pointsWithErrors = coerceValue;
					series.m_iActualPointCount = 0;
					series.m_iLineLastRangeSeekStartPointIndex0 = 0;
					series.m_iLineLastRangeSeekStartPointIndex1 = 0;
					series.m_bPointsCreatedByDesignerRandomizer = false;
					series.m_bRegressionFactorsDirty = true;
					series.m_stat.PointCount = 0;
				}
				series.InvalidateChart(InvalidateFlags.Data);
			}
    }//PointsWithErrorsChanged

		/// <summary>[en] Gets or sets series points with error tolerance indicators. This is a dependency property.</summary>
		[Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
		public SeriesErrorPointCollection PointsWithErrors
		{
      get
      {
        return GetValue(PointsWithErrorsProperty) as SeriesErrorPointCollection;
      }
			set
			{
				SetValue(PointsWithErrorsProperty, value);
			}
		}//PointsWithErrors
    #endregion

    #region Points
		/// <summary>[en] Points dependency property identifier. See <see cref="Points"/></summary>
    public static readonly DependencyProperty PointsProperty =
        DependencyProperty.Register("Points", typeof(SeriesPointCollection), typeof(PointLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(PointsChanged)));
    internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = d as PointLineSeries;
			SeriesPointCollection oldValue = e.OldValue as SeriesPointCollection;
			SeriesPointCollection coerceValue = e.NewValue as SeriesPointCollection;
			// Same instance handling as PointsWithErrorsChanged. For a new instance, SetPoints
			// resets the counts, seek hints and statistics after the subscription changes.
			if(oldValue == coerceValue)
			{
				if(coerceValue.m_iPreviousCount == coerceValue.Count && !coerceValue.m_bIgnoreChangedCallback)
				{
					series.InvalidateChart(InvalidateFlags.Data);
					return;
				}
			}
			else
			{
				if(null != oldValue)
				{
					oldValue.m_ownerWeakReference.Target = null;
					oldValue.UnsubscribeFromCollectionChanged();
				}
				if(null != coerceValue)
				{
					coerceValue.m_ownerWeakReference.Target = series;
					coerceValue.SubscribeToCollectionChanged();
				}
				series.SetPoints(coerceValue);
				series.InvalidateChart(InvalidateFlags.Data);
			}
    }//PointsChanged

		/// <summary>[en] Gets or sets bindable series points. This is a dependency property.</summary>
		[Description("Gets or sets bindable series points. This is a dependency property.")]		
		public SeriesPointCollection Points
		{
      get
      {
        return GetValue(PointsProperty) as SeriesPointCollection;
      }
			set
			{
				SetValue(PointsProperty, value);
			}
		}//Points
    #endregion

    #region ScrollingStabilizing
    /// <summary>[en] ScrollingStabilizing dependency property identifier. See <see cref="ScrollingStabilizing"/></summary>
    public static readonly DependencyProperty ScrollingStabilizingProperty =
        DependencyProperty.Register("ScrollingStabilizing", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(false, new PropertyChangedCallback(ScrollingStabilizingChanged)));
    internal static void ScrollingStabilizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = (PointLineSeries)d;
      bool coerceValue = (bool)e.NewValue;
      // Mirrors the value into m_bScrollModeShiftPixelRounding and redraws the data only when the
      // value changes.
      if(series.m_bScrollModeShiftPixelRounding == coerceValue)
        return;
      series.m_bScrollModeShiftPixelRounding = coerceValue;
      series.InvalidateChart(InvalidateFlags.Data);
    }//ScrollingStabilizingChanged

		/// <summary>[en] Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.</summary>
		[Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
		public bool ScrollingStabilizing
    {
      get
      {
        return (bool)GetValue(ScrollingStabilizingProperty);
      }
      set
      {
        SetValue(ScrollingStabilizingProperty, value);
      }
    }//ScrollingStabilizing
    #endregion

    #region ErrorBars
    /// <summary>[en] ErrorBars dependency property identifier. See <see cref="ErrorBars"/></summary>
    public static readonly DependencyProperty ErrorBarsProperty =
        DependencyProperty.Register("ErrorBars", typeof(ErrorBarSettings), typeof(PointLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(ErrorBarsChanged)));
    internal static void ErrorBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = (PointLineSeries)d;
      ErrorBarSettings coerceValue = (ErrorBarSettings)e.NewValue;
      // An early return on the same non-null instance keeps CreateErrorBarSettings from disposing
      // the settings it just stored. Otherwise the previous settings are disposed, and the new
      // value, possibly null, is stored.
      if(series.m_errorBarSettings == coerceValue && null != coerceValue)
        return;
      if(series.m_errorBarSettings != null)
        series.m_errorBarSettings.Dispose();
      series.m_errorBarSettings = coerceValue;
      series.InvalidateChart(InvalidateFlags.Data);
    }//ErrorBarsChanged

		/// <summary>[en] Gets or sets error bars. This is a dependency property.</summary>
		[Description("Gets or sets error bars. This is a dependency property.")]
		public ErrorBarSettings ErrorBars
    {
      get
      {
        return (ErrorBarSettings)GetValue(ErrorBarsProperty);
      }
      set
      {
        SetValue(ErrorBarsProperty, value);
      }
    }//ErrorBars
    #endregion

    #region ScrollModePointsKeepLevel
    /// <summary>[en] ScrollModePointsKeepLevel dependency property identifier. See <see cref="ScrollModePointsKeepLevel"/></summary>
    public static readonly DependencyProperty ScrollModePointsKeepLevelProperty =
        ChartNode.RegisterDependencyProperty<int, PointLineSeries>("ScrollModePointsKeepLevel", 5, new PropertyChangedCallback(ScrollModePointsKeepLevelChanged), new CoerceValueDelegate(CoerceScrollModePointsKeepLevel));
    internal static void ScrollModePointsKeepLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = (PointLineSeries)d;
      int coerceValue = (int)e.NewValue;
      // The value is stored without invalidating the chart, so the new level takes effect on later
      // updates.
      series.m_iScrollModePointsKeepLevel = coerceValue;
    }//ScrollModePointsKeepLevelChanged

    internal static object CoerceScrollModePointsKeepLevel(DependencyObject d, object value)
    {
      int coerceValue = (int)value;
      // Clamps the value to the range 1 to 100; for example 0 becomes 1 and 250 becomes 100.
      if(coerceValue > 100)
        coerceValue = 100;
      else if(coerceValue < 1)
        coerceValue = 1;
      return coerceValue;
    }//CoerceScrollModePointsKeepLevel

		/// <summary>[en] Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.</summary>
		[Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
		[DefaultValue(typeof(int), "5")]
		public int ScrollModePointsKeepLevel
    {
      get
      {
        return (int)GetValue(ScrollModePointsKeepLevelProperty);
      }
      set
      {
        SetValue(ScrollModePointsKeepLevelProperty, value);
      }
    }//ScrollModePointsKeepLevel
    #endregion

    #region CursorTrackEnabled
    /// <summary>[en] CursorTrackEnabled dependency property identifier. See <see cref="CursorTrackEnabled"/></summary>
    public static readonly DependencyProperty CursorTrackEnabledProperty =
        DependencyProperty.Register("CursorTrackEnabled", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(true, new PropertyChangedCallback(UserInteractiveObject.CursorTrackEnabledChanged)));

		/// <summary>[en] Gets or sets if cursor tracking is enabled. This is a dependency property.</summary>
		[Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
    {
      get
      {
        return (bool)GetValue(CursorTrackEnabledProperty);
      }
      set
      {
        SetValue(CursorTrackEnabledProperty, value);
      }
    }//CursorTrackEnabled
    #endregion

    #region IndividualPointColoring
    /// <summary>[en] IndividualPointColoring dependency property identifier. See <see cref="IndividualPointColoring"/></summary>
    public static readonly DependencyProperty IndividualPointColoringProperty =
    		DependencyProperty.Register("IndividualPointColoring", typeof(PointColoringTarget), typeof(PointLineSeries), new PropertyMetadata(PointColoringTarget.Off, new PropertyChangedCallback(IndividualPointColoringChanged)));
    /// <summary>
    /// Stores the coloring target only when it changes and invalidates with InvalidateFlags.None.
    /// </summary>
    internal static void IndividualPointColoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    	PointLineSeries series = (PointLineSeries)d;
    	PointColoringTarget coerceValue = (PointColoringTarget)e.NewValue;
    	if(series.m_eColoringSource == coerceValue)
    		return;
    	series.m_eColoringSource = coerceValue;
    	series.InvalidateChart(InvalidateFlags.None);
    }//IndividualPointColoringChanged
    
    /// <summary>[en] Gets or sets data point color source. This is a dependency property.</summary>
    public PointColoringTarget IndividualPointColoring
    {
    	// The getter returns the mirrored field and not GetValue, so it reflects the value stored
    	// by the change callback.
    	get
    	{
    		return m_eColoringSource;
    	}
    	set
    	{
    		SetValue(IndividualPointColoringProperty, value);
    	}
    }//IndividualPointColoring
    #endregion
    
    #region ContinuousOverScaleBreak
    /// <summary>[en] ContinuousOverScaleBreak property identifier. See <see cref="ContinuousOverScaleBreak"/></summary>
    public static readonly DependencyProperty ContinuousOverScaleBreakProperty =
        DependencyProperty.Register("ContinuousOverScaleBreak", typeof(bool), typeof(PointLineSeries), new PropertyMetadata(false, new PropertyChangedCallback(ContinuousOverScaleBreakChanged)));
    internal static void ContinuousOverScaleBreakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PointLineSeries series = d as PointLineSeries;
      bool coerceValue = (bool)e.NewValue;
      // Stores the flag that PointsToCoords reads when it bridges across scale breaks, and
      // invalidates with InvalidateFlags.None.
      if(series.m_bContinuousOverScaleBreak == coerceValue)
        return;
      series.m_bContinuousOverScaleBreak = coerceValue;
      series.InvalidateChart(InvalidateFlags.None);
    }//ContinuousOverScaleBreakChanged
    
    /// <summary>[en] Draws a connecting line over ExcludeRange gap, if this flag is set. This is a dependency property.</summary>
    [Description("Draws a connecting line over ExcludeRange gap, if this flag is set. This is a dependency property.")]
    public bool ContinuousOverScaleBreak
    {
    	get
    	{
    		return (bool)GetValue(ContinuousOverScaleBreakProperty);
    	}
    	set
    	{
    		SetValue(ContinuousOverScaleBreakProperty, value);
    	}
    }//ContinuousOverScaleBreak
    #endregion
    #endregion

    #region Freezable
    /// <inheritdoc/>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning needs a fresh instance of this exact type, which is then filled by the
      // framework's copy logic.
      return new PointLineSeries();
    }//CreateInstanceCore
    #endregion

    #region SaveToCsv
    /// <summary>[en] Gets a command that saves series to a CSV file.</summary>
    public ICommand SaveToCsv
    {
      get
      {
        // Returns the command created by Construct2, so it is available after either constructor
        // has run.
        return m_saveToCsv;
      }
    }//SaveToCsv

    private void Construct2()
    {
      m_saveToCsv = new DelegateCommand(this.SaveToCsv2);
    }//Construct2

    private void SaveToCsv2(object obj)
    {
      // The command parameter is used as the file path; a parameter that is not a string becomes
      // null. Auto separator selection is used.
      SaveToCSV(obj as string, SeparatorCSV.Auto);
    }//SaveToCsv2
    #endregion
  }//PointLineSeries
}//ElvaRo.WPF.BindableCharting.SeriesXY
