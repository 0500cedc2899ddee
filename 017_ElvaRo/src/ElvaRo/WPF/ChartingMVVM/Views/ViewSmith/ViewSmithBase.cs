/*
 * Smith chart view base that owns the line series, event markers, annotations, legend box and
 * zoom-pan options. The collections are set through dependency properties. Their change callbacks
 * mirror each value into an m_ field, make this view the owner of every item, swap in an empty
 * collection for null, and invalidate the chart. Device moves, button presses and clicks first
 * walk the line series from the highest index down, and only fall back to the base view when no
 * series takes the event. The nearest-point searches convert each series point to screen
 * coordinates in a Parallel.For loop, then pick the minimum in a sequential pass.
 */
using System;
using System.ComponentModel;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Reflection.Emit;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	/// <summary>
	/// Smith chart view's base class.
	/// </summary>
	[Serializable]
	[Description("Smith chart view's base class.")]
	public abstract class ViewSmithBase : ViewRoundBase
	{
		#region Members -----
		// ZoomPanOptions
		protected ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ZoomPanOptionsSmith m_zoomPanOptions = null;

		// PointLineSeriesSmith list
		internal PointLineSeriesSmithCollection m_listSmithLineSeries = null;

		// SmithEventMarkers list
		internal SmithEventMarkerCollection m_listEventMarkers = null;

		// List of annotations
		internal AnnotationSmithCollection m_listAnnotations = null;
		#endregion

		#region Construction -----
		/// <summary>
		/// Parameterless construction. Collections are created later in Construct.
		/// </summary>
		internal ViewSmithBase() : base()
		{
		}

		internal ViewSmithBase(ElvaRo.WPF.ChartingMVVM.LightningChart xOwner) : base(xOwner)
		{
		}

		/// <summary>
		/// The three collections are assigned through their dependency properties, so their
		/// callbacks fill the m_ fields and set item owners before base.Construct runs.
		/// </summary>
		protected override void Construct()
		{
			this.Annotations = new AnnotationSmithCollection();
			PointLineSeries = new PointLineSeriesSmithCollection();
			Markers = new SmithEventMarkerCollection();
			base.Construct();
		}
		#endregion

		#region Disposing -----
		/// <summary>
		/// Item disposal happens only when disposing is true. The four references are cleared in
		/// both cases before the base view is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_listEventMarkers != null)
				{
					m_listEventMarkers.DisposeAllAndClear();
				}
				if (m_listSmithLineSeries != null)
				{
					m_listSmithLineSeries.DisposeAllAndClear();
				}
				if (m_zoomPanOptions != null)
				{
					m_zoomPanOptions.Dispose();
				}
				m_listAnnotations.DisposeAllAndClear();
			}

			m_listEventMarkers = null;
			m_listSmithLineSeries = null;
			m_listAnnotations = null;
			m_zoomPanOptions = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Zoom-data ------
		protected override void FreeZoomDrawData()
		{
			base.FreeZoomDrawData();
		}
		#endregion

		#region Internal methods -----

		/// <summary>
		/// Set sub node owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt element)
		{
			// The result is true if either the base or the zoom-pan options assigned an owner. The
			// options are re-owned to this view rather than to the element passed in.
			bool assigned = base.SetSubNodeOwners(element);
			if (m_zoomPanOptions != null) assigned |= m_zoomPanOptions.SetSubNodeOwners(this);
			return assigned;
		}

		#endregion

		#region Helper methods -----
		/// <summary>
		/// Virtual method for creating new LegendBox and also modifying legendbox in ToOrdinary method.
		/// </summary>
		protected override void CreateLegendBox()
		{
			// Any existing legend box is disposed before it is replaced. SetCurrentValue updates
			// the dependency property without removing a binding set on it.
			if (m_legendBox != null) m_legendBox.Dispose();
			m_legendBox = new LegendBoxSmith(this);
			SetCurrentValue(LegendBoxProperty, m_legendBox);
		}

		/// <summary>
		/// Virtual method for creating new ZoomPanOptions and also modifying zoompanoptions in ToOrdinary method.
		/// </summary>
		protected override void CreateZoomPanOptions()
		{
			// m_zoomPanOptions is assigned before SetCurrentValue. When the change callback then
			// calls SetZoomPanOptions with the same instance, the equality check skips disposal,
			// so the new options are not disposed right after creation.
			if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
			m_zoomPanOptions = new ZoomPanOptionsSmith(this);
			SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
		}

		/// <summary>
		/// Replaces the mirrored options and disposes the old instance when a different one
		/// arrives. A null value disposes the old options and leaves the field null.
		/// </summary>
		protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
		{
			if (value != m_zoomPanOptions)
			{
				if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
				m_zoomPanOptions = value;
			}
		}
		#endregion

		#region Item collection Update go here
		//Series 
		internal override List<RoundItemBase> GetAllSeries()
		{
			// Returns a fresh list each call, so callers can change it without touching the series
			// collection. The list is empty when no series collection exists.
			List<RoundItemBase> r = new List<RoundItemBase>();
			if (m_listSmithLineSeries != null)
			{
				foreach (RoundItemBase t in m_listSmithLineSeries) r.Add(t);
			}

			return r;
		}
		#endregion

		#region EventMarkers
		internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool reversed = false)
		{
			// Callers must handle a null enumerator when no marker collection exists.
			if (m_listEventMarkers == null) return null;

			return new MultiListEnumerator<SmithEventMarker>(m_listEventMarkers, reversed);
		}
		#endregion

		#region Annotations
		internal override MultiList<AnnotationRound> GetAnnotations(bool reversed = false)
		{
			MultiList<AnnotationRound> aec;

			// ReverseOrder is applied only when annotations exist. The empty fallback keeps its
			// default order.
			if (m_listAnnotations != null)
			{
				aec = new MultiList<AnnotationRound>( m_listAnnotations );
				aec.ReverseOrder = reversed;
			}
			else
			{
				aec = new MultiList<AnnotationRound>();
			}
			return aec;
		}

		#endregion
		#region Identification -----
		public override string ToString()
		{
			return "Smith";
		}
		#endregion

		#region Device user interaction
		protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			// Series are tried from the highest index down, skipping the one already handled as
			// mibHandled. The first series whose move action returns true ends the search before
			// the base view sees the event.
			if (type == View2D.ObjectType.Series)
			{
				for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
				{
					SeriesBaseSmith series = m_listSmithLineSeries[i];
					if (series != mibHandled)
					{
						if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series)) return true;
					}
				}
			}

			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
		}

		protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == View2D.ObjectType.Series)
			{
				// The first series, from the highest index down, that accepts the button-down
				// stops the search. Lower-index series and the base view are then not asked.
				for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
				{
					SeriesBaseRound series = m_listSmithLineSeries[i];
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series)) return true;
				}
			}

			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
		}

		protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
		{
			if (type == View2D.ObjectType.Series)
			{
				// Every series gets the button-up until one sets bExit. Once bExit is set, the
				// base view is skipped.
				for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
				{
					SeriesBaseRound series = m_listSmithLineSeries[i];
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
					if (bExit) return;
				}
			}

			base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
		}

		protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == View2D.ObjectType.Series)
			{
				int index;
				int count = m_listSmithLineSeries.Count;
				// Each series is notified with an Unknown position status. The first one that
				// leaves the Idle state becomes the moused object and ends the check. Series with
				// lower indexes are not notified after that.
				if (0 < count)
				{
					for (index = count - 1; 0 <= index; index--)
					{
						SeriesBaseRound series = m_listSmithLineSeries[index];
						series.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
						if (series.m_interactionState != UserInteractiveObject.InteractionState.Idle)
						{
							m_mousedObject.Item = series;
							return true;
						}
					}
				}
			}

			return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
		}
		#endregion

		#region Pan, zoom, auto-fit

		internal override ElvaRo.RenderingDefinitions.PointFloat FindClosestPoint(ElvaRo.RenderingDefinitions.PointFloat mousePos, SeriesBaseRound xSeries, out double distance)
		{
			SeriesBaseSmith series = xSeries as SeriesBaseSmith;

			// Any series that is not a SeriesBaseSmith, including null, is rejected here.
			if (series == null) throw new System.ArgumentException("Series cannot be null.");

			double minDist = Double.NaN;
			ElvaRo.RenderingDefinitions.PointFloat p = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);

			int count = series.m_aPoints.Length;
			// Parallel workers add a candidate only when it beats the running minimum they see.
			// For example, if points are visited in the order 5, 3, 4, the bag receives 5 and 3,
			// and the pass after the loop returns 3. The bag can hold several entries, which is
			// why the final selection is needed.
			var temp = new System.Collections.Concurrent.ConcurrentBag<Tuple<double, ElvaRo.RenderingDefinitions.PointFloat>>();
			ElvaRo.RenderingDefinitions.PointFloat screenTransformedMousePos = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
			bool clipInsideGraph = series.ClipInsideGraph;

			Action<int> calcClosestPointHandler = delegate (int n)
			{
				SmithSeriesPoint point = series.m_aPoints[n];
				bool proceed = true;
				PointFloat ucVal = series.m_axisSmith.ValueToUCValue(point);

				// With ClipInsideGraph set, only points whose UC value lies within 1 of (0,0) are
				// considered, because screenTransformedMousePos is never moved from the origin.
				if (clipInsideGraph) proceed = screenTransformedMousePos.DistanceTo(ucVal.ToRD()) < 1;

				if (proceed)
				{
					// The distance is measured in screen coordinates: UC value to coordinate,
					// without the flag that UCValueToCoord takes as its second argument.
					ElvaRo.RenderingDefinitions.PointFloat pOfsetted = series.m_axisSmith.m_View.UCValueToCoord(ucVal, false).ToRD();
					double xyDist = mousePos.DistanceTo(pOfsetted);

					if (double.IsNaN(minDist) || xyDist < minDist)
					{
						minDist = xyDist;
						temp.Add(new Tuple<double, ElvaRo.RenderingDefinitions.PointFloat>(xyDist, pOfsetted));
					}
				}
			};

			try
			{
				// Exceptions from the loop break into an attached debugger and are otherwise
				// dropped. Whatever candidates were gathered are still used.
				System.Threading.Tasks.Parallel.For(0, count, ElvaRo.SM.DefaultParallelOptions, calcClosestPointHandler);
			}
			catch (Exception)
			{
				Debugger.Break();
			}

			// The running minimum is reset so that the bag alone decides the result. With an empty
			// series, the returned point and the distance both stay NaN.
			minDist = Double.NaN;

			foreach (var tup in temp)
			{
				if (double.IsNaN(minDist) || tup.Item1 < minDist)
				{
					minDist = tup.Item1;
					p = tup.Item2;
				}
			}

			distance = minDist;
			return p;
		}

		/// <summary>
		/// Same search as FindClosestPoint, but it returns the point index and its real and
		/// imaginary values. It returns -1 with NaN outputs when no point qualifies, for example
		/// with an empty series.
		/// </summary>
		internal override int muehq(ElvaRo.RenderingDefinitions.PointFloat mousePos, SeriesBaseRound xSeries, out double distance, out double xVal, out double yVal)
		{
			xVal = Double.NaN;
			yVal = Double.NaN;
			distance = Double.NaN;

			SeriesBaseSmith series = xSeries as SeriesBaseSmith;

			if (series == null) throw new System.ArgumentException("Series cannot be null.");

			// double.MaxValue is used as the start value instead of NaN, so a single less-than
			// test covers the first candidate.
			double minDist = double.MaxValue;
			int count = series.m_aPoints.Length;
			var temp = new System.Collections.Concurrent.ConcurrentBag<Tuple<double, int>>();
			ElvaRo.RenderingDefinitions.PointFloat screenTransformedMousePos = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
			bool clipInsideGraph = series.ClipInsideGraph;

			Action<int> clolsIndexHandler = delegate (int n)
			{
				SmithSeriesPoint point = series.m_aPoints[n];
				bool proceed = true;
				// Applies the same clipping rule around (0,0) and the same screen-coordinate
				// distance as FindClosestPoint.
				PointFloat ucVal = series.m_axisSmith.ValueToUCValue(point);

				if (clipInsideGraph) proceed = screenTransformedMousePos.DistanceTo(ucVal.ToRD()) < 1;

				if (proceed)
				{
					ElvaRo.RenderingDefinitions.PointFloat pOfsetted = series.m_axisSmith.m_View.UCValueToCoord(ucVal, false).ToRD();
					double xyDist = mousePos.DistanceTo(pOfsetted);

					if (xyDist < minDist)
					{
						minDist = xyDist;
						temp.Add(new Tuple<double, int>(xyDist, n));
					}
				}
			};

			// Unlike FindClosestPoint, an exception from the parallel loop is not caught here
			// and reaches the caller.
			System.Threading.Tasks.Parallel.For(0, count, ElvaRo.SM.DefaultParallelOptions, clolsIndexHandler);

			minDist = double.MaxValue;
			int minPoint = -1;
			foreach (var tup in temp)
			{
				if (tup.Item1 < minDist)
				{
					minDist = tup.Item1;
					minPoint = tup.Item2;
				}
			}

			// A non-negative index means a candidate was found. Its real and imaginary values are
			// read back from the series point array.
			if (0 <= minPoint)
			{
				xVal = series.m_aPoints[minPoint].RealValue;
				yVal = series.m_aPoints[minPoint].ImgValue;
				distance = minDist;
			}
			else
			{
				distance = Double.NaN;
			}

			return minPoint;
		}

		#region GetSeriesEnum
		internal override System.Collections.IEnumerator GetLegedBoxObjectContainersIterator()
		{
			// Only the line series collection is enumerated for legend box contents.
			return new MultiListEnumerator(new System.Collections.IList[] { m_listSmithLineSeries }, false);
		}
		#endregion
		#region GetZoomPanOptions
		internal override ZoomPanOptionsRound GetZoomPanOptions()
		{
			return m_zoomPanOptions;
		}
		#endregion
		#endregion

		#region Calculation helpers
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();

			// The zoom pad area is the view minus the margins minus the zoom padding. For example,
			// with ViewSize.X 800, left and right margins of 50 and 20, and padding of 30 on each
			// side, the area has X = 80 and width = 800 - 20 - 50 - 30 - 30 = 670.
			m_rectZoomPadArea = new RectangleRD(
				(float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
				(float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
				(float)(ViewSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
				(float)(ViewSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom)
				);
		}

		protected override System.Windows.Thickness GetZoomPadding()
		{
			// Without options, a zero Thickness is returned, so callers get no padding.
			if (m_zoomPanOptions == null) return default(System.Windows.Thickness);

			return m_zoomPanOptions.m_ppZoomPadding;
		}
		#endregion

		#region DependencyProperty operations -----
		#region PointLineSeries
		#region Properties
		/// <summary>
		/// Gets or sets pan polar point line series list. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan polar point line series list. This is a dependency property.")]
		public PointLineSeriesSmithCollection PointLineSeries
		{
			get { return (PointLineSeriesSmithCollection)GetValue(PointLineSeriesProperty); }
			set { SetValue(PointLineSeriesProperty, value); }
		}
		/// <summary>
		/// Identifies the PointLineSeries dependency property.
		/// </summary>
		public static readonly DependencyProperty PointLineSeriesProperty =
			DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesSmithCollection),
				typeof(ViewSmithBase), new PropertyMetadata(null, new PropertyChangedCallback(PointLineSeriesPropertyChanged)));
		#endregion

		#region Eventhandlers
		internal static void PointLineSeriesPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ViewSmithBase _this = (ViewSmithBase)o;
			PointLineSeriesSmithCollection list = (PointLineSeriesSmithCollection)args.NewValue;
			// Reassigning the same non-null collection is ignored. A null value is replaced in the
			// field by an empty collection, while the dependency property itself stays null.
			if (_this.m_listSmithLineSeries == list && list != null)
				return;

			_this.m_listSmithLineSeries = list;

			if (_this.m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith item in _this.m_listSmithLineSeries)
				{
					item.SetSubNodeOwners(_this);
				}
			}
			else
				_this.m_listSmithLineSeries = new PointLineSeriesSmithCollection();

			_this.InvalidateChart(32u, null);
		}
		#endregion
		#endregion

		#region Markers
		#region Properties
		/// <summary>
		/// Gets or sets pan polar markers. This is a dependency property. 
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan polar markers. This is a dependency property. ")]
		public SmithEventMarkerCollection Markers
		{
			get { return (SmithEventMarkerCollection)GetValue(MarkersProperty); }
			set { SetValue(MarkersProperty, value); }
		}
		/// <summary>
		/// Identifies the EventMarkers dependency property.
		/// </summary>
		public static readonly DependencyProperty MarkersProperty =
			DependencyProperty.Register("Markers", typeof(SmithEventMarkerCollection),
				typeof(ViewSmithBase), new PropertyMetadata(null, new PropertyChangedCallback(MarkersPropertyChanged)));
		#endregion

		#region Eventhandlers
		/// <summary>
		/// Follows the same rules as the series callback. It also frees all series draw data before
		/// invalidating the chart.
		/// </summary>
		internal static void MarkersPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ViewSmithBase _this = (ViewSmithBase)o;
			SmithEventMarkerCollection list = (SmithEventMarkerCollection)args.NewValue;
			if (_this.m_listEventMarkers == list && list != null)
				return;

			_this.m_listEventMarkers = list;

			if (_this.m_listEventMarkers != null)
				foreach (SmithEventMarker item in _this.m_listEventMarkers)
				{
					item.SetSubNodeOwners(_this);
				}
			else
				_this.m_listEventMarkers = new SmithEventMarkerCollection();

			_this.FreeAllSeriesDrawData(false);
			_this.InvalidateChart(0u, null);
		}
		#endregion
		#endregion

		#region Annotations
		#region Properties
		/// <summary>
		/// Gets or sets pan annotations list. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan annotations list. This is a dependency property.")]
		public AnnotationSmithCollection Annotations
		{
			get { return (AnnotationSmithCollection)GetValue(AnnotationsProperty); }
			set { SetValue(AnnotationsProperty, value); }
		}
		/// <summary>
		/// Identifies the Annotations dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty =
			DependencyProperty.Register("Annotations", typeof(AnnotationSmithCollection),
				typeof(ViewSmithBase), new PropertyMetadata(null, new PropertyChangedCallback(AnnotationsPropertyChanged)));
		#endregion

		#region Eventhandlers
		internal static void AnnotationsPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ViewSmithBase _this = (ViewSmithBase)o;
			AnnotationSmithCollection list = (AnnotationSmithCollection)args.NewValue;
			// Follows the same rules for identity, ownership and null replacement as the series
			// and marker callbacks.
			if (_this.m_listAnnotations == list && list != null)
				return;

			_this.m_listAnnotations = list;

			if (_this.m_listAnnotations != null)
				foreach (AnnotationSmith item in _this.m_listAnnotations)
				{
					item.SetSubNodeOwners(_this);
				}
			else
				_this.m_listAnnotations = new AnnotationSmithCollection();

			_this.InvalidateChart(0u, null);
		}
		#endregion
		#endregion

		#region LegendBox
		#region Properties
		/// <summary>
		/// Gets or sets pan legend box. Shows description of series. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets pan legend box. Shows description of series. This is a dependency property.")]
		public ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.LegendBoxSmith LegendBox
		{
			get { return (LegendBoxSmith)GetValue(LegendBoxProperty); }
			set { SetValue(LegendBoxProperty, value); }
		}
		/// <summary>
		/// Identifies the LegendBox dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxProperty =
			DependencyProperty.Register("LegendBox", typeof(LegendBoxSmith),
				typeof(ViewSmithBase), new PropertyMetadata(null, new PropertyChangedCallback(ViewRoundBase.mtykd)));
		#endregion
		#endregion

		#region Zoom,pan
		#region Properties
		/// <summary>
		/// Gets or sets zoom, pan and auto-fit options. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
		public ZoomPanOptionsSmith ZoomPanOptions
		{
			get { return (ZoomPanOptionsSmith)GetValue(ZoomPanOptionsProperty); }
			set { SetValue(ZoomPanOptionsProperty, value); }
		}
		/// <summary>
		/// Identifies the ZoomPanOptions dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty =
			DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsSmith),
				typeof(ViewSmithBase), new PropertyMetadata(null, new PropertyChangedCallback(ZoomPanOptionsPropertyChanged)));
		#endregion

		#region Eventhandlers
		/// <summary>
		/// Accepts null, which disposes the current options through SetZoomPanOptions.
		/// </summary>
		internal static void ZoomPanOptionsPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			ViewSmithBase _this = (ViewSmithBase)o;
			_this.SetZoomPanOptions((ZoomPanOptionsSmith)args.NewValue);
		}
		#endregion
		#endregion
		#endregion

		#region Cloning ------
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
		}
		#endregion
	}
}
