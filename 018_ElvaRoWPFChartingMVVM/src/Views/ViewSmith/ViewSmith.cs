using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Canvas = System.Drawing.Graphics;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using View2D = ElvaRo.WPF.ChartingMVVM.Views.View2D;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	/// <summary>
	/// Smith diagram.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	public class ViewSmith : ViewSmithBase
	{
		#region Public Data

		/// <summary>
		/// The default smith diagram axis.
		/// Only one axis is supported in the Smith diagram.
		/// </summary>
		public static readonly DependencyProperty AxisProperty =
			DependencyProperty.Register(nameof(Axis), typeof(AxisSmith),
				typeof(ViewSmith), new PropertyMetadata(null, AxisChangedCallback));
		/// <summary>
		/// The default smith diagram zoom center location.
		/// </summary>
		public static readonly DependencyProperty ZoomCenterProperty =
			DependencyProperty.Register(nameof(ZoomCenter), typeof(PointSmith),
				typeof(ViewSmith), new PropertyMetadata(null, ZoomCenterChangedCallback));
		/// <summary>
		/// The data cursor dependency property.
		/// </summary>
		public static readonly DependencyProperty DataCursorProperty =
			ChartNode.RegisterDependencyProperty<DataCursorSmith, ViewSmith>(nameof(DataCursor), null,
			DataCursorChangedCallback, null, null);

		#endregion

		#region Data

		internal AxisSmith m_Axis;

		[NonSerialized]
		private PointSmith startingZoomCenterSmith;

		private bool m_bSettingZoomCenter;

		internal DataCursorSmith m_dataCursor;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a new instance of the Smith View.
		/// </summary>
		public ViewSmith() : base()
		{
		}

		/// <summary>
		/// Creates a new instance of the Smith View.
		/// </summary>
		/// <param name="owner"></param>
		public ViewSmith(LightningChart owner) : base(owner)
		{
		}

		protected override void Construct()
		{
			// The data cursor is allocated before base construction, which may call into
			// overridden members that read it.
			CreateDataCursor();
			base.Construct();
			// The starting zoom center is created with real part 50 and imaginary part 0 before
			// the axis exists; SetAllDefaults attaches it to this view later.
			startingZoomCenterSmith = new PointSmith(50, 0, this);
			SetCurrentValue(AxisProperty, new AxisSmith(this));
		}

		internal override void CreateDataCursor()
		{
			m_dataCursor = new DataCursorSmith(this);
			SetCurrentValue(DataCursorProperty, m_dataCursor);
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// This field is not serialized, so it is recreated after deserialization with the same
			// starting value as in Construct.
			startingZoomCenterSmith = new PointSmith(50, 0, this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Axis != null)
				{
					m_Axis.Dispose();
					m_Axis = null;
				}
				if (m_dataCursor != null)
					m_dataCursor.Dispose();
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(startingZoomCenterSmith);
			}
			startingZoomCenterSmith = null;
			m_Axis = null;
			m_dataCursor = null;
			base.Dispose(disposing);
		}
		#endregion

		internal override void FreeDrawData()
		{
			if(m_Axis != null)
			{
				m_Axis.FreeDrawData();
			}
		}

		// ViewBase's abstract FreeAxesDrawData: the Smith view frees its one axis.
		internal override void FreeAxesDrawData()
		{
			if (m_Axis != null)
			{
				m_Axis.FreeDrawData();
			}
		}

		internal override bool SetSubNodeOwners(IChartNodeInt parent)
		{
			LightningChart oldParentChart = m_chart;
			bool bRetVal = base.SetSubNodeOwners(parent);
			// True only when this call changed the parent chart; the view geometry is then
			// recomputed once the axis and zoom center have their defaults.
			bool bInstanceAttached = !ReferenceEquals(oldParentChart, m_chart);
			if (m_Axis != null)
			{
				bRetVal |= m_Axis.SetSubNodeOwners(this);
			}

			if (startingZoomCenterSmith != null)
			{
				bRetVal |= startingZoomCenterSmith.SetSubNodeOwners(this);
			}

			if (bInstanceAttached) HandleViewChanged();
			return bRetVal;
		}

		internal override void ChildPropertyChanged(object sender, object source, uint changeFlags, string info)
		{

			if (sender == m_Axis)
			{
				// A bounds (1024) or Z (524288) change on the axis is handled here by refreshing the zoom center,
				// so the Z flag is cleared before it is passed on.
				if(((changeFlags & 1024u) != 0) || ((changeFlags & 524288u) != 0))
				{
					changeFlags &= ~524288u;
				}
				// Any axis change can alter the reference value or scale, so the public zoom
				// center is recomputed from the unit-circle center.
				UpdateZoomCenterValues(startingZoomCenterSmith, m_pucZoomCenter);
			}

			if (source == startingZoomCenterSmith)
			{
				// Changes to the zoom center point made by this view itself are ignored here; only
				// outside edits are pushed to the base zoom center, with full drawing suspended so
				// it redraws once.
				if (!m_bSettingZoomCenter)
				{
					m_chart.BeginUpdateChange();
					SetZoomCenterStarting(startingZoomCenterSmith);
					m_chart.EndUpdateChange(true);
				}
			}

			base.ChildPropertyChanged(sender, source, changeFlags, info);
		}

		protected override double CalcRadius(double zoomFactor)
		{
			if (m_Axis == null)
				return 0;
			ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteFormatDebug(StringTable.Get(61537), m_fDiameterNaturalPx, CalcRadius(zoomFactor, m_Axis), zoomFactor);
			return CalcRadius(zoomFactor, m_Axis);
		}

		protected override void HandleViewChanged()
		{
			if (m_Axis != null)
			{
				AxisSmith axis = m_Axis;
				// The natural diameter scaled by the current zoom; the axis derives the graph
				// diameter from it, e.g. 400 px at zoom 1.5 gives 600 px.
				double diameterPx = m_fDiameterNaturalPx * m_dZoomScale;
				double graphDiameter = axis.ApplyMinMaxMargin(diameterPx);
				mtyiv = graphDiameter;
				mtyiw = (float)(mtyiv / 2);
				axis.m_dGridDiameterMax = graphDiameter;
				// An infinite diameter would make every coordinate mapping meaningless, so it is
				// rejected before it reaches layout.
				if (double.IsInfinity(mtyiv))
					throw new ArgumentException(StringTable.Get(61835));
				mtyiu = diameterPx;
				// Squared outer radius, kept for distance tests without a square root; 600 px
				// gives 300² = 90000.
				m_dOuterRadSq = Math.Pow(mtyiu / 2, 2);
				m_Axis.m_bIsAxisDirty = m_Axis.m_bDiamAxisLineVisible;
				m_Axis.m_bIsAngularGridDirty = true;
				m_bContentMaskDirty = true;
			}

			base.HandleViewChanged();
			mueho();

			if (m_Axis != null)
			{
				// The axis center can only be set after UpdateViewLayout has placed the plot
				// center.
				m_Axis.PointCenter = DrawingCenter;
			}

			if (m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
				{
					// Series points are cached in pixel space and go stale with any change of
					// diameter or center.
					series.invalidateDrawData();
				}
			}
		}

		protected override void UserDeviceCheckStarting()
		{
			// Hover state is cleared before each input check; this assumes an axis is present.
			m_Axis.m_mouseOverState = AxisRoundBase.MouseOverState.Free;
			base.UserDeviceCheckStarting();
		}

		public void Zoom(PointSmith corner1, PointSmith corner2)
		{
			if (m_Axis == null)
				return;

			//! Convert both corners to coordinates.
			PointFloat coord1 = m_Axis.ValueToCoord(corner1, false);
			PointFloat coord2 = m_Axis.ValueToCoord(corner2, false);

			RectangleXYF graphDataView = new RectangleXYF(coord1.X, coord1.Y, coord2.X - coord1.X, coord2.Y - coord1.Y);
			// Corners from a drag rarely match the circular plot's aspect ratio, so the rectangle
			// is corrected before it is applied.
			FixAspectRatio(ref graphDataView, true);
			mtyjo(graphDataView);
		}

		/// <summary>
		/// Gets the left top and right bottom corners of the current view in smith units.
		/// </summary>
		/// <param name="leftTopCorner">Left top corner.</param>
		/// <param name="rightBottomCorner">Right bottom corner.</param>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
		{
			// Pixel (0,0) and the draw size give the corners of the visible area; these methods
			// assume an axis is present.
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
			rightBottomCorner = m_Axis.CoordToValue(ViewSize.ToChart(), false);
		}
		/// <summary>
		/// Gets left top, right top, right bottom, left bottom corners of current view in smith units.
		/// </summary>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
		{
			PointFloat dsize = ViewSize.ToChart();
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
			rightTopCorner = m_Axis.CoordToValue(new PointFloat(dsize.X, 0), false);
			rightBottomCorner = m_Axis.CoordToValue(dsize, false);
			leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, dsize.Y), false);
		}
		#region ZoomCenter Default Property (prt:7)

		/// <summary>
		/// This function contains logic that handles value changing of default starting smith zoom center.
		/// </summary>
		/// <param name="newCenter">New point smith value.</param>
		private void SetZoomCenterSmith(PointSmith newCenter)
		{
			// Setting the same instance again does nothing, which also keeps the write-back in
			// UpdateZoomCenterValues from recursing.
			if (!ReferenceEquals(newCenter, startingZoomCenterSmith))
			{
				if(m_Axis == null)
					throw new ArgumentException(StringTable.Get(61950));

				if(newCenter == null)
				{
					// A null center falls back to the axis reference value on the real axis with
					// no imaginary part.
					newCenter = new PointSmith(m_Axis.m_dRefValue, 0, null);
				}

				// A point still in its default state takes the current center values instead of
				// moving the view.
				if (newCenter.m_bDefaultState)
				{
					newCenter.Init(startingZoomCenterSmith.RealValue, startingZoomCenterSmith.ImgValue);
				}
				else
				{
					SetZoomCenterStarting(newCenter);
				}
				newCenter.SetSubNodeOwners(this);
				startingZoomCenterSmith = newCenter;
			}
		}

		/// <summary>
		/// This function is used to update the default zoom center parameter.
		/// </summary>
		/// <param name="center">Value that will be set to startingZoomCenter default property.</param>
        private bool SetZoomCenterStarting(PointSmith center)
        {
            if(m_Axis == null)
                throw new ArgumentException(StringTable.Get(61711));

            //! Notice that startingZoomCenterSmith is in refValue = 0 space
            //! while center is in refValue = 50 space.
            //!NOTE: Use refValue = 0 space.
            PointSmith pts = new PointSmith(center);
            // The copy is converted so the axis reference value is applied before mapping to the
            // unit circle; skipping this maps the center to the wrong unit-circle point whenever
            // the reference value is not the one the unit space assumes.
            pts.Normalize_Internal(m_Axis.m_dRefValue); //!This is extremely important.

            //! Map point to unit circle.
            PointUnitCircle puc = new PointUnitCircle(m_Axis.NormValueToUCValue(pts));

            // The flag makes ZoomCenterChanged and xNotifyPropChange skip their write-back while
            // the base class moves the center, so the update does not loop back into itself.
            m_bSettingZoomCenter = true;
            bool bResult = base.SetZoomCenter(puc, true);
            m_bSettingZoomCenter = false;

            if(!bResult)
            {
                // When the base class rejects the new center, the caller's point is overwritten
                // with the current unit-circle center so it shows the center that is actually in
                // effect.
                UpdateZoomCenterValues(center, m_pucZoomCenter);
            }
            return bResult;
        }

		protected override void ZoomCenterChanged()
		{
			base.ZoomCenterChanged();
			if (m_Axis == null)
				return;

			if (m_bSettingZoomCenter)
			{
				return;
			}
			//! Form center in the smith pts space.
			UpdateZoomCenterValues(startingZoomCenterSmith, m_pucZoomCenter);
		}

		private void UpdateZoomCenterValues(PointSmith center, PointUnitCircle unitCenter)
		{
			if(m_Axis == null)
				throw new ArgumentException(StringTable.Get(60952));
			//! Convert puc zoom center to point smith.
			PointSmith val = m_Axis.anfgx(unitCenter.ToPointFloat_Internal().ToChart());
            // Inverse of the conversion in SetZoomCenterStarting: the unit-circle value is moved
            // back into the axis reference space before it is written to the public zoom center.
            val.Denormalize_Internal(m_Axis.m_dRefValue); //!This is extremely important.

            //! If point is not identical to the starting zoom center we assign the new
            //! point coordinate to the default smith starting zoom center property.
            if (!ReferenceEquals(val, center))
            {
                center.Init(val.RealValue, val.ImgValue);
            }
        }

        #endregion


        #region Annotation (prt:3)


		#endregion

		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}


		internal void xConnectIndicator(DataCursorSmith dataCursor)
		{
			// A different cursor replaces the old one, which is disposed; the same instance is
			// kept.
			if (m_dataCursor != null && !ReferenceEquals(m_dataCursor, dataCursor))
			{
				m_dataCursor.Dispose();
			}
			m_dataCursor = dataCursor;
			if (m_dataCursor != null)
			{
				m_dataCursor.SetSubNodeOwners(this);
			}
		}

		internal override DataCursor.DataCursor GetDataCursor()
		{
			return m_dataCursor;
		}

		protected override Freezable CreateInstanceCore()
		{
			return new ViewSmith();
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets pan Smith axis. This is a dependency property.
		/// </summary>
		[Category("Chart"), Description("Gets or sets pan Smith axis. This is a dependency property..")]
		public AxisSmith Axis
		{
			get
			{
				return (AxisSmith)GetValue(AxisProperty);
			}
			set
			{
				SetValue(AxisProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets center coordinates of a view. This is a dependency property.
		/// </summary>
		[Category("Chart"), Description("View center coordinates")]
		public PointSmith ZoomCenter
		{
			get
			{
				return (PointSmith)GetValue(ZoomCenterProperty);
			}
			set
			{
				SetValue(ZoomCenterProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the data cursor. This is a dependency property.
		/// </summary>
		[Description("Axis value indicator length. This is a dependency property.")]
		public DataCursorSmith DataCursor
		{
			get
			{
				return (DataCursorSmith)GetValue(DataCursorProperty);
			}
			set
			{
				SetValue(DataCursorProperty, value);
			}
		}
		#endregion
		#region Dependency Properties

		internal static void DataCursorChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewSmith view = (ViewSmith) sender;
			if (!ReferenceEquals(e.NewValue, e.OldValue))
			{
				view.m_dataCursor = (DataCursorSmith)e.NewValue;
				view.ChildPropertyChanged(view, view, 1024u, null);
			}
		}

		internal static void AxisChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewSmith view = (ViewSmith)sender;
			AxisSmith newValue = (AxisSmith)e.NewValue;

			// Assigning the current axis again is ignored, so it is not disposed while still in
			// use.
			if(ReferenceEquals(view.m_Axis, newValue) && view.m_Axis != null)
			{
				return;
			}
			if(view.m_Axis != null)
			{ view.m_Axis.Dispose(); }

			if(newValue != null)
			{ newValue.SetSubNodeOwners(view); }
			else { newValue = new AxisSmith(view); }

			view.m_Axis = newValue;
			
			view.FreeDrawData();
			view.InvalidateChart(0, null);
		}

		private static void ZoomCenterChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as ViewSmith).SetZoomCenterSmith(e.NewValue as PointSmith);
		}
		#endregion

		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the BeforePanning event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

		[field: NonSerialized]
		[Category("Chart"), Description("Panning is about to start.")]
		public event BeforePanningEventHandler BeforePanning;
		/// <summary>
		/// The delegate to use for handlers that receive the Panned event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);
		[field: NonSerialized]
		[Category("Chart"), Description("Panning has ended.")]
		public event PannedEventHandler Panned;
		#endregion

		protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase axis = m_Axis;
				// The axis is skipped when it already handled the move in this pass.
				if (!ReferenceEquals(axis, mibHandled))
                {
                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
                        return true;
                }
            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
        }

        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase axis = m_Axis;
                // The axis also takes input when it is hidden but neither its diameter line nor
                // its angular circle is shown.
                if (axis.m_bVisible || (!axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible))
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis)) return true;
                }
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
        }

		protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == View2D.ObjectType.Axis)
            {
                AxisSmithBase axis = m_Axis;
                if (axis.m_bVisible || (!axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible))
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, axis);
                    if (bExit) return;
                }
            }

            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
        }

        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            // Base objects get the click first; the axis is only asked when nothing else took it.
            if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front)) return true;
            if (type == View2D.ObjectType.Axis)
            {
                m_Axis.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                if (m_Axis.m_interactionState != AxisBase.InteractionState.Idle)
                {
                    // The axis captures the device while a legend-box interaction is in progress.
                    m_mousedObject.Item = m_Axis;
                    return true;
                }
            }

            return false;
        }

		protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
		{
			// The event is raised only with a handler and an axis; otherwise panning is never
			// cancelled.
			bool bIntervene = (BeforePanning != null && m_Axis != null);
			if (bIntervene)
			{
				PointSmith tempNewCenter = m_Axis.anfgx(newCenter.ToPointFloat_Internal().ToChart());
				tempNewCenter.Denormalize_Internal(m_Axis.m_dRefValue);

				BeforePanningSmithEventArgs args = new BeforePanningSmithEventArgs();
				args.Cancel = false;
				args.NewValue = tempNewCenter;
				// The old value is the live zoom center instance, not a copy.
				args.OldValue = startingZoomCenterSmith;

				BeforePanning(this, args);
				return args.Cancel;
			}
			else
				return false;
		}

		protected override bool FirePannedEvent(PointUnitCircle oldCenter)
		{
			bool bIntervene = (Panned != null && m_Axis != null);
			if (bIntervene)
			{
				PointSmith tempOldCenter = m_Axis.anfgx(oldCenter.ToPointFloat_Internal().ToChart());
				tempOldCenter.Denormalize_Internal(m_Axis.m_dRefValue);

				PannedSmithEventArgs args = new PannedSmithEventArgs();
				args.CancelRendering = false;
				// By the time Panned fires, the zoom center already holds the new position.
				args.NewValue = startingZoomCenterSmith;
				args.OldValue = tempOldCenter;
				
				Panned(this, args);
				return args.CancelRendering;
			}
			else
				return false;
		}

		protected override RectangleXYF GetDataBounds()
		{
			PointFloat min, max;
			max = default(PointFloat);
			min = max;
			PointFloat dataPoint;

			bool bFirst = true;

			PointFloat zoomCenter = DrawingCenter.ToChart();
			// Squared plot radius, compared with squared distances so points outside the circle
			// can be skipped without a square root.
			double radSquare = Math.Pow(mtyiv / 2, 2);
			//! Calculate the new bounds.
			foreach (PointLineSeriesSmith serie in m_listSmithLineSeries)
			{
				if (serie.IncludeInAutoFit)
				{
					foreach (SmithSeriesPoint t in serie.Points)
					{
						dataPoint = ((AxisRoundBase)m_Axis).ValueToCoord(t, false);

						// Points of clipped series that fall outside the plot circle do not widen
						// the bounds.
						if (serie.ClipInsideGraph && ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.DistanceSquared(dataPoint, zoomCenter.RDConv()) > radSquare)
							continue;

						if (bFirst)
						{
							bFirst = false;
							min = max = dataPoint;
						}
						else
						{
							if (dataPoint.X < min.X) min.X = dataPoint.X;
							if (dataPoint.Y < min.Y) min.Y = dataPoint.Y;
							if (dataPoint.X > max.X) max.X = dataPoint.X;
							if (dataPoint.Y > max.Y) max.Y = dataPoint.Y;
						}
					}
				}
			}

			// With no included points the bounds stay an empty rectangle at the default point.
			PointFloat size = (max.RDConv() - min.RDConv()).ToChart();
			RectangleXYF bounds = new RectangleXYF(min.X, min.Y, size.X, size.Y);

			return bounds;
		}
		// The Smith legend layout, under the name the chart's Smith pass calls (LightningChart.RoundViewDrawing :360
		// `m_viewSmith.DrawImgBuffers(amxbu, amxcp)`). The layout members are as in View3D.CameraAndLayout anazk (row height amzlh, row
		// count amzlg, column width amzlj, column count amzli, position and size amvmf/amzlc/amzld/amzle, bounds amzlf, item
		// text height amzlk, series title font amzlx); the result is handed to the pass in its LegendBoxLayoutContext, and
		// LegendBoxLayoutUtils.UpdateMouseActivePosition places the box.
		internal LegendBoxLayoutContext DrawImgBuffers(float dpiCoeff, LightningChart.TextMeasureHandler measureString)
		{
			LightningChart chart = m_owner as LightningChart;
			if (chart == null)
			{
				return null;
			}

			var lb = m_legendBox;
			var series = GetAllSeries();
			var list = new System.Collections.Generic.List<string>();

			int maxHTitle = 0;
			// Collect dimension info from titles (series/trace/indicator or surface title).
			foreach (var title in series)
			{
				if (title.IsDisposed || !title.m_bShowInLegendBox)
				{
					continue;
				}

				int h = LegendBoxRenderingSpecsBase.TextHeight(
					m_legendBox.m_fontSeriesTitle, measureString, title.m_title.m_strTitleText);
				if (maxHTitle < h)
					maxHTitle = h;

				list.Add(title.m_title.m_strTitleText);
			}

			var rs = new LegendBoxRenderingSpecsBase(m_legendBox, measureString, dpiCoeff, maxHTitle);

			if (lb.m_layout == LegendBoxLayout.Horizontal
				|| lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				int col = 0;
				foreach (string item in list)
				{
					col++;

					UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lb, rs, item);
				}

				rs.amzlj = (int)rs.fSeriesLBWidth + 4;
				rs.amzli = col;
				rs.amzlg = 1;

				if (rs.amzlj * col > chart.m_iClientSizeW
					&& lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// When the columns overflow the client width, rows = ceil(total width / client
					// width), capped at the item count.
					rs.amzlg = (int)Math.Ceiling(rs.amzlj * (float)col / chart.m_iClientSizeW);
					if (rs.amzlg > col)
						rs.amzlg = col;
					rs.amzli = (int)Math.Floor(col / (float)rs.amzlg);

					if (0 < rs.amzli)
					{
						while (rs.amzli * rs.amzlg < col)
							rs.amzlg++;
					}
				}
			}
			else if (
				lb.m_layout == LegendBoxLayout.Vertical
				|| lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				int rows = 0;
				foreach (string item in list)
				{
					UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lb, rs, item);
					rows += rs.amzlh;
				}
				const int margin = 0;
				int bottom = rows + margin;

				rs.amzlj = (int)rs.fSeriesLBWidth + 4;
				rs.amzli = 1;
				rs.amzlg = (int)(bottom / (float)rs.amzlh);
				if (bottom > chart.m_iClientSizeH
					&& lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					// When the stacked rows are taller than the client height, columns =
					// ceil(total height / client height).
					rs.amzli = (int)Math.Ceiling(bottom / (float)chart.m_iClientSizeH);
					rs.amzlg = (int)(bottom / (float)rs.amzli / rs.amzlh);
					if (0 < rs.amzlg)
					{
						while (rs.amzli * rs.amzlg < bottom / rs.amzlh)
							rs.amzli++;
					}
				}
			}

			LegendBoxLayoutUtils.UpdateMouseActivePosition(
				chart,
				lb,
				rs.amzlj, rs.amzli, rs.amzlh, rs.amzlg,
				out rs.amvmf, out rs.amzlc, out rs.amzld, out rs.amzle, rs.amzlf);

			LegendBoxLayoutContext context = new LegendBoxLayoutContext(lb, measureString, dpiCoeff, maxHTitle);
			context.m_position = rs.amvmf;
			context.m_size = rs.amzlc;
			context.m_borderStyle = rs.amzld;
			context.m_borderWidth = rs.amzle;
			context.m_dpiScale = rs.amzlf;
			context.m_nRowCount = rs.amzlg;
			context.m_nCellHeight = rs.amzlh;
			context.m_nColumnCount = rs.amzli;
			context.m_nCellWidth = rs.amzlj;
			context.m_nMarkSize = rs.amzlk;
			context.m_textStyle = rs.amzlx;
			return context;
		}
	}
}
