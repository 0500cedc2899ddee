using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
	/// <summary>
	/// Polar axis event marker base class
	/// </summary>
	[Serializable()]
	[Description("Polar event marker base class.")]
	public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
	{
		private MarkerSnapToType m_snapMode = MarkerSnapToType.None;

		//constant
		internal const float cfFlagStickThickness = 1f;

		//the series that this event marker is snapped to
		//object may be disposed during object lifetime of marker
		private WeakReference m_snapeSeries = new WeakReference(null);


		public RoundEventMarkerBase(ViewRoundBase owner) : base(owner)
		{			
			init();
		}

		private void init()
		{

		}

		/// <summary>
		/// Replaces any existing symbol, disposing the old one first, with a red, black and yellow
		/// 10 by 10 rectangle.
		/// </summary>
		protected override void CreateSymbol()
		{
			base.CreateSymbol();

			if (this.m_symbol != null)
				this.m_symbol.Dispose();
			


			this.m_symbol = new PointShapeStyle(this);

			//symbol
			ChartTools.CalcColor(ref m_symbol.m_color1UI, System.Windows.Media.Colors.Red, ref m_symbol.color1RL);
			ChartTools.CalcColor(ref m_symbol.m_color2UI, System.Windows.Media.Colors.Black, ref m_symbol.color2RL);
			ChartTools.CalcColor(ref m_symbol.m_color3UI, System.Windows.Media.Colors.Yellow, ref m_symbol.color3RL);

			this.m_symbol.m_enumLinearGradientDirection = Direction.Right;
			this.m_symbol.m_enumShape = Shape.Rectangle;
			this.m_symbol.m_dHeight = 10;
			this.m_symbol.m_dWidth = 10;


			// Fields are set before the dependency properties so the symbol's own state is
			// complete when its callbacks run.
			m_symbol.SetCurrentValue(PointShapeStyle.Color1Property, m_symbol.m_color1UI);
			m_symbol.SetCurrentValue(PointShapeStyle.Color2Property, m_symbol.m_color2UI);
			m_symbol.SetCurrentValue(PointShapeStyle.Color3Property, m_symbol.m_color3UI);
			m_symbol.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
			m_symbol.SetCurrentValue(PointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
			m_symbol.SetCurrentValue(PointShapeStyle.HeightProperty, m_symbol.m_dHeight);
			m_symbol.SetCurrentValue(PointShapeStyle.WidthProperty, m_symbol.m_dWidth);


			this.SetCurrentValue(RoundEventMarkerBase.SymbolProperty, m_symbol);
		}

		/// <summary>
		/// Flag sticks are drawn only for the two flag shapes.
		/// </summary>
		internal override bool UsesFlagSticks()
		{
			return m_symbol.m_enumShape == Shape.Flag || m_symbol.m_enumShape == Shape.FlagLightning;
		}

		internal override float GetSymbolHeightForDrawing()
		{
			return (float)m_symbol.m_dHeight;
		}

		internal override float GetSymbolWidthForDrawing()
		{
			return (float)m_symbol.m_dWidth;
		}

		internal override Shape GetSymbolShapeForDetectObjectsOnSurface()
		{
			if (m_symbol != null)
				return m_symbol.m_enumShape;
			return Shape.Rectangle;
		}

		/// <summary>
		/// Reuses one render data object and refreshes it from the symbol on every read.
		/// </summary>
		internal override SymbolRenderData SymbolRenderData
		{
			get
			{
				if (m_symbolRenderData == null)
					m_symbolRenderData = new SymbolRenderData();
				m_symbol.CopyToRenderData(ref m_symbolRenderData);
				return m_symbolRenderData;
			}
		}

		internal override int SymbolBitmapIndex
		{
			get
			{
				if (m_symbol != null)
					return m_symbol.m_iBitmapIndex;
				return -1;
			}
			set
			{
				if (m_symbol != null)
					m_symbol.m_iBitmapIndex = value;
			}
		}



		internal override bool CloneObjectFromNodeSecond(IChartNodeInt iChartNode)
		{
			bool bChanged = base.CloneObjectFromNodeSecond(iChartNode);
			return bChanged;
		}


		private void setSnapMode(MarkerSnapToType snapMode)
		{
			m_snapMode = snapMode;			
		}

		/// <summary>
		/// Sets series the event marker snaps to. This only has effect if Snapmode is set to Selected
		/// </summary>		
		public void SetSnapSeries(SeriesBaseRound snapSeries)
		{
			m_snapeSeries.Target = snapSeries;
		}

		/// <summary>
		/// Gets series the event marker is snapped to. This is not necessarily the same che series that was set using SetSnapSeries method because of reasons such as the source series being disposed
		/// </summary>
		public SeriesBaseRound GetSnapSeries()
		{
			return SnapSeries;
		}

		/// <summary>
		/// Series the event marker is snapped to. If the source series is no longer available, control is returned to the user
		/// </summary>
		protected SeriesBaseRound SnapSeries
		{
			get
			{
				// IsAlive guards against a collected series; the cast also yields null for any
				// non-round series.
				if (this.m_snapeSeries.IsAlive)
					return this.m_snapeSeries.Target as SeriesBaseRound;
				return null;
			}
			set
			{
				// The setter ignores series that belong to another view, and throws on null.
				if (value.OwnerView == this.m_ViewAxisOwner)
				{
					this.m_snapeSeries.Target = value;
				}
			}
		}


		#region Mouse position tracking
		

		protected virtual bool EmitPositionChanged()
		{
			return false;
		}

		/// <summary>
		/// Flag 32 always requests a redraw; flag 32768 is added only when a handler asked to
		/// cancel rendering, and only with a queue present and emitEvent set.
		/// </summary>
		internal void NotifyPositionChanged(bool emitEvent = true)
		{
			uint uiStateActiveVars = 32u;
			if (this.m_QueueAsynchronousTask != null && emitEvent && this.EmitPositionChanged())
			{
				uiStateActiveVars |= 32768u;
			}

			this.NeedDatasetUpdate(this, this, uiStateActiveVars, "");
		}
		#endregion

		internal override bool setUserTargetRequestDrag(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, IListUiBaseCreative target, bool flag1, bool flag2, bool flag3)
		{
			return base.setUserTargetRequestDrag(args, eventType, target, flag1, flag2, flag3);
		}


		public override String ToString()
		{
			return "";
		}

		/// <summary>
		/// Gets or sets marker snap type.<br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets marker snap type. This is a dependency property.")]
		public MarkerSnapToType SnapToClosestPoint
		{
			get { return (MarkerSnapToType)GetValue(RoundEventMarkerBase.SnapToClosestPointProperty); }
			set { SetValue(RoundEventMarkerBase.SnapToClosestPointProperty, value); }
		}
		/// <summary>Static instance of <c>SnapToClosestPoint DependencyProperty</c>.</summary>
		public static readonly DependencyProperty SnapToClosestPointProperty = DependencyProperty.Register(
					"SnapToClosestPoint",
					typeof(MarkerSnapToType),
					typeof(RoundEventMarkerBase),
					new PropertyMetadata(
						MarkerSnapToType.None,
						new PropertyChangedCallback(OnSnapToClosestPointChanged)));
		internal static void OnSnapToClosestPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RoundEventMarkerBase d = (RoundEventMarkerBase)o;
			MarkerSnapToType iNew = (MarkerSnapToType)e.NewValue;
			// Equal modes return early so no redundant dataset update is requested.
			if (d.m_snapMode == iNew)
				return;


			d.setSnapMode(iNew);

			d.NeedDatasetUpdate(0, null);
		}



		/// <summary>
		/// Gets or sets marker symbol.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets marker symbol. This is a dependency property.")]
		public PointShapeStyle Symbol
		{
			get { return (PointShapeStyle)GetValue(RoundEventMarkerBase.SymbolProperty); }
			set { SetValue(RoundEventMarkerBase.SymbolProperty, value); }
		}
		/// <summary>Static instance of <c>Symbol DependencyProperty</c>.</summary>
		public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
					"Symbol",
					typeof(PointShapeStyle),
					typeof(RoundEventMarkerBase),
					new PropertyMetadata(
						(PointShapeStyle)null,
						new PropertyChangedCallback(OnSymbolChanged)));
		internal static void OnSymbolChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RoundEventMarkerBase d = (RoundEventMarkerBase)o;
			PointShapeStyle set = (PointShapeStyle)e.NewValue;
			// The same instance returns early; a different one replaces the symbol and triggers an
			// update.
			if (d.m_symbol == set)
				return;

			d.SetCurrentValue_Symbol(set);			
			d.NeedDatasetUpdate(0, null);
		}


		public enum MarkerSnapToType
		{
			/// <summary>
			/// Marker will be located at the UI position it was put to
			/// </summary>
			None,
			/// <summary>
			/// Marker will be located on the closest points of the selected series
			/// </summary>
			Selected,
			/// <summary>
			/// Marker will be located on the closest points of any visible series
			/// </summary>
			All
		}
	}
}
