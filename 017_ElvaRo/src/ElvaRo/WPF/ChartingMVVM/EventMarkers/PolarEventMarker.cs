/*
 * Places an event marker on a polar chart and keeps its position as an angle and an amplitude on
 * one polar axis. The constructor finds the axis index in the owner view's axis list, converts the
 * angle from degrees to radians and pushes the initial values into the dependency properties. When
 * AngleValue or Amplitude changes, the callbacks copy the new value into a private field and call
 * NotifyPositionChanged. Dragging works the other way: it computes new fields from screen
 * coordinates, and EmitPositionChanged copies them back into the properties and raises
 * PositionChanged. The axis index and the axis reference are kept in step when the index property
 * changes, when cloning from a node, and when snapping to a series.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{

	/// <summary>
	/// Polar axis event marker class
	/// </summary>
	[Serializable()]
	[Description("Polar axis event marker class.")]
	public class PolarEventMarker : RoundEventMarkerBase
	{
		/// <summary>
		/// Only the radian angle is excluded from serialization; the constructor and
		/// OnAngleValueChanged rebuild it from degrees.
		/// </summary>
		[NonSerialized]
		internal double m_radAngleRL;
		/// <summary>
		/// Position of the assigned axis in the view's m_listAxesPolar; -1 means no axis.
		/// </summary>
		internal int m_iAssignPolarAxisIndex;
		/// <summary>
		/// Degree angle exposed through AngleValue; OnAngleValueChanged compares against it to skip
		/// repeated updates.
		/// </summary>
		private double m_dAngleUI;
		internal double m_dAmplitude;

		public PolarEventMarker(ViewPolar owner, AxisPolar axis, 					
			PointShapeStyle symbol, 
			double angleValue, 
			double amplitude, 			
			EventMarkerTitle label,
			PointInt offset) 
			: base(owner)
		{
			// If the axis is not in the owner's list, IndexOf yields -1, the "no axis" value.
			m_axisPolar = axis;
			if (axis != null && owner != null)
			{
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
				this.SetCurrentValue(PolarEventMarker.AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
			}

			
			init();
			// For example, 90 degrees becomes about 1.5708 radians.
			m_radAngleRL = MathRoutines.DegreesAsRadians(angleValue);
			m_dAmplitude = amplitude;
			SetCurrentValue_Label(label);
			SetCurrentValue_Symbol(symbol);

			m_offset.m_iX = offset.X;
			m_offset.m_iY = offset.Y;

			// m_dAmplitude already equals the amplitude, so OnAmplitudeChanged returns early.
			// m_dAngleUI is still 0, so any nonzero angle passes through OnAngleValueChanged,
			// which sets m_dAngleUI and calls NotifyPositionChanged.
			this.SetCurrentValue(PolarEventMarker.AngleValueProperty, angleValue);
			this.SetCurrentValue(PolarEventMarker.AmplitudeProperty, m_dAmplitude);
			this.SetCurrentValue(PolarEventMarker.LabelProperty, m_label);
			this.SetCurrentValue(PolarEventMarker.SymbolProperty, m_symbol);
			// The offset fields are written first and then mirrored into the offset's properties.
			m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
			m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);

		}

		//this constructor is called when series is loaded from file
		public PolarEventMarker() : base(null)
		{
			// No owner or axis is known here; the axis index keeps its field default of 0 until
			// CloneObjectFromNodeSecond resolves it.
			init();
		}

		private void init()
		{
			m_bVisible = true;
			this.SetCurrentValue(PolarEventMarker.VisibleProperty, m_bVisible);
		}

		/// <summary>Delegate for event OnPositionChanged.</summary>
		[Description("Delegate for event OnPositionChanged.")]
		public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);

		/// <summary>
		/// Occurs when the X-axis position of the event marker has changed.
		/// </summary>
		[Description("Occurs when the X-axis position of the event marker has changed.")]
		[field: NonSerialized]
		public event PositionChangedEventHandler PositionChanged;


		internal override void SeriesEraseFromVectors(ChartNode clsDll)
		{
			// The marker is removed only when it is assigned and the owner, chart and marker list
			// all exist; the cast throws if clsDll is not a PolarEventMarker.
			if (m_fAssigned && this.m_ViewAxisOwner != null && this.m_ViewAxisOwner.Chart != null && this.m_ViewAxisOwner.Chart.m_viewPolar.m_listEventMarkers != null)
			{
				this.m_ViewAxisOwner.Chart.m_viewPolar.m_listEventMarkers.Remove((PolarEventMarker)clsDll);
			}
		}


		/// <summary>
		/// After the base clone, the axis reference is resolved again from the stored index against
		/// the current view.
		/// </summary>
		internal override bool CloneObjectFromNodeSecond(IChartNodeInt iChartNode)		
		{
			bool bChanged = base.CloneObjectFromNodeSecond(iChartNode);

			if (this.m_QueueAsynchronousTask.IsNotNull(false) && this.m_QueueAsynchronousTask.m_viewPolar.m_listAxesPolar.Count >0)
			{
				// An index past the end falls back to the first axis; for example, index 3 with
				// two axes becomes 0.
				if (this.m_QueueAsynchronousTask.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
				{
					m_iAssignPolarAxisIndex = 0;
				}

				if (m_iAssignPolarAxisIndex == -1)
					m_axisPolar = null;
				else
					m_axisPolar = this.m_QueueAsynchronousTask.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
			}
			
			return bChanged;		
		}

		
		#region Mouse position tracking
		/// <summary>
		/// Converts a dragged screen point into a new angle and amplitude, with optional snapping
		/// to series points.
		/// </summary>
		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// Without an axis there is no coordinate system to convert into.
			if (m_axisPolar == null)
				return;

			// Any exception ends the update silently, so a failed drag step leaves the angle and
			// amplitude as they were.
			try
			{
				//based on new center point calculate current angle and amplitude
				PointFloat pFloat = new PointFloat(x+ m_dDpiDeltaX, y+ m_dDpiDeltaY);

				double radAngle, amplitude;


				// With All, a first search finds the nearest series, and the marker adopts that
				// series's axis index and axis. The search is then repeated through the adopted
				// axis's view, with pFloat updated by reference.
				if (this.SnapToClosestPoint == MarkerSnapToType.All)
				{
					m_axisPolar.m_ViewBase.FindSeriesClosestToPoint(new PointFloat(x, y), ref pFloat);

					this.m_iAssignPolarAxisIndex = m_axisPolar.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
					this.m_axisPolar = m_axisPolar.m_ViewBase.seriesFound.m_axisPolar;

					m_axisPolar.m_ViewBase.FindSeriesClosestToPoint(new PointFloat(x, y), ref pFloat);
				}
				else if (this.SnapToClosestPoint == MarkerSnapToType.Selected)
				{
					// With Selected, snapping happens only while the weakly held snap series is
					// alive and allows it; otherwise the unsnapped point is used.
					ElvaRo.WPF.ChartingMVVM.SeriesRound.SeriesBaseRound serieRL = this.SnapSeries;
					if (serieRL != null && serieRL.AllowMarkerSnapping)
					{
						m_iAssignPolarAxisIndex = serieRL.m_iAssignPolarAxisIndex;
						m_axisPolar = serieRL.m_axisPolar;
						double dMinDistance;
						pFloat = this.m_axisPolar.m_ViewBase.FindSeriesClosestToPoint(new PointFloat(x, y), serieRL, out dMinDistance);
					}
				}

				m_axisPolar.GetAxisValuesByCoordinates(
					pFloat.X,
					pFloat.Y,
					m_axisPolar.m_dStartValue / 2d,
					out radAngle,
					out amplitude,
					false);

				// Fields change and notification happens only when the angle or amplitude actually
				// moved; the degree value is derived from the new radians.
				if (radAngle != m_radAngleRL || m_dAmplitude != amplitude)
				{
					m_radAngleRL = radAngle;
					m_dAngleUI = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.RadToDeg(m_radAngleRL);
					m_dAmplitude = amplitude;

					NotifyPositionChanged();
				}
			}
			catch
			{
			}
		}
		#endregion



		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override String ToString()
		{
			return "";
		}

		/// <summary>
		/// Writing the fields back into the properties does not loop, because each callback sees an
		/// equal field and returns early. NewPosition is given in degrees. A handler that sets
		/// CancelRendering makes NotifyPositionChanged add flag 32768 to the update. Without
		/// subscribers the method returns false.
		/// </summary>
		protected override bool EmitPositionChanged()
		{
			this.SetCurrentValue(PolarEventMarker.AmplitudeProperty, m_dAmplitude);
			this.SetCurrentValue(PolarEventMarker.AngleValueProperty, m_dAngleUI);

			PositionChangedEventHandler handler = PositionChanged;
			if (handler != null)
			{
				PolarPositionChangedEventArgs args = new PolarPositionChangedEventArgs();
				args.CancelRendering = false;
				args.Marker = this;
				args.NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude, null);
				handler(this, args);
				return args.CancelRendering;
			}
			return false;
		}

		/// <summary>
		/// Gets or sets index of polar axis assigned to this series.<br></br>
		/// Give -1 when you don't want to assign it yet to any axis.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
		public int AssignPolarAxisIndex
		{
			get { return (int)GetValue(PolarEventMarker.AssignPolarAxisIndexProperty); }
			set { SetValue(PolarEventMarker.AssignPolarAxisIndexProperty, value); }
		}
		/// <summary>Static instance of <c>AssignPolarAxisIndex DependencyProperty</c>.</summary>
		public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(
					"AssignPolarAxisIndex",
					typeof(int),
					typeof(PolarEventMarker),
					new PropertyMetadata(
						(int)0,
						new PropertyChangedCallback(OnAssignPolarAxisIndexChanged)));
		/// <summary>
		/// Without a parent view, only the index is stored. With one, -1 clears the axis, an
		/// in-range index selects that axis, and any other value throws with a localized message.
		/// </summary>
		internal static void OnAssignPolarAxisIndexChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			PolarEventMarker d = (PolarEventMarker)o;
			int iNew = (int)e.NewValue;

			ViewPolar viewParent = (ViewPolar)d.m_ViewAxisOwner;
			if (viewParent == null)
				d.m_iAssignPolarAxisIndex = iNew;
			if (viewParent != null)
			{
				AxisPolar axisOld = d.m_axisPolar;
				if (iNew == -1)
				{
					d.m_axisPolar = null;
				}
				else if (iNew >= 0 && iNew < viewParent.m_listAxesPolar.Count)
				{
					d.m_axisPolar = viewParent.m_listAxesPolar[iNew];
				}
				else
				{
					throw new Exception(Local.mudWpfChartingMvvm.mud[280]);
				}
				//sync
				d.m_iAssignPolarAxisIndex = iNew;
				// A dataset update is requested only when the axis reference actually changed.
				if (d.m_axisPolar != axisOld)
				{
					d.NeedDatasetUpdate(96, null);
				}
			}
		}


		/// <summary>
		/// Gets or sets angle value of event.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets angle value of event. This is a dependency property.")]
		public double AngleValue
		{
			get { return (double)GetValue(PolarEventMarker.AngleValueProperty); }
			set { SetValue(PolarEventMarker.AngleValueProperty, value); }
		}
		/// <summary>Static instance of <c>AngleValue DependencyProperty</c>.</summary>
		public static readonly DependencyProperty AngleValueProperty = DependencyProperty.Register(
					"AngleValue",
					typeof(double),
					typeof(PolarEventMarker),
					new PropertyMetadata(
						(double)0,
						new PropertyChangedCallback(OnAngleValueChanged)));
		internal static void OnAngleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			PolarEventMarker d = (PolarEventMarker)o;

			double dSet = (double)e.NewValue;
			// Skips values already held, such as those written back by EmitPositionChanged.
			if (d.m_dAngleUI == dSet)
				return;


			//ok, accept new angle setting, do not clip, etc..
			d.m_dAngleUI = dSet;
			// No wrapping is applied; for example, 450 degrees stays 450 and becomes about 7.85
			// radians.
			d.m_radAngleRL = MathRoutines.DegreesAsRadians(dSet);
			d.NotifyPositionChanged();
		}


		/// <summary>
		/// Gets or sets amplitude of event.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets amplitude of event. This is a dependency property.")]
		public double Amplitude
		{
			get { return (double)GetValue(PolarEventMarker.AmplitudeProperty); }
			set { SetValue(PolarEventMarker.AmplitudeProperty, value); }
		}
		/// <summary>Static instance of <c>Amplitude DependencyProperty</c>.</summary>
		public static readonly DependencyProperty AmplitudeProperty = DependencyProperty.Register(
					"Amplitude",
					typeof(double),
					typeof(PolarEventMarker),
					new PropertyMetadata(
						(double)0,
						new PropertyChangedCallback(OnAmplitudeChanged)));
		internal static void OnAmplitudeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			PolarEventMarker d = (PolarEventMarker)o;
			double dSet = (double)e.NewValue;
			// Skips values already held, such as those written back by EmitPositionChanged.
			if (d.m_dAmplitude == dSet)
				return;

			//ok, accept new amplitude setting, do not clip, etc..
			d.m_dAmplitude = dSet;
			d.NotifyPositionChanged();
		}

		/// <summary>
		/// Gets or sets how the marker should be clipped at the center of the graph.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets how the marker should be clipped at the center of the graph. This is a dependency property.")]
		public CenterClipping CenterClipping			
		{
			get { return (CenterClipping)GetValue(PolarEventMarker.CenterClippingProperty); }
			set { SetValue(PolarEventMarker.CenterClippingProperty, value); }
		}

		/// <summary>Static instance of <c>CenterClipping DependencyProperty</c>.</summary>
		public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register(
					"CenterClipping",
					typeof(CenterClipping),
					typeof(PolarEventMarker),
					new PropertyMetadata(
						CenterClipping.Center,
						new PropertyChangedCallback(OnCenterCopyPointChanged)));
		private static void OnCenterCopyPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			PolarEventMarker d = (PolarEventMarker)o;
			// A dataset update is requested only when SetCenterClippingVar reports a change.
			if (d.SetCenterClippingVar((CenterClipping)e.NewValue))
			{
				d.NeedDatasetUpdate(0, null);
			}
		}

		/// <summary>
		/// Stores the clipping mode and returns true only if it differs from the current one.
		/// </summary>
		internal bool SetCenterClippingVar(CenterClipping clipping)
		{
			if (m_CenterClipping != clipping)
			{
				m_CenterClipping = clipping;
				return true;
			}
			return false;
		}
	}
}
