using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	/// <summary>
	/// ViewPolar holds 0...N polar axis, point-line series, series states, labels, ... 
	/// and defines the knowledge how to combine data.
	/// </summary>
	[Serializable]
	public class ViewPolar : ViewPolarBase
	{
		/// <summary>
		/// Number of axes at the last structure check.
		/// </summary>
		[NonSerialized]
		protected int m_iAxisCount;

		/// <summary>
		/// Data cursor of this view.
		/// </summary>
		internal DataCursorPolar m_dataCursor;

		/// <summary>
		/// Polar axes of this view.
		/// </summary>
		internal AxisPolarCollection m_listAxesPolar;

		/// <summary>
		/// Whether the axis origins are placed automatically.
		/// </summary>
		internal bool m_bAxisAutoPlacement = true;

		/// <summary>
		/// Gets or sets pan polar axis list.
		/// This is a dependency property..
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets pan polar axis list. This is a dependency property..")]
		public AxisPolarCollection Axes
		{
			get
			{
				return (AxisPolarCollection)GetValue(AxesProperty);
			}
			set
			{
				SetValue(AxesProperty, value);
			}
		}

		/// <summary>
		/// Handles Axes-property changes and does the required analysis and repairs.
		/// </summary>
		/// <param name="dpo">DependencyObject - object, where the dependency property exists.</param>
		/// <param name="dpcea">PropertyChangeEventArgs.</param>
		internal static void OnAxesChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs dpcea)
		{
			ViewPolar mibThis = dpo as ViewPolar;
			AxisPolarCollection axisNew = dpcea.NewValue as AxisPolarCollection;
			AxisPolarCollection axisOld = dpcea.OldValue as AxisPolarCollection;

			// Reassigning the same collection does nothing. Otherwise the old collection is
			// detached from this view before the new one is attached, so no axis keeps two owners.
			if (axisOld != axisNew)
			{
				mibThis.m_listAxesPolar = axisNew;
				if (axisOld != null)
				{
					axisOld.mtugn.Target = null;
					axisOld.muegp();
				}
				if (axisNew != null)
				{
					axisNew.mtugn.Target = mibThis;
					axisNew.muego();
					foreach (AxisPolar axis in axisNew)
					{
						// Each axis already in the new collection is told its new owner. Axes
						// added later are attached by the collection itself.
						axis.muegn(mibThis);
					}
				}

				// Cached axis and sector draw data belongs to the previous axes, so it is freed
				// and a full change is reported.
				mibThis.mtvef();
				mibThis.mtvhe(0u, null);
			}
		}

		/// <summary>
		/// Identifies the Axes dependency property.
		/// </summary>
		public static readonly DependencyProperty AxesProperty = DependencyProperty.Register(jjkxj.mudtt(48484), typeof(AxisPolarCollection), typeof(ViewPolar),
			new PropertyMetadata((AxisPolarCollection)null, new PropertyChangedCallback(OnAxesChanged)));

		/// <summary>
		/// Handles AxisAutoPlacement-property changes.
		/// </summary>
		/// <param name="dpo">DependencyObject - object, where the dependency property exists.</param>
		/// <param name="dpcea">PropertyChangeEventArgs.</param>
		internal static void OnAxisAutoPlacementChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs dpcea)
		{
			ViewPolar polarBase = (ViewPolar)dpo;
			bool bAxisAutoPlacementNew = (bool)dpcea.NewValue;
			// The setter and the callback both compare, so a repeated value does not re-place the
			// origins or trigger a redraw.
			if (polarBase.m_bAxisAutoPlacement == bAxisAutoPlacementNew)
			{
				return;
			}
			polarBase.m_bAxisAutoPlacement = bAxisAutoPlacementNew;
			// Switching auto placement on spreads the origins evenly. Switching it off resets
			// every origin to 0.
			polarBase.PlaceAxisOrigins();
			polarBase.muegl(polarBase, polarBase, 1024u, null);

		}

		/// <summary>
		/// Gets or sets polar pan axis auto placement bool value.
		/// This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Axis Auto Placement dependency property.")]
		public bool AxisAutoPlacement
		{
			get
			{
				return (bool)GetValue(AxisAutoPlacementProperty);
			}
			set
			{
				SetValue(AxisAutoPlacementProperty, value);
			}
		}

		/// <summary>
		/// Enables axis auto placement, axis origin changes, if the current placement is inappropriate in sn N axis configuration.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisAutoPlacementProperty =
			DependencyProperty.Register(jjkxj.mudtt(48457), typeof(bool), typeof(ViewPolar),
			new PropertyMetadata(true, new PropertyChangedCallback(OnAxisAutoPlacementChanged)));

		/// <summary>
		/// Gets or sets the polar data cursor.
		/// This is a dependency property.
		/// </summary>
		[System.ComponentModel.Description("Axis value indicator length. This is a dependency property.")]
		public DataCursorPolar DataCursor
		{
			get
			{
				return (DataCursorPolar)this.GetValue(DataCursorProperty);
			}
			set
			{ this.SetValue(DataCursorProperty, value); }
		}

		/// <summary>
		/// Handles DataCursorProperty changes.
		/// </summary>
		/// <param name="dpo">DependencyObject - object, where the dependency property exists.</param>
		/// <param name="dpcea">PropertyChangedEventArgs.</param>
		internal static void OnDataCursorChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs dpcea)
		{
			ViewPolar mibThis = (ViewPolar)dpo;

			if (dpcea.NewValue != dpcea.OldValue)
			{
				mibThis.m_dataCursor = (DataCursorPolar)dpcea.NewValue;
				mibThis.muegl(mibThis, mibThis, 1024u, null);
			}
		}

		/// <summary>
		/// Identifies the DataCursor dependency property.
		/// </summary>
		public static readonly DependencyProperty DataCursorProperty =
			ChartNode.RegisterDependencyProperty<DataCursorPolar, ViewPolar>(jjkxj.mudtt(48475), null, new PropertyChangedCallback(OnDataCursorChanged), null, null);


		/// <summary>
		/// Constructor.
		/// </summary>
		public ViewPolar()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">LightningChart, the owner of this ViewPolar object.</param>
		public ViewPolar(LightningChart owner)
			: base(owner)
		{
		}

		#region Construction
		/// <summary>
		/// Constructs a polar view.
		/// </summary>
		protected override void Construct()
		{
			// The axes must exist before base.Construct, which may trigger layout code that reads
			// m_listAxesPolar.
			Axes = new AxisPolarCollection();
			muehd();
			base.Construct();
		}

		/// <summary>
		/// Constructs the data cursor.
		/// </summary>
		internal override void muehd()
		{
			m_dataCursor = new DataCursorPolar(this);
			// SetCurrentValue is used so a later binding or style on DataCursor is not overridden
			// by a local value.
			SetCurrentValue(DataCursorProperty, m_dataCursor);
		}

		
		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				if (m_listAxesPolar != null)
				{
					jjkrh.mttjq<AxisPolar>((ChildObjectCollection<AxisPolar>)m_listAxesPolar);
				}

				if (m_dataCursor != null)
				{
					m_dataCursor.Dispose(); m_dataCursor = null;
				}
			}

			// The fields are cleared even when not disposing, so a finalizer pass drops the
			// references without touching managed objects.
			m_listAxesPolar = null;
			m_dataCursor = null;
			// When disposing, m_dataCursor is already null here, so this call has no effect.
			SetDataCursorEnabled(bDisposing);
			base.Dispose(bDisposing);
		}

		/// <summary>
		/// Can be called when axis or something else of this view has changed.
		/// </summary>
		/// <returns></returns>
		internal override bool muegn(IChartNodeInt icpSender)
		{
			bool bNeedsRefreshParents = base.muegn(icpSender);

			if (m_listAxesPolar != null) foreach (AxisPolar axis in m_listAxesPolar)
				{
					bNeedsRefreshParents |= axis.muegn(this);
				}

			// Check if the number of axes in 
			// the list has changed.
			if ((m_listAxesPolar != null) && (m_listAxesPolar.Count != m_iAxisCount))
			{
				bNeedsRefreshParents |= HandleAxesStructureChanged();
			}

			return bNeedsRefreshParents;
		}

		/// <summary>
		/// Iterates the axis collection and sets the angle origin of each axis.
		/// With auto placement, the origins are spread evenly around the circle.
		/// </summary>
		private void PlaceAxisOrigins()
		{
			// Origins start at 0 and advance by -dDeltaRot, so with auto placement each axis sits
			// 2π/N radians after the previous one. Example: 4 axes give origins 0, π/2, π, 3π/2.
			// With auto placement off, dDeltaRot stays 0 and every axis origin is set to 0.
			double dPositionVal = 0.0;
			double dDeltaRot = 0.0;
			if (m_bAxisAutoPlacement)
			{
				// Divides by the axis count, so the list must be non-null and non-empty here.
				// EnsureAxes guarantees at least one axis before calling; with zero axes the
				// division gives infinity.
				dDeltaRot = -2d * Math.PI / m_listAxesPolar.Count;
			}

			foreach (AxisPolar axis in m_listAxesPolar)
			{
				axis.mucxx = dPositionVal;
				dPositionVal -= dDeltaRot;
			}
		}
		#endregion

		#region Change handling
		/// <summary>
		/// Passes the notification to the base class.
		/// </summary>
		internal override void muegl(object mibMySource, object mibHandled, uint dwType, string strParam)
		{
			base.muegl(mibMySource, mibHandled, dwType, strParam);
		}

		/// <summary>
		/// Returns the data cursor if any, else null.
		/// </summary>
		/// <returns></returns>
		internal override DataCursor.DataCursor muehh()
		{
			return m_dataCursor;
		}

		/// <summary>
		/// Makes sure that at least one axis exists and places the axis origins.
		/// </summary>
		private void EnsureAxes()
		{
			// The view always keeps at least one axis. An empty or missing collection is replaced
			// by a new one holding a single default axis.
			if ((m_listAxesPolar == null) || (m_listAxesPolar.Count == 0))
			{
				m_listAxesPolar = new AxisPolarCollection();
				// The field is assigned before SetCurrentValue. OnAxesChanged then sees the same
				// collection and attaches it.
				SetCurrentValue(AxesProperty, m_listAxesPolar);

				AxisPolar axisPolar = new AxisPolar(this);
				m_listAxesPolar.Add(axisPolar);
			}

			m_iAxisCount = m_listAxesPolar.Count;
			PlaceAxisOrigins();
		}

		/// <summary>
		/// Invalidates all the draw data, causing the redraw process to repair the data lists.
		/// </summary>
		/// <param name="creatingDeviceOrDisposing">Specifies if method is called from a handling method for CreatingDevice or CoreObjectDisposing events.
		/// <para>If true, the call is from a <see cref="ElvaRo.DirectXEngine.DeviceMock.CreatingDevice"/> or <see cref="ElvaRo.DirectXEngine.DeviceMock.CoreObjectDisposing"/> event.</para>
		/// </param>
		public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
		{
			base.FreeMarkersDrawData(creatingDeviceOrDisposing);
		}

		/// <summary>
		/// Can be called in order to invalidate data in the ViewPolar object.
		/// </summary>
		/// <returns></returns>
		internal override bool mtzeg()
		{
			bool bRefreshParent = false;

			if (m_listAxesPolar != null)
			{
				// A count change detected during invalidation also forces a parent refresh, even
				// if HandleAxesStructureChanged reports no difference.
				if (m_iAxisCount != m_listAxesPolar.Count)
				{
					bRefreshParent = true;
					HandleAxesStructureChanged();
				}
			}

			if (base.mtzeg())
			{
				bRefreshParent = true;
			}

			if (mtqcj != null) mtqcj.mtver();
			return bRefreshParent;
		}

		/// <summary>
		/// The one and only function to handle all structure changes concerning axes.
		/// </summary>
		/// <returns></returns>
		private bool HandleAxesStructureChanged()
		{
			if (mtqcj != null) mtqcj.mtver();
			mtvef();

			if ((m_legendBox != null) && m_legendBox.m_bVisible)
			{
				muehf();
			}

			// Compared before m_iAxisCount is updated. Callers that already changed the count
			// receive true.
			bool bIsEqual = (m_iAxisCount == m_listAxesPolar.Count);
			m_iAxisCount = m_listAxesPolar.Count;
			PlaceAxisOrigins();
			// Axis diameters depend on the axis count and the label sizes, so the layout is
			// recomputed after the origins are placed.
			HandleViewChanged();
			return (!bIsEqual);
		}

		/// <summary>
		/// Frees draw data of all axes.
		/// </summary>
		internal override void mtvef()
		{
			if (m_listAxesPolar != null)
			{
				foreach (AxisPolar axis in m_listAxesPolar)
				{
					axis.FreeDrawData();
				}
			}

			if (m_listSectors != null)
			{
				foreach (Sector sector in m_listSectors)
				{
					sector.mtuov();
				}
			}
		}
		#endregion

		#region Button down

		/// <summary>
		/// Frees draw data, when an axis changes its state. Invalidate every drawable
		/// belonging to this axis, but others are not effected.
		/// </summary>
		/// <param name="mibAxis">AxisPolar.</param>
		private void FreeAxisDrawData(AxisPolar mibAxis)
		{
			if (m_listAnnotations != null)
			{
				foreach (Annotations.AnnotationPolar annotation in m_listAnnotations)
				{
					// Only items bound to this axis are invalidated. Items on other axes keep
					// their cached draw data.
					if (annotation.mtwmx == (RoundAxisBase)mibAxis)
					{
						annotation.FreeDrawData(jjkru.mtrbe);
					}
				}
			}

			List<RoundItemBase> listEventItems = mtyon();
			if (listEventItems != null)
			{
				foreach (RoundItemBase item in listEventItems)
				{
					if (item.mtwmx == (RoundAxisBase)mibAxis)
					{
						item.FreeDrawData(false);
					}
				}
			}

			if (m_listSectors != null)
			{
				foreach (Sector sector in m_listSectors)
				{
					if (sector.mtwmx == (RoundAxisBase)mibAxis)
					{
						sector.mtuov();
					}
				}
			}

			if (m_dataCursor != null)
			{
				m_dataCursor.FreeDrawData(mtxnh);
			}

			// The data cursor is enabled only when the full-recalc mode is active.
			SetDataCursorEnabled(mtxnh == jjkru.mttnq);
		}

		/// <summary>
		/// Checks button down events for polar axis and series.
		/// </summary>
		/// <param name="eventArguments">Device position.</param>
		/// <param name="bIsOutsideGraphArea">Is device position outside of graph area.</param>
		/// <returns></returns>
		protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea, bool front = true)
		{
			if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
			{
				return true;
			}

			switch (type)
			{
				case View2D.ObjectType.Axis:
					// Iterates backwards because later axes are drawn on top, so the topmost hit
					// wins.
					for (int iIndex = m_listAxesPolar.Count - 1; iIndex >= 0; iIndex--)
					// reverse order to check front axes first
					{
						AxisPolar axis = m_listAxesPolar[iIndex];
						if (axis.m_bVisible)
						{
							// An axis whose line and circle are both hidden has nothing to click,
							// so it is skipped even when visible.
							if (axis.m_bDiamAxisLineVisible || axis.m_bAngularAxisCircleVisible)
							{
								if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))
								{
									return true;
								}
							}
						}
					}
					break;

				case View2D.ObjectType.Series:
					// Line series are tested before area series, so a line over an area takes the
					// click.
					for (int iIndex = m_listPolarLineSeries.Count - 1; iIndex >= 0; iIndex--)
					{
						PointLineSeriesPolar polarLineSeries = m_listPolarLineSeries[iIndex];
						if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, polarLineSeries))
						{
							return true;
						}
					}
					for (int iIndex = m_listAreaSeriesPolar.Count - 1; iIndex >= 0; iIndex--)
					{
						AreaSeriesPolar polarAreaSeries = m_listAreaSeriesPolar[iIndex];
						if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, polarAreaSeries))
						{
							return true;
						}
					}
					break;

				default:
					break;
			}

			return false;
		}
		#endregion


		#region Button up
		/// <summary>
		/// Checks button up events for axis and series.
		/// </summary>
		/// <param name="eventArguments">Device position.</param>
		/// <param name="bIsOutsideGraphArea">Is device position outside of graph area.</param>
		/// <returns></returns>
		protected override void DeviceButtonUpCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit,
			bool Front = true)
		{
			base.DeviceButtonUpCheck(Type, eventArguments, eventType,
				bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

			switch (Type)
			{
				case View2D.ObjectType.Axis:
					if (m_listAxesPolar.Count > 0)
					{
						for (int i = m_listAxesPolar.Count - 1; i >= 0; i--)
						{
							// Each axis gets the current center before hit testing, because the
							// center can move between events.
							m_listAxesPolar[i].muczq = mtykg;
							UserInteractiveObject handledObject = m_listAxesPolar[i];
							HandleDeviceButtonUpAction(eventArguments, eventType,
								bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, handledObject);
						}
					}
					break;

				case View2D.ObjectType.Series:
					if (m_listPolarLineSeries.Count > 0)
					{
						for (int iIndex = m_listPolarLineSeries.Count - 1; iIndex >= 0; iIndex--)
						{
							UserInteractiveObject polarLineSeries = m_listPolarLineSeries[iIndex];
							HandleDeviceButtonUpAction(eventArguments, eventType,
								bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, polarLineSeries);
						}
					}
					if (m_listAreaSeriesPolar.Count > 0)
					{
						for (int iIndex = m_listAreaSeriesPolar.Count - 1; iIndex >= 0; iIndex--)
						{
							UserInteractiveObject polarAreaSeries = m_listAreaSeriesPolar[iIndex];
							HandleDeviceButtonUpAction(eventArguments, eventType,
								bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, polarAreaSeries);
						}
					}
					break;

				default:
					break;
			}
		}
		#endregion


		#region Button click
		/// <summary>
		/// Checks if some UI object is clicked.
		/// </summary>
		/// <param name="Type">Type of the objects to check.</param>
		/// <param name="eventArguments">Device position.</param>
		/// <param name="eventType">Device event type.</param>
		/// <param name="bIsOutsideGraphArea">Is device position outside of graph area.</param>
		/// <param name="Front">Check front objects.</param>
		/// <returns></returns>
		protected override bool DeviceButtonClickCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
		{
			if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
			{
				return true;
			}

			switch (Type)
			{
				case View2D.ObjectType.Axis:
					int iCountAxes = m_listAxesPolar.Count;
					if (iCountAxes > 0)
					{
						for (int iIndex = iCountAxes - 1; iIndex >= 0; iIndex--)
						{
							AxisPolar mibAxisPolar = m_listAxesPolar[iIndex];
							mibAxisPolar.muczq = mtykg;
							mibAxisPolar.muegv(eventArguments, eventType, jjkro.mttmw, false, bIsOutsideGraphArea, false);
							// A click needs both the anchor state and the hover state to be
							// inside. Otherwise it falls through to the axes below.
							if ((mibAxisPolar.mtwlw != AnchorState.Outside) && (mibAxisPolar.m_mouseOverState != AnchorState.Outside))
							{
								// The clicked object is recorded so later move and up events go to
								// it.
								mtxni.mtsbb = mibAxisPolar;
								return true;
							}
						}
					}
					break;

				case View2D.ObjectType.Series:
					int iCount = m_listPolarLineSeries.Count;
					if (iCount > 0)
					{
						for (int iIndex = iCount - 1; iIndex >= 0; iIndex--)
						{
							PointLineSeriesPolar mibSeries = m_listPolarLineSeries[iIndex];
							mibSeries.muegv(eventArguments, eventType, jjkro.mttmw, false, bIsOutsideGraphArea, false);
							if (mibSeries.mtwlw != AnchorState.Outside)
							{
								mtxni.mtsbb = mibSeries;
								return true;
							}
						}
					}
					int iCountAreaSeries = m_listAreaSeriesPolar.Count;
					if (iCountAreaSeries > 0)
					{
						for (int iIndex = iCountAreaSeries - 1; iIndex >= 0; iIndex--)
						{
							AreaSeriesPolar mibSeries = m_listAreaSeriesPolar[iIndex];
							mibSeries.muegv(eventArguments, eventType, jjkro.mttmw, false, bIsOutsideGraphArea, false);
							if (mibSeries.mtwlw != AnchorState.Outside)
							{
								mtxni.mtsbb = mibSeries;
								return true;
							}
						}
					}
					break;
				default:
					break;
			}
			return false;
		}
		#endregion


		#region Device move
		/// <summary>
		/// Iterates the axis list and sets their mouse over state to default,
		/// because the mouse usually moves to another place when a new
		/// mouse move event arrives.
		/// </summary>
		protected override void UserDeviceCheckStarting()
		{
			// Hover states are reset before each move. Only axes hit by this move will set theirs
			// again.
			foreach (AxisPolar axis in m_listAxesPolar)
			{
				axis.m_mouseOverState = AxisRoundBase.conat.mtqyt;
			}
		}

		/// <summary>
		/// Checks already handled UI objects were moved.
		/// </summary>
		/// <param name="Type">Type of the objects to check.</param>
		/// <param name="eventArguments">Device position.</param>
		/// <param name="bIsOutsideGraphArea">Is device position outside of graph area.</param>
		/// <param name="mibHandled">Object that is already handled.</param>
		/// <param name="Front">Check front objects.</param>
		protected override bool HandleDeviceMoved(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
			bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
		{
			if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
			{
				return true;
			}

			switch (Type)
			{
				case View2D.ObjectType.Axis:
					for (int iIndex = m_listAxesPolar.Count - 1; iIndex >= 0; iIndex--)
					{
						AxisPolarBase axis = m_listAxesPolar[iIndex];
						axis.muczq = mtykg;
						// The already handled object is skipped so it is not processed twice in
						// one move.
						if ((axis != mibHandled) && HandleDeviceMoveAction(eventArguments,
							bIsOutsideGraphArea, axis))
						{
							return true;
						}
					}
					break;

				case View2D.ObjectType.Series:
					for (int iIndex = m_listPolarLineSeries.Count - 1; iIndex >= 0; iIndex--)
					{
						SeriesBasePolar polarLineSeries = m_listPolarLineSeries[iIndex];
						if ((polarLineSeries != mibHandled) && HandleDeviceMoveAction(eventArguments,
							bIsOutsideGraphArea, polarLineSeries))
						{
							return true;
						}
					}
					for (int iIndex = m_listAreaSeriesPolar.Count - 1; iIndex >= 0; iIndex--)
					{
						SeriesBasePolar polarAreaSeries = m_listAreaSeriesPolar[iIndex];
						if ((polarAreaSeries != mibHandled) && HandleDeviceMoveAction(eventArguments,
							bIsOutsideGraphArea, polarAreaSeries))
						{
							return true;
						}
					}
					break;

				default:
					break;
			}

			return false;
		}
		#endregion


		#region Wheel
		/// <summary>
		/// Checks mouse scrolling events and handles them, if handled object was found.
		/// Returns true, if axis or view was scrolled.
		/// </summary>
		/// <param name="eventArguments">Position and device.</param>
		/// <param name="chart">LightningChart owning this ViewPolar.</param>
		/// <returns></returns>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			// Without an owner chart there is nothing to scroll, so the event is reported as
			// unhandled.
			if (mtucu == null)
			{
				return false;
			}

			if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
			{

				bool scrolled = false;
				bool scrolledRotated = false;

				bool IsAxisRotation = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;
				bool IsAxisPanning = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
				bool IsAxisZoom = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;

				PointInt currentPosition = jjkrh.mttld(new Double2(eventArguments.Position.X, eventArguments.Position.Y), jjkrs.mtrvz);
				int currentX = currentPosition.X;
				int currentY = currentPosition.Y;
				// A positive delta means wheel away from the user. The same flag picks the rotate
				// direction and the pan or zoom direction.
				bool shouldRotate = (eventArguments.Delta > 0);
				foreach (AxisPolar axis in m_listAxesPolar)
				{
					if ((m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None) && (axis.mucze(currentX, currentY)))
					{
						if (IsAxisRotation)
						{
							// Rotates the angle origin by one degree per wheel notch. The
							// direction flips when the axis is reversed, because XOR with
							// m_bReversed inverts the sign: wheel up on a reversed axis gives -1.
							axis.m_dAngleOriginUI += (shouldRotate ^ axis.m_bReversed) ? 1 : -1;
							// The degree value drives the UI and the dependency property, while
							// the radian copy is used for drawing. Both must be updated together
							// or they drift apart.
							axis.mucwv = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
							axis.mucwz();
							// SetCurrentValue keeps any binding on AngleOrigin intact while
							// reflecting the wheel change, unlike SetValue, which would replace a
							// binding with a local value.
							axis.SetCurrentValue(AxisPolar.AngleOriginProperty, axis.m_dAngleOriginUI);
							axis.mtwly = true;
							FreeAxisDrawData(axis);
						}
						scrolledRotated = true;
						// Once the pointer is over an axis rotation zone, that axis is not also
						// panned or zoomed in the same wheel event.
						continue;
					}

					// Pan or zoom is applied only while no rotation happened earlier in this loop.
					// Axes before the rotated one may already have been panned or zoomed, because
					// the flag is checked in list order.
					if ((scrolledRotated == false) && (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None) && (axis.muczd(currentX, currentY)))
					{
						if (IsAxisPanning)
						{
							WheelPanOnAxis(shouldRotate, axis);
						}
						else if (IsAxisZoom)
						{
							WheelZoomOnAxis(shouldRotate, axis, currentX, currentY);
						}
						scrolled = true;
					}
				}

				// With RotateAll the per-axis rotation above is skipped, because IsAxisRotation is
				// false. Here every axis is rotated once, so the hit axis is not rotated twice.
				if (scrolledRotated && (m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll))
				{
					foreach (AxisPolar axis in m_listAxesPolar)
					{
						axis.m_dAngleOriginUI += (shouldRotate ^ axis.m_bReversed) ? 1 : -1;
						axis.mucwv = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
						axis.mucwz();
						axis.SetCurrentValue(AxisPolar.AngleOriginProperty, axis.m_dAngleOriginUI);
						axis.mtwly = true;
					}
					mtvef();
					mtveg();
					return true;
				}

				// PanAll and ZoomAll apply to all axes only when the pointer hit at least one axis
				// zone. The per-axis branch above did nothing for these modes, because
				// IsAxisPanning and IsAxisZoom compare only against Pan and Zoom.
				if (scrolledRotated == false && scrolled)
				{
					if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
					{
						foreach (AxisPolar axis in m_listAxesPolar)
						{
							WheelPanOnAxis(shouldRotate, axis);
						}
						mtvef();
						mtveg();
						return true;
					}
					else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
					{
						foreach (AxisPolar axis in m_listAxesPolar)
						{
							WheelZoomOnAxis(shouldRotate, axis, currentX, currentY);
						}
						mtvef();
						mtveg();
						return true;
					}
				}

				// Single-axis pan, zoom or rotate ends here. Draw data is freed so the next frame
				// rebuilds positions.
				if (scrolled || scrolledRotated)
				{
					mtvef();
					mtveg();
					return true;
				}
			}

			// Reached when wheel axis actions are disabled or no axis zone was hit, so the base
			// view handles view-level wheel zoom.
			return base.WheelScrolled(eventArguments, chart);
		}
		#endregion

		#region Draw data

		/// <summary>
		/// Invalidates data cursor objects. This is reached from axis UI events.
		/// </summary>
		/// <param name="bRecalcAll">Specifies, whether all data are
		/// invalidated or just numerical data.</param>
		internal override void muehe(bool bRecalcAll)
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.FreeDrawData((bRecalcAll == true) ? jjkru.mttnq : jjkru.mttnp);
			}
		}

		/// <summary>
		/// Calls view and series functions to free their positional
		/// drawing data.
		/// </summary>
		/// <param name="bFreeNothing">Free nothing and just remake the 
		/// ticks lists.</param>
		internal override void mtveg(bool bFreeNothing = false)
		{
			base.mtveg(bFreeNothing);

			if (m_listEventMarkers != null) foreach (PolarEventMarker marker in m_listEventMarkers)
				{
					marker.FreeDrawData(bFreeNothing);
				}
		}
		#endregion

		#region Layout
		/// <summary>
		/// Returns alpha edge radius of polar element depedending on 
		/// its zoom factor.
		/// </summary>
		/// <param name="zoomFactor">Radius at zoom factor 1.</param>
		/// <returns></returns>
		protected override double CalcRadius(double zoomFactor)
		{
			// With no axes the radius is 0. Otherwise the first axis defines the view radius.
			if (m_listAxesPolar.Count <= 0)
			{
				return 0;
			}

			return CalcRadius(zoomFactor, (AxisRoundBase)m_listAxesPolar[0]);
		}


		/// <summary>
		/// Handles a change in viewports size and updates the internal structures.
		/// </summary>
		protected override void HandleViewChanged()
		{
			if (m_listAxesPolar != null)
			{
				PointFloat pucZERO = mtykg;

				// 1) Update the axis sizes. Also update the graph area, if the axis
				// need manually given space: graph area - sum(diameters)
				double diameterDone = m_fDiameterNaturalPx * m_dZoomScale;
				// Kept separately as the full outer diameter, unaffected by the label deductions.
				double diameter = m_fDiameterNaturalPx * m_dZoomScale;
				mtyiu = diameter;

				// Without a renderer, text cannot be measured, so axis sizes are left as they are
				// and the base layout is skipped.
				if ((mtqcj == null) ||
					(mtqcj.m_rd == null)) return;

				double calcAxisDiameter = 0;
				bool isFirst = true;
				double previousLabelSize = 0;
				if (m_listAxesPolar != null)
				{
					foreach (AxisPolar axis in m_listAxesPolar)
					{
						axis.muczq = pucZERO;

						if (!axis.UsePreviousAxisDiameter)
						{
							diameterDone -= previousLabelSize;
						}

						calcAxisDiameter = axis.mucyy(diameterDone);

						double currentAxisDiameter = calcAxisDiameter;
						double previousAxisDiameter = axis.mucyh;

						axis.mucyh = calcAxisDiameter;

						if (isFirst)
						{
							// The first axis is the outermost. Its diameter sets the view's
							// reference radius.
							mtyiv = axis.mucyh;
							isFirst = false;
						}

						axis.mucya = true; // Structure has changed

						RectangleRD textSize = mtqcj.mtuvd(jjkxj.mudtt(47146), axis.m_labelsFont);
						axis.mucwm(textSize.Height);
						previousLabelSize = axis.mucwp;

						axis.mucya = true;
						axis.mucyb = true;
					}
				}

				float v = (float)(mtyiv / 2);
				float previous = mtyiw;
				mtyiw = v;
				// Squared outer radius, stored so hit tests can compare against x²+y² without a
				// square root. Example: a 400 px diameter gives 40000.
				m_dOuterRadSq = Math.Pow((mtyiu / 2.0), 2);

				if (m_listSectors != null)
				{
					foreach (Sector mibSector in m_listSectors)
					{
						mibSector.mtyin = true;
					}
				}
			}


			// The center is captured before the base layout, so axes are updated only if the base
			// moved it.
			PointFloat oldZERO = mtykg;

			base.HandleViewChanged();


			if ((oldZERO != mtykg) && (m_listAxesPolar != null))
			{
				foreach (AxisPolar axis in m_listAxesPolar)
				{
					axis.muczq = mtykg;
				}
			}

			if (m_listPolarLineSeries != null)
			{
				foreach (PointLineSeriesPolar polarLineSeries in m_listPolarLineSeries)
				{
					polarLineSeries.muarw();
				}
			}

			if (m_listAreaSeriesPolar != null)
			{
				foreach (AreaSeriesPolar polarLineSeries in m_listAreaSeriesPolar)
				{
					polarLineSeries.muarw();
				}
			}
		}
		#endregion

		#region Coordinates and zoom

		#region Two corners
		/// <summary>
		/// Returns the corner coordinates of the axis defined polarbase.
		/// </summary>
		/// <param name="leftTopCorner">Output parameter. Contains the axis value of the top left corner.</param>
		/// <param name="rightBottomCorner">Output parameter. Contains the axis value of the bottom right corner.</param>
		/// <param name="AxisIndex">Index of the axis to be used.</param>
		public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
		{
			if (m_listAxesPolar == null)
			{
				throw new System.Exception(jjkxj.mudtt(47204));
			}

			// Negative indexes are not rejected here. The list indexer throws for them.
			if (AxisIndex > m_listAxesPolar.Count - 1)
			{
				throw new System.ArgumentException(jjkxj.mudtt(47183));
			}

			AxisPolar axis = m_listAxesPolar[AxisIndex];
			leftTopCorner = axis.CoordToValue(new PointFloat(0f, 0f));
			// The bottom-right corner is the view size, taken as a coordinate relative to the
			// top-left origin.
			rightBottomCorner = axis.CoordToValue(new PointFloat(mtxoc));
		}
		#endregion


		#region Four corners
		/// <summary>
		/// Returns the corner coordinates of the axis defined polarbase.
		/// </summary>
		/// <param name="leftTopCorner">Output parameter. Contains the axis value of the top left corner.</param>
		/// <param name="rightTopCorner">Output parameter. Contains the axis value of the top right corner.</param>
		/// <param name="rightBottomCorner">Output parameter. Contains the axis value of the bottom right corner.</param>
		/// <param name="leftBottomCorner">Output parameter. Contains the axis value of the bottom left corner.</param>
		/// <param name="AxisIndex">Index of the axis to be used.</param>
		public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner,
			out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
		{
			if (m_listAxesPolar == null)
			{
				throw new System.Exception(jjkxj.mudtt(47856));
			}

			if (AxisIndex > m_listAxesPolar.Count - 1)
			{
				throw new System.ArgumentException(jjkxj.mudtt(47815));
			}

			AxisPolar axis = m_listAxesPolar[AxisIndex];
			PointFloat coordBottomRight = jjkrh.mttfb(mtxoc);
			leftTopCorner = axis.CoordToValue(new PointFloat(0f, 0f));
			rightTopCorner = axis.CoordToValue(new PointFloat(coordBottomRight.X, 0f));
			rightBottomCorner = axis.CoordToValue(coordBottomRight);
			leftBottomCorner = axis.CoordToValue(new PointFloat(0f, coordBottomRight.Y));
		}
		#endregion


		#region Zoom
		/// <summary>
		/// Zooms view to a defined area.
		/// </summary>
		/// <param name="Corner1">First corner of the area.</param>
		/// <param name="Corner2">Second corner of the area.</param>
		/// <param name="AxisIndex">Index of the axis to be used.</param>
		public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
		{
			if (m_listAxesPolar == null)
			{
				throw new System.Exception(jjkxj.mudtt(48416));
			}

			if (AxisIndex > m_listAxesPolar.Count - 1)
			{
				throw new System.ArgumentException(jjkxj.mudtt(48389));
			}

			AxisPolar axis = m_listAxesPolar[AxisIndex];
			PointFloat start = axis.ValueToCoord(Corner1);
			PointFloat end = axis.ValueToCoord(Corner2);
			// Width and height can be negative when Corner2 lies above or left of Corner1.
			RectangleXYF Area = new RectangleXYF(start.X, start.Y, end.X - start.X, end.Y - start.Y);

			// Polar zoom must stay circular, so the rectangle is corrected to equal aspect before
			// it is applied.
			FixAspectRatio(ref Area);
			mtyjo(Area);
		}
		#endregion

		/// <summary>
		/// Sets new zoom center. Handles change in a monitored object.
		/// </summary>
		/// <param name="mibCenter">New zoom center.</param>
		private void ReplaceZoomCenter(PointUnitCircle mibCenter)
		{
			if (m_pucZoomCenter != mibCenter)
			{
				// If the new center is rejected, the incoming object takes the current values, so
				// the swap below keeps the position.
				if (!SetZoomCenter(mibCenter))
					mibCenter.SetValues(m_pucZoomCenter);

				PointUnitCircle mibOld = m_pucZoomCenter;
				m_pucZoomCenter = mibCenter;
				m_pucZoomCenter.muegn(this);
				// The previous center object is disposed after the replacement, so it must not be
				// shared elsewhere.
				mibOld.Dispose();
			}
		}
		#endregion

		#region Bitmap fills
		internal override void mtyqw()
		{
			if (m_listAnnotations != null)
			{
				foreach (Annotations.AnnotationPolar annotationPolar in m_listAnnotations)
				{
					if ((annotationPolar.m_fill != null) && (annotationPolar.m_fill.m_bitmapFill != null))
					{
						annotationPolar.m_fill.m_bitmapFill.mttkn();
					}
				}
			}

			if (m_listEventMarkers != null)
			{
				foreach (PolarEventMarker polarEventMarker in m_listEventMarkers)
				{
					if (polarEventMarker.m_symbol != null)
					{
						polarEventMarker.m_symbol.mttsw();
					}
				}
			}

			if (m_listSectors != null)
			{
				foreach (Sector mibSector in m_listSectors)
				{
					if ((mibSector.m_fill != null) && (mibSector.m_fill.m_bitmapFill != null))
					{
						mibSector.m_fill.m_bitmapFill.mttkn();
					}
				}
			}

			if (m_listAreaSeriesPolar != null)
			{
				foreach (AreaSeriesPolar mibAreaSeriesPolar in m_listAreaSeriesPolar)
				{
					if ((mibAreaSeriesPolar.m_title != null) && (mibAreaSeriesPolar.m_title.m_fill != null) && (mibAreaSeriesPolar.m_title.m_fill.m_bitmapFill != null))
					{
						mibAreaSeriesPolar.m_title.m_fill.m_bitmapFill.mttkn();
					}
				}
			}

			if (m_listPolarLineSeries != null)
			{
				foreach (PointLineSeriesPolar mibLineSeriesPolar in m_listPolarLineSeries)
				{
					if ((mibLineSeriesPolar.m_title != null) && (mibLineSeriesPolar.m_title.m_fill != null) && (mibLineSeriesPolar.m_title.m_fill.m_bitmapFill != null))
					{
						mibLineSeriesPolar.m_title.m_fill.m_bitmapFill.mttkn();
					}
				}
			}

			base.mtyqw();
		}
		#endregion


		#region Margins
		/// <summary>
		/// Handles layout margin changes.
		/// </summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}
		#endregion

		#region Legend box
		/// <summary>
		/// Calculates the dimensions of the legend box,
		/// or returns null if the view has no chart.
		/// </summary>
		internal jjkup mtynz(float scaleDim2, LightningChart.wjugf textSizeMeasurer)
		{
			LightningChart chart = mtucu as LightningChart;
			if (chart == null)
				return null;

			LegendBoxPolar polarBox = m_legendBox as LegendBoxPolar;

			List<RoundItemBase> listItems = mtyon();

			int estimatedSize = 0;

			// Becomes true if any item has a palette scale. The legend then sizes for color
			// scales.
			bool bAllIsMulticolored = false;
			bool bAllIsAMaybeMulticolored = false;
			bool bHasItemsToShow = false;

			if (listItems != null)
				foreach (RoundItemBase item in listItems)
				{
					if (item is PointLineSeriesPolar)
					{
						PointLineSeriesPolar polarLineSeries = item as PointLineSeriesPolar;
						if ((polarLineSeries.m_palette != null) && (polarLineSeries.m_ColorStyle != PolarStyles.PointLineSeriesStyle.SingleColor) && (polarLineSeries.m_palette.Steps.Count > 0))
							bAllIsMulticolored = true;
						else
							bAllIsAMaybeMulticolored = false;
					}
					else if (item is IntensityGridSeriesPolar)
					{
						bAllIsMulticolored = true;
					}
					else
						bAllIsAMaybeMulticolored = false;

					bHasItemsToShow |= item.m_bShowInLegendBox;
				}

			// The title width sets a minimum legend width only when at least one item is shown.
			if (bHasItemsToShow)
			{
				int widthTitle = jjkul.mtwwm(polarBox.m_fontSeriesTitle, textSizeMeasurer);
				if (estimatedSize < widthTitle)
					estimatedSize = widthTitle;
			}

			jjkup d = new jjkup(polarBox, textSizeMeasurer, scaleDim2, estimatedSize);
			d.mtwxs = bAllIsMulticolored;
			d.mtwxr = bAllIsAMaybeMulticolored;

			// no scale when it is hidden
			if ((polarBox.m_scale != null) && (polarBox.m_scale.m_bVisible == false))
			{
				d.mtwxs = false;
			}

			if (d.mtwxs)
			{
				int iPaletteCountingMax = 0;
				int checkHeight = 0;
				int checkTextWidth = 0;
				int checkBorderWidth = 0;
				int checkPaletteScaleHeight = 0;
				int checkPaletteScaleWidth = 0;
				int borderCount = polarBox.m_scale.m_iScaleBorderWidth * 2;
				bool isDiscrete = false;

				foreach (var item1 in listItems)
				{
					ValueRangePalette itemPalette = null;
					BorderedFilledTitle itemTitle = null;
					string strUnits = "";

					if (item1 is PointLineSeriesPolar)
					{
						PointLineSeriesPolar polarLineSeries = item1 as PointLineSeriesPolar;
						if (polarLineSeries.m_bShowInLegendBox == false)
							continue;
						itemPalette = polarLineSeries.m_palette;
						itemTitle = polarLineSeries.m_title;
						strUnits = polarLineSeries.m_strUnitsText;
					}
					else if (item1 is IntensityGridSeriesPolar)
					{
						IntensityGridSeriesPolar IGSPolar = item1 as IntensityGridSeriesPolar;
						if (IGSPolar.m_bShowInLegendBox == false)
							continue;
						itemPalette = IGSPolar.m_palette;
						itemTitle = IGSPolar.m_title;
						strUnits = IGSPolar.m_strUnitsText;
					}
					else
					{
						continue;
					}

					jjkvl.mtxjr(polarBox, polarBox.m_scale, d.mtwxr, polarBox.m_layout, 4,
						d.mtwwe, d.mtwwf, d.mtwwg, borderCount, item1, itemPalette, itemTitle, strUnits,
						textSizeMeasurer, ref d.mtwvt, ref d.mtwvu, ref d.mtwvv, ref d.mtwvw,
						ref iPaletteCountingMax, ref checkHeight, ref checkTextWidth, ref checkBorderWidth, ref checkPaletteScaleHeight, ref checkPaletteScaleWidth,
						ref d.mtwvz, ref d.mtwwa, ref d.mtwvs);

					isDiscrete = jjkvl.mtxjw(itemPalette);
				}

				jjkvl.mtxjs(polarBox, polarBox.m_scale, d.mtwvt, d.mtwvu, d.mtwvv, d.mtwvw,
					iPaletteCountingMax, checkHeight, checkTextWidth, checkBorderWidth, checkPaletteScaleHeight, checkPaletteScaleWidth, d.mtwvz, d.mtwwa, isDiscrete,
					d.mtwwf, borderCount, textSizeMeasurer,
					ref d.mtwwh, ref d.mtwwi, ref d.mtwwj);
			}
			else
			{
				// check series line count and set rectangle height based on series with most legend lines
				foreach (PointLineSeriesPolar polarLineSeries in m_listPolarLineSeries)
				{
					if (polarLineSeries.m_title != null)
					{
						string strTitle = polarLineSeries.m_title.m_strTitleText;
						if (string.IsNullOrEmpty(strTitle) == false)
						{
							string[] split1 = strTitle.Split('\n');
							if (d.mtwvs < split1.Length)
								d.mtwvs = split1.Length;

							// Loop through split by lines
							for (int j = 0; j < split1.Length; j++)
							{
								d.mtwwa = (int)Math.Max(d.mtwwa, 5 + textSizeMeasurer(split1[j], d.mtwwe).Height);
							}
						}
					}
				}
				// Multiplies the tallest line by the line count. Example: 3 lines of 14 px plus 5
				// px give 57.
				d.mtwwa *= d.mtwvs;
			}
			d.mtwvo = Math.Max(d.mtwvo, estimatedSize + 8);
			//rectangle height is always at least 2 * marker width
			d.mtwvo = Math.Max(d.mtwvo, 5 + d.mtwvm * 2);
			d.mtwvo = Math.Max(d.mtwvo, d.mtwwa);

			// Legend Scale: Should symbols be displayed instead of scale (differences).
			d.mtwxr = true;
			if (listItems != null) foreach (var item1 in listItems)
				{
					if (item1 is PointLineSeriesPolar)
					{
						PointLineSeriesPolar l = item1 as PointLineSeriesPolar;
						if ((l.m_palette != null) && (l.m_ColorStyle != PolarStyles.PointLineSeriesStyle.SingleColor) && (l.m_palette.Steps.Count > 0))
						{
							continue;
						}
						d.mtwxr = false;
						break;
					}
					else if (item1 is IntensityGridSeriesPolar)
					{
						continue;
					}
					else
					{
						d.mtwxr = false;
						break;
					}
				}

			string strText = "";
			int iComponentCount = 0;
			// Each series type with at least one shown member adds a single group header.
			if (polarBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
			{
				if (m_listAreaSeriesPolar != null)
				{
					foreach (AreaSeriesPolar area in m_listAreaSeriesPolar)
					{
						if (area.m_bShowInLegendBox)
						{
							ViewBase.mtxnx(textSizeMeasurer, polarBox.mtyoc, d, ref d.mtwxo, ref iComponentCount);
							break;
						}
					}
				}
				if (m_listPolarLineSeries != null)
				{
					foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
					{
						if (series.m_bShowInLegendBox)
						{
							ViewBase.mtxnx(textSizeMeasurer, polarBox.mtyod, d, ref d.mtwxj, ref iComponentCount);
							break;
						}
					}
				}
				if (m_listSectors != null)
				{
					foreach (Sector sec in m_listSectors)
					{
						if (sec.m_bShowInLegendBox)
						{
							ViewBase.mtxnx(textSizeMeasurer, polarBox.mtyoe, d, ref d.mtwxp, ref iComponentCount);
							break;
						}
					}
				}
				if (m_listIntensityGridSeries != null)
				{
					foreach (IntensityGridSeriesPolar IG in m_listIntensityGridSeries)
					{
						if (IG.m_bShowInLegendBox)
						{
							ViewBase.mtxnx(textSizeMeasurer, polarBox.mtyof, d, ref d.mtwxq, ref iComponentCount);
							break;
						}
					}
				}
			}
			else if (polarBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
			{
				iComponentCount += (m_listAxesPolar != null) ? m_listAxesPolar.Count : 0;

				// determine max width of the captions/texts
				if (m_listAxesPolar != null)
				{
					foreach (AxisPolar axis in m_listAxesPolar)
					{
						RectangleRD textSize = textSizeMeasurer(axis.m_title.m_strTitleText, d.mtwwd);

						if (textSize.Width > d.mtwwc)
						{
							d.mtwwc = (int)textSize.Width;
						}
					}
				}
			}

			// Legend position: does it reach out of graph canvas and
			// if so, can the size or position be adjusted? Calculate new dimensions.
			if ((polarBox.m_layout == LegendBoxLayout.Horizontal) || (polarBox.m_layout == LegendBoxLayout.HorizontalRowSpan))
			{
				int iColorBarSpace = polarBox.m_scale.m_iScaleSizeDim1;

				if (listItems != null)
				{
					foreach (var item in listItems)
					{
						if (item.muehn(out strText))
						{
							iComponentCount++;

							if ((item is PointLineSeriesPolar) && (((item as PointLineSeriesPolar).m_ColorStyle != PolarStyles.PointLineSeriesStyle.SingleColor))
								&& (item.m_palette != null) && (item.m_palette.Steps.Count > 0))
							{
								RectangleRD textSize3 = textSizeMeasurer(strText, d.mtwwe);
								PointLineSeriesPolar polarLineSeries = item as PointLineSeriesPolar;

								jjkvl.mtxju(polarBox, polarBox.m_scale, d.mtwxr, 4, textSizeMeasurer, ref d.mtwvz,
									 polarLineSeries, polarLineSeries.m_palette, polarLineSeries.m_strLegendBoxValuesFormat, ref textSize3);
							}
							else
							{
								ViewBase.mtxnw(textSizeMeasurer, polarBox, d, strText);
							}
						}
					}
				}
				foreach (Sector sec in m_listSectors)
				{
					if ((sec.m_title != null) && (sec.m_bShowInLegendBox))
					{
						iComponentCount++;
						ViewBase.mtxnw(textSizeMeasurer, polarBox, d, sec.m_title.m_strTitleText);
					}
				}

				// Determine box dimension for normal listing=one sided list.
				d.mtwvq = Math.Max(d.mtwvq, d.mtwwc);
				d.mtwvq = Math.Max(d.mtwvq, (int)d.mtwvz);
				d.mtwvp = iComponentCount;
				d.mtwvn = 1;
				// Row span applies only when one row would exceed the chart width. Example: 10
				// items of 100 px in 400 px give 3 rows of 3, then grow to 4 rows so 3×4 ≥ 10.
				if ((d.mtwvq * iComponentCount > chart.mturc) &&
					(polarBox.m_layout == LegendBoxLayout.HorizontalRowSpan))
				{
					d.mtwvn = (int)Math.Ceiling((float)d.mtwvq * (float)iComponentCount / chart.mturc);

					// There can never be more rows than items.
					if (d.mtwvn > iComponentCount)
						d.mtwvn = iComponentCount;

					d.mtwvp = (int)Math.Floor((float)iComponentCount / (float)d.mtwvn);

					while (d.mtwvp > 0)
					{
						if (d.mtwvp * d.mtwvn >= iComponentCount)
							break;
						d.mtwvn++;
					}
				}
			}
			// Determine box dimension for vertical listing.
			else
			{
				int widthOfLineSeriesPoints = 0;
				int iColorBarSpace = polarBox.m_scale.m_iScaleSizeDim2;

				if (listItems != null)
				{
					foreach (var item in listItems)
					{
						if (item.muehn(out strText))
						{
							RectangleRD textSize2 = textSizeMeasurer(strText, d.mtwwe);

							widthOfLineSeriesPoints += d.mtwvo;

							// color bar
							bool colorStyleDone = false;
							if (item is PointLineSeriesPolar)
							{
								PointLineSeriesPolar polarLineSeries = (item as PointLineSeriesPolar);
								if ((polarLineSeries.m_ColorStyle != PolarStyles.PointLineSeriesStyle.SingleColor) && (polarLineSeries.m_palette != null) && (polarLineSeries.m_palette.Steps.Count > 0))
								{
									jjkvl.mtxju(polarBox, polarBox.m_scale, d.mtwxr, 4, textSizeMeasurer, ref d.mtwvz,
										polarLineSeries, polarLineSeries.m_palette, polarLineSeries.m_strLegendBoxValuesFormat, ref textSize2);

									colorStyleDone = true;
								}
							}
							else if (item is IntensityGridSeriesPolar)
							{
								IntensityGridSeriesPolar intensityGridSeries = (item as IntensityGridSeriesPolar);
								if ((intensityGridSeries.m_palette != null) && (intensityGridSeries.m_palette.Steps.Count > 0))
								{
									jjkvl.mtxju(polarBox, polarBox.m_scale, d.mtwxr, 4, textSizeMeasurer, ref d.mtwvz,
										intensityGridSeries, intensityGridSeries.m_palette, intensityGridSeries.m_strLegendBoxValuesFormat, ref textSize2);
									colorStyleDone = true;
								}
							}

							if (!colorStyleDone)
							{
								// symbols only
								int width = 4;
								width += (int)textSize2.Width + 4;
								if (polarBox.m_bShowCheckboxes)
								{
									width += polarBox.mtxgo + 4;
								}
								if (polarBox.m_bShowIcons)
								{
									width += polarBox.mtxfz + 4;
								}
								if (d.mtwvz < width)
									d.mtwvz = width;
							}
						}
					}
				}
				if (m_listSectors != null)
				{
					foreach (Sector sec in m_listSectors)
					{
						if ((sec.m_title != null) && (sec.m_bShowInLegendBox))
						{
							widthOfLineSeriesPoints += d.mtwvo;

							string strText2 = sec.m_title.m_strTitleText;
							RectangleRD textSize2 = textSizeMeasurer(strText2 ?? string.Empty, d.mtwwe);
							int width = 4;
							width += (int)textSize2.Width;
							if (polarBox.m_bShowCheckboxes)
							{
								width += polarBox.mtxgo + 4;
							}
							if (polarBox.m_bShowIcons)
							{
								width += polarBox.mtxfz + 4;
							}
							if (d.mtwvz < width)
								d.mtwvz = width;
						}
					}
				}

				int iAssociatedGroupsHeight = 0;
				if (polarBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
				{
					if ((m_listPolarLineSeries != null) && (m_listPolarLineSeries.Count > 0))
					{
						iAssociatedGroupsHeight += d.mtwvo;
					}
					if ((m_listAreaSeriesPolar != null) && (m_listAreaSeriesPolar.Count > 0))
					{
						iAssociatedGroupsHeight += d.mtwvo;
					}
					if ((m_listSectors != null) && (m_listSectors.Count > 0))
					{
						iAssociatedGroupsHeight += d.mtwvo;
					}
					if ((m_listIntensityGridSeries != null) && (m_listIntensityGridSeries.Count > 0))
					{
						iAssociatedGroupsHeight += d.mtwvo;
					}
				}
				else if (polarBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
				{
					iAssociatedGroupsHeight += (m_listAxesPolar != null) ? m_listAxesPolar.Count * d.mtwvo : 0;
				}

				int iTotalHeight = widthOfLineSeriesPoints + iAssociatedGroupsHeight;

				d.mtwvq = Math.Max(d.mtwvq, (int)d.mtwvz);
				d.mtwvq = Math.Max(d.mtwvq, d.mtwwc + polarBox.mtxgo);

				// Vertical layout counts rows as total height divided by row height.
				d.mtwvn = (int)((float)iTotalHeight / d.mtwvo);
				// Column span is used only when the list is taller than the chart. Columns grow
				// until columns × rows covers every row.
				if ((iTotalHeight > chart.mturb) &&
					(polarBox.m_layout == LegendBoxLayout.VerticalColumnSpan))
				{
					d.mtwvp = (int)Math.Ceiling((float)iTotalHeight / chart.mturb);
					d.mtwvn = (int)((float)iTotalHeight / d.mtwvp / d.mtwvo);

					while (d.mtwvn > 0)
					{
						if (d.mtwvp * d.mtwvn >= iTotalHeight / d.mtwvo)
							break;
						d.mtwvp++;
					}
				}
			}

			jjkvl.mtxjy(chart, polarBox, d.mtwvp, d.mtwvq, d.mtwvn, d.mtwvo, out d.mtwgg,
				out d.mtwvj, out d.mtwvk, out d.mtwvl, d.mtwvm);

			return d;
		}

		#endregion


		#region Default axes
		/// <summary>
		/// Creates a AxisPolarCollection class with one default
		/// polar axis given.
		/// </summary>
		/// <returns>The AxisPolarCollection class.</returns>
		public static AxisPolarCollection CreateDefaultPolarAxes()
		{
			return new AxisPolarCollection() { new AxisPolar() };
		}
		#endregion

		/// <summary>
		/// Changes data cursor's enable states.
		/// </summary>
		private void SetDataCursorEnabled(bool mibEnabledState)
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.muekr(mibEnabledState);
			}
		}

		/// <summary>
		/// Changes data cursor.
		/// </summary>
		/// <param name="box">New cursor object.</param>
		internal void mtyca(DataCursorPolar box)
		{
			// The previous cursor is disposed only when it is a different object, so reassigning
			// the same cursor keeps it alive.
			if ((m_dataCursor != null) && (m_dataCursor != box))
			{
				m_dataCursor.Dispose();
			}
			m_dataCursor = box;

			if (m_dataCursor != null)
			{
				// Owner has changed
				m_dataCursor.muegn(this);
			}
		}

		/// <summary>
		/// Creates a new instance for this Freezable instance see <see cref="Freezable.CreateInstanceCore()"/>.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of the same type.
			return new ViewPolar();
		}
	}
}
