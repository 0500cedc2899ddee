/*
 * Places a marker on a Smith chart by a real and an imaginary value. It keeps three forms of the
 * position in step: the stored fields, the RealValue/ImgValue dependency properties, and a pixel
 * point obtained from the Smith axis. Setting values converts them to pixels and signals the
 * change through EmitPosChanged. Dragging runs the other way: pointer pixels, optionally snapped
 * to a data point, are turned into values. Every conversion needs the axis reference, and
 * SetSubNodeOwners replaces that reference when the chart's Smith view axis changes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using ElvaRo.WPF.BindableCharting.SeriesRound;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Titles;
 
namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
	[System.Serializable()]
	[System.ComponentModel.Description("Polar axis event marker class.")]
	public class SmithEventMarker : RoundEventMarkerBase
	{
		 
		internal double m_dReal;
		internal double m_dImg;
		/// <summary>
		/// This pixel position is not serialized; OnDeserialized rebuilds it from the stored
		/// values.
		/// </summary>
		[System.NonSerialized()]
		internal ElvaRo.RenderingDefinitions.PointFloat m_pointCoords;
		[System.NonSerialized()]
		private bool m_bPositionDirty = true;
		 
		/// <summary>
		/// The axis is stored first because the final UpdatePosition call needs it to turn the
		/// values into pixels. Force is true, so a pair equal to the 0,0 defaults still gets pixels
		/// and a signal.
		/// </summary>
		public SmithEventMarker(ElvaRo.WPF.BindableCharting.Views.ViewSmith.ViewSmith owner, ElvaRo.WPF.BindableCharting.Axes.AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, ElvaRo.WPF.BindableCharting.PointInt offset): base(owner)
		{
			m_axisSmith = axis;
			Construct();
			SetLabel(label);
			SetSymbol(symbol);
			m_offset.m_iX = offset.X;
			m_offset.m_iY = offset.Y;
			this.SetCurrentValue(SymbolProperty, m_symbol);
			m_offset.SetCurrentValue(ElvaRo.WPF.BindableCharting.PointIntXY.XProperty, m_offset.m_iX);
			m_offset.SetCurrentValue(ElvaRo.WPF.BindableCharting.PointIntXY.YProperty, m_offset.m_iY);
			UpdatePosition(RealValue, ImgValue, true);
		}
		 
		/// <summary>
		/// Leaves the axis null, so no pixel conversion happens until SetSubNodeOwners assigns an
		/// axis.
		/// </summary>
		public SmithEventMarker(): base(null)
		{
		}
		 
		private void Construct()
		{
			 
			m_bVisible = true;
			this.SetCurrentValue(VisibleProperty, m_bVisible);
		} // Construct
		 
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		 
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			if(IsDisposed) return false;
			bool bDirty = base.SetSubNodeOwners(ownerNode);
			// Rebinding happens only when the chart reference is valid, a Smith view exists and
			// its axis differs from the cached one. The pixels are then recomputed from the stored
			// values.
			if(m_chart.IsValidRef() && m_chart.m_viewSmith != null && m_axisSmith != m_chart.m_viewSmith.Axis)
			{
				m_axisSmith = m_chart.m_viewSmith.Axis;
				UpdatePosition(true);
			}
			return bDirty;
		}
		 
		internal void UpdatePosition(bool force = true)
		{
			UpdatePosition(m_dReal, m_dImg, force);
		}
		 
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_pointCoords = new ElvaRo.RenderingDefinitions.PointFloat();
			UpdatePosition(true);
		}
		 
		protected override void SetItemDragPosition(int x, int y, bool finalPosition)
		{
			if(m_axisSmith == null) return;
			try
			{
				// The candidate position is the pointer plus the offset captured at drag start.
				ElvaRo.RenderingDefinitions.PointFloat coordsTemp = new ElvaRo.RenderingDefinitions.PointFloat(x + m_iDraggedOffsetStartX, y + m_iDraggedOffsetStartY);
				if(SnapToClosestPoint != MarkerSnapToType.Off)
				{
					// All mode searches around the raw pointer rather than the offset position,
					// and writes the result into coordsTemp by ref. In series mode, a NaN result
					// keeps the offset position.
					if(SnapToClosestPoint == MarkerSnapToType.All)
						m_axisSmith.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), ref coordsTemp);
					else
					{
						SeriesBaseRound series = this.SnapSeries;
						if(series != null && series.AllowMarkerSnapping)
						{
							double distMin = 0.0;
							ElvaRo.RenderingDefinitions.PointFloat ptTemp = m_axisSmith.m_ViewBase.FindClosestPoint(new ElvaRo.RenderingDefinitions.PointFloat(x, y), series, out distMin);
							if(!ptTemp.IsNaN) coordsTemp = ptTemp;
						}
					}
				}
				// Unmoved pixels are skipped, but the final call always commits so that a drop
				// without movement is still recorded.
				if(m_pointCoords != coordsTemp || finalPosition)
				{
					m_bPositionDirty = true;
					m_pointCoords = coordsTemp;
					if(finalPosition)
					{
						double imgValue;
						double realValue;
						m_axisSmith.CoordToValue(coordsTemp.X, coordsTemp.Y, out realValue, out imgValue, false);
						// The snapped pixel position is kept as it is. The drag steps already
						// stored these values, so the final event is raised here directly.
						SetImgRealPair(realValue, imgValue);
						m_bPositionDirty = false;
						EmitPosChanged();
					}
					else
					{
						// During the drag only the pixels drive the values; events carry the
						// values just stored.
						UpdatePositionFromCoords();
						EmitCoordsChanged();
					}
				}
			}
			catch
			{
				throw new Exception("Got error on position set");
			}
		}
		 
		/// <summary>
		/// positionChanged must be computed before SetImgRealPair overwrites the fields. During a
		/// drag the pixels are not recomputed, so the pointer position wins.
		/// </summary>
		private void UpdatePosition(double RealValue, double ImgValue, bool Force = false, bool RecalculatePoint = true)
		{
			bool positionChanged = (m_dReal != RealValue || m_dImg != ImgValue);
			SetImgRealPair(RealValue, ImgValue);
			m_bPositionDirty = false;
			if(m_axisSmith != null && m_interactionState != InteractionState.Drag && (Force || positionChanged))
			{
				if(RecalculatePoint)
				{
					float xOut;
					float yOut;
					m_axisSmith.ValueToCoord(RealValue, ImgValue, out xOut, out yOut, false);
					m_pointCoords = new ElvaRo.RenderingDefinitions.PointFloat(xOut, yOut);
				}
				EmitPosChanged(positionChanged);
			}
		}
		 
		private void UpdatePositionFromCoords()
		{
			if(m_axisSmith != null)
			{
				double realValue;
				double imgValue;
				m_axisSmith.CoordToValue(m_pointCoords.X, m_pointCoords.Y, out realValue, out imgValue, false);
				SetImgRealPair(realValue, imgValue);
			}
			m_bPositionDirty = false;
		}
		 
		/// <summary>
		/// The fields are written before the properties because the change callbacks read m_dReal
		/// and m_dImg. Example: for the pair (0.5, 0.2), RealValueChanged calls UpdatePosition(0.5,
		/// 0.2); positionChanged and Force are both false there, so nothing is signalled twice.
		/// </summary>
		private void SetImgRealPair(double RealValue, double ImgValue)
		{
			m_dReal = RealValue;
			m_dImg = ImgValue;
			this.SetCurrentValue(RealValueProperty, m_dReal);
			this.SetCurrentValue(ImgValueProperty, m_dImg);
		} // SetImgRealPair
		 
		public override string ToString()
		{
			return "";
		}
		 
		/// <summary>
		/// Used for intermediate drag steps; it returns the handler's CancelRendering.
		/// </summary>
		private bool EmitCoordsChanged()
		{
			if(PositionChanged != null)
			{
				SmithPositionChangedEventArgs pos = new SmithPositionChangedEventArgs
				{
					CancelRendering = false,
					Marker = this,
					NewPosition = new PointSmith(m_dReal, m_dImg, null)
				};
				PositionChanged(this, pos);
				return pos.CancelRendering;
			}
			else return false;
		} // EmitCoordsChanged
		 
		/// <summary>
		/// The properties are synced again first, so handlers that read RealValue or ImgValue see
		/// the values carried in the event.
		/// </summary>
		protected override bool EmitPositionChanged() {
			this.SetCurrentValue(RealValueProperty, m_dReal);
			this.SetCurrentValue(ImgValueProperty, m_dImg);
			if(PositionChanged != null)
			{
				SmithPositionChangedEventArgs pos = new SmithPositionChangedEventArgs
				{
					CancelRendering = false,
					Marker = this,
					NewPosition = new PointSmith(m_dReal, m_dImg, null)
				};
				PositionChanged(this, pos);
				return pos.CancelRendering;
			}
			else return false;
		}
		 
		/// <summary>
		/// The field target applies NonSerialized to the event's delegate, so subscribers are not
		/// serialized.
		/// </summary>
		[field: System.NonSerialized()]
		[System.ComponentModel.Description("Occurs when the X-axis position of the event marker has changed.")]
		public event PositionChangedEventHandler PositionChanged;
		[System.ComponentModel.Description("Delegate for event OnPositionChanged.")]
		public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);
		 
		#region Dependency Properties
		 
		[System.ComponentModel.Description("Gets or sets Imaginary value of event. This is a dependency property.")]
		public double ImgValue {
			get {
				return (double)GetValue(ImgValueProperty);
			}
			set {
				SetValue(ImgValueProperty, value);
			}
		} //  ImgValue
		 
		[System.ComponentModel.Description("Gets or sets RealValue value of event. This is a dependency property.")]
		public double RealValue {
			get {
				return (double)GetValue(RealValueProperty);
			}
			set {
				SetValue(RealValueProperty, value);
			}
		} // RealValue 
		 
		public static readonly System.Windows.DependencyProperty ImgValueProperty = System.Windows.DependencyProperty.Register("ImgValue", typeof(double), typeof(SmithEventMarker), new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(ImgValueChanged)));
		/// <summary>
		/// Pairs the new imaginary value with the stored real one. Example: with m_dReal 1,
		/// changing ImgValue from 0 to 0.3 calls UpdatePosition(1, 0.3), which converts to pixels
		/// and signals because the pair differs.
		/// </summary>
		internal static void ImgValueChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
			var eventMarker = (SmithEventMarker)d;
			var val = (double)e.NewValue;
			eventMarker.UpdatePosition(eventMarker.m_dReal, val, false, true);
		}
		public static readonly System.Windows.DependencyProperty RealValueProperty = System.Windows.DependencyProperty.Register("RealValue", typeof(double), typeof(SmithEventMarker), new System.Windows.PropertyMetadata(0.0, new System.Windows.PropertyChangedCallback(RealValueChanged)));
		internal static void RealValueChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
			var eventMarker = (SmithEventMarker)d;
			var val = (double)e.NewValue;
			eventMarker.UpdatePosition(val, eventMarker.m_dImg, false, true);
		}
		
		#endregion Dependency Properties
	}
}
