/*
 * Provides the shared base for Smith-chart axes: it maps impedance-style values (a real and an
 * imaginary part) to points on the unit circle and back, and holds the grid, tick and
 * reference-value settings used to draw them. Values are divided by m_dRefValue before the
 * unit-circle math and multiplied by it on the way back, so every coordinate conversion depends on
 * the current reference value. Dependency-property callbacks route each setting through a private
 * Set* helper, which updates the backing field and the dirty flags; the callback then invalidates
 * the owning view. Cached geometry lives in the NonSerialized DrawData fields and is released by
 * FreeDrawData. InteractiveDeviceStateChanged turns horizontal mouse drags over the axis line or
 * scale nib into new ReferenceValue values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;

namespace ElvaRo.WPF.BindableCharting.Axes
{
	/// <summary>
	/// Base class for axes that have the large diameter and small diameter.
	/// </summary>
	[Serializable()]
	[Description("Base class for smith axes.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public abstract class AxisSmithBase : AxisRoundBase
	{
		/// <summary>
		/// Owning Smith view, set by the owner constructor and by SetSubNodeOwners; ValueToCoord
		/// and CoordToValue throw while it is null, and drag scaling reads its content diameter.
		/// </summary>
		internal ViewSmithBase m_View;
		internal AxisTickStyleRound m_AngularTickStyle;

		#region DEFAULTS
		[NonSerialized]
		private const GridTypeSmith m_DefaultGridType = GridTypeSmith.Distance;
		private const double m_dDefaultGridSpacing = 80;
		private const bool m_bDefaultShowAbsoluteValues = true;
		#endregion

		#region FIELDS
		/// <summary>
		/// Divisor for all normalization; ReferenceValueChanged keeps the value actually stored
		/// here at 0.00000001 or more, so NormReal and NormImg never divide by zero through that
		/// path.
		/// </summary>
		internal const double m_dRefValueDefault = 50;
		protected internal double m_dRefValue = 50;
		/// <summary>
		/// Inverse of ClipGridInsideGraph: the property getter returns its negation and
		/// ClipGridInsideGraphChanged stores the negated new value.
		/// </summary>
		protected bool m_bDrawGridOutside;
		GridTypeSmith m_GridType;
		double m_dGridSpacing = 80;
		/// <summary>
		/// Owned by this axis: replacing or disposing the axis disposes the previous instance.
		/// </summary>
		internal GridOptionsSmith m_GridOptionsReal;
		internal GridOptionsSmith m_GridOptionsImg;
		protected bool m_bShowAbsValues = true;

		/// <summary>
		/// Cached render geometry, rebuilt after FreeDrawData sets the dirty flags and nulls these
		/// fields.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddIntersection;
		[NonSerialized]
		internal DrawData m_ddMidIntersection;
		[NonSerialized]
		internal List<DrawData> m_ddGridReal;
		[NonSerialized]
		internal List<DrawData> m_ddGridImg;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listRealLabels;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listImgLabels;

		/// <summary>
		/// Reference value captured on button down; drag scaling always starts from this snapshot,
		/// so repeated Moved events do not compound the change.
		/// </summary>
		[NonSerialized]
		double m_dOrigRefValue = 50;
		#endregion FIELDS

		#region Dependency properties
		public static readonly DependencyProperty GridRealProperty =
			DependencyProperty.Register("GridReal", typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, GridRealChanged));
		public static readonly DependencyProperty GridImgProperty =
			DependencyProperty.Register("GridImg", typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, GridImgChanged));
		public static readonly DependencyProperty AngularTickStyleProperty =
			DependencyProperty.Register("AngularTickStyle", typeof(AxisTickStyle), typeof(AxisSmithBase), new PropertyMetadata(null, AngularTickStyleChanged));
		public static readonly DependencyProperty ReferenceValueProperty =
			DependencyProperty.Register("ReferenceValue", typeof(double), typeof(AxisSmithBase), new PropertyMetadata(m_dRefValueDefault, ReferenceValueChanged));
		public static readonly DependencyProperty ClipGridInsideGraphProperty =
			DependencyProperty.Register("ClipGridInsideGraph", typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, ClipGridInsideGraphChanged));
		
		/// <summary>
		/// Its change callback is DiamAxisLineVisibleChanged, and the hit test in
		/// InteractiveDeviceStateChanged uses m_bDiamAxisLineVisible to decide whether the line can
		/// be grabbed.
		/// </summary>
		public static readonly DependencyProperty RealAxisLineVisibleProperty =
			DependencyProperty.Register("RealAxisLineVisible", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, DiamAxisLineVisibleChanged));
		public static readonly DependencyProperty GridTypeProperty =
			DependencyProperty.Register("GridType", typeof(GridTypeSmith), typeof(AxisSmithBase), new PropertyMetadata(m_DefaultGridType, GridTypeChanged));
		public static readonly DependencyProperty GridDivSpacingProperty =
			DependencyProperty.Register("GridDivSpacing", typeof(double), typeof(AxisSmithBase), new PropertyMetadata(m_dDefaultGridSpacing, GridDivSpacingChanged));
		public static readonly DependencyProperty ShowAbsoluteValuesProperty =
			DependencyProperty.Register("ShowAbsoluteValues", typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(m_bDefaultShowAbsoluteValues, ShowAbsoluteValuesChanged));
		#endregion
		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the RangeChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the RangeChanged event.")]
		public delegate void RangeChangedEventHandler(object sender, RangeChangedSmithEventArgs e);


		/// <summary>
		/// Range has changed.
		/// </summary>
		[Description("Range has changed.")]
		[field: NonSerialized]
		public event RangeChangedEventHandler RangeChanged;
		/// <summary>
		/// Fires only when range events are allowed and someone is subscribed, passing the
		/// reference value already stored in m_dRefValue.
		/// </summary>
		internal void RaiseRangeChangedEvent(ref bool cancelRendering)
		{
			if (m_bAllowRangeChangedEvent && RangeChanged != null)
				RangeChanged(this, new RangeChangedSmithEventArgs(this, m_dRefValue));
		}

		/// <summary>
		/// The delegate to use for handlers that receive the SupplyCustomRealString event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SupplyCustomRealString event.")]
		public delegate void SupplyCustomRealStringEventHandler(object sender, SupplyCustomRealStringEventArgs e);
		/// <summary>
		/// Event to format Real as a custom string.
		/// </summary>
		[Description("Event to format Real as a custom string.")]
		public event SupplyCustomRealStringEventHandler SupplyCustomRealString;

		/// <summary>
		/// The delegate to use for handlers that receive the SupplyCustomImgString event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SupplyCustomImgString event.")]
		public delegate void SupplyCustomImgStringEventHandler(object sender, SupplyCustomImgStringEventArgs e);
		/// <summary>
		/// Event to format imaginary value as a custom string.
		/// </summary>
		[Description("Event to format imaginary value as a custom string.")]
		public event SupplyCustomImgStringEventHandler SupplyCustomImgString;
		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisSmithBase"/> class. 
		/// </summary>
		/// <param name="owner">ViewSmith that owns this axis.</param>
		protected AxisSmithBase(ViewSmithBase owner) : base(owner)
		{
			// Stored before base construction finishes using it, so coordinate conversions have a
			// view from the start.
			m_View = owner;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisSmithBase"/> class. 
		/// </summary>
		protected AxisSmithBase()
		{
		}
		/// <summary>
		/// The real grid options must be created before the imaginary ones, because
		/// CreateGridOptionsImg copies its color from m_GridOptionsReal. The SetCurrentValue calls
		/// then push the same instances into the dependency properties; the change callbacks see
		/// identical instances and do no further work.
		/// </summary>
		protected override void Construct()
		{
			#region Default AngularTickStyle
			CreateAngularTickStyle();
			#endregion

			#region Default GridTypes
			CreateGridOptionsReal();
			CreateGridOptionsImg();
			#endregion

			SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);

			SetCurrentValue(GridRealProperty, m_GridOptionsReal);
			SetCurrentValue(GridImgProperty, m_GridOptionsImg);
			base.Construct();
		}
		/// <summary>
		/// Resets the drag snapshot because it is not serialized; a real value is captured again on
		/// the next button down.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			//m_dOrigRefValue is used only when axis is dragged. Otherwise doesn't need to be serialized
			m_dOrigRefValue = m_dRefValueDefault;
		}
		/// <summary>
		/// Owned children are disposed only on an explicit dispose, but the references are cleared
		/// in both cases so a finalizer pass holds nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_listRealLabels != null)
					m_listRealLabels.DisposeAllAndClear();
				if (m_listImgLabels != null)
					m_listImgLabels.DisposeAllAndClear();
				if (m_AngularTickStyle != null)
					m_AngularTickStyle.Dispose();
				if (m_GridOptionsReal != null)
					m_GridOptionsReal.Dispose();
				if (m_GridOptionsImg != null)
					m_GridOptionsImg.Dispose();
			}

			m_listRealLabels = null;
			m_listImgLabels = null;
			m_GridOptionsReal = null;
			m_GridOptionsImg = null;
			m_cursorAxisDrag = null;
			m_AngularTickStyle = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// The previous platform font is disposed before a new one replaces it, then mirrored into
		/// LabelsFontProperty so the property and the field agree.
		/// </summary>
		protected override void CreateLabelsFont()
		{
			m_labelsFont = DefaultFonts.Create(FontUsage.AxisSmithBaseLabels);
			if (m_labelsFontRef != null)
				m_labelsFontRef.Dispose();
			m_labelsFontRef = m_labelsFont.ToPlatFont(this);
			SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
		}


		/// <summary>
		/// Defaults are written to the fields first and then mirrored into the tick style's
		/// dependency properties, so reading the properties gives the same values the renderer
		/// uses: an 8-pixel line, the major tick color and Near alignment.
		/// </summary>
		void CreateAngularTickStyle()
		{
			if (m_AngularTickStyle != null)
				m_AngularTickStyle.Dispose();

			m_AngularTickStyle = new AxisTickStyleRound(this);
			m_AngularTickStyle.m_iLineLength = 8;
			ChartTools.SetColor(ref m_AngularTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_AngularTickStyle.m_color);
			m_AngularTickStyle.m_enumAlignment = Alignment.Near;
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_AngularTickStyle.m_iLineLength);
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_AngularTickStyle.m_colorUI);
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_AngularTickStyle.m_enumAlignment);
			SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);
		}
		/// <summary>
		/// Uses the major tick color with a third of its alpha; for example an alpha of 255 gives
		/// 85, so the grid draws fainter than the ticks.
		/// </summary>
		protected virtual void CreateGridOptionsReal()
		{
			if (m_GridOptionsReal != null)
				m_GridOptionsReal.Dispose();

			m_GridOptionsReal = new GridOptionsSmith(this);
			ColorRD c = ColorRD.FromArgb(DefaultColors.AxisMajorDivTick.A / 3, DefaultColors.AxisMajorDivTick.R, DefaultColors.AxisMajorDivTick.G, DefaultColors.AxisMajorDivTick.B);
			ChartTools.SetColorRD(ref m_GridOptionsReal.m_color, c, ref m_GridOptionsReal.m_colorUI);
		}
		/// <summary>
		/// Copies the real grid's color, so m_GridOptionsReal must already exist when this runs.
		/// </summary>
		protected virtual void CreateGridOptionsImg()
		{
			if (m_GridOptionsImg != null)  
				m_GridOptionsImg.Dispose();

			m_GridOptionsImg = new GridOptionsSmith(this);
			ChartTools.SetColorRD(ref m_GridOptionsImg.m_color, m_GridOptionsReal.m_color, ref m_GridOptionsImg.m_colorUI);
		}
		/// <summary>
		/// Uses the base angular grid at a quarter of its alpha (255 becomes 63) and hides it by
		/// default.
		/// </summary>
		protected override void CreateGridOptionsAngular()
		{
			base.CreateGridOptionsAngular();
			ColorRD c = ColorRD.FromArgb(m_gridOptionsAngular.m_color.A / 4, m_gridOptionsAngular.m_color);
			ChartTools.SetColorRD(ref m_gridOptionsAngular.m_color, c, ref m_gridOptionsAngular.m_colorUI);
			m_gridOptionsAngular.Visible = false;
		}
		#endregion
		#region Functions
		/// <summary>
		/// Setting both dirty flags before disposing makes the next draw rebuild the axis and grid
		/// geometry instead of using the nulled caches.
		/// </summary>
		internal override void FreeDrawData()
		{
			m_bIsAxisDrawDataDirty = true;
			m_bIsGridDrawDataDirty = true;
			m_ddIntersection.NullSafeDispose();
			m_ddIntersection = null;
			m_ddMidIntersection.NullSafeDispose();
			m_ddMidIntersection = null;
			DrawData.Dispose(m_ddGridReal);
			DrawData.Dispose(m_ddGridImg);
			m_ddGridReal = null;
			m_ddGridImg = null;
			DrawData.DisposeAndNull(ref m_ddGridAngular);
			DrawData.DisposeAndNull(ref m_ddAxis);
			base.FreeDrawData();
		}

		/// <summary>
		/// A tick style change discards the cached angular tick geometry, which makes
		/// IsGridDrawDataDirty report true while ticks are visible. The change is then relayed
		/// upward with this axis as the relayer.
		/// </summary>
		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
		{
			if (source == m_AngularTickStyle)
			{
				m_bIsAxisDrawDataDirty = true;
				m_ddAngularTicks.NullSafeDispose();
				m_ddAngularTicks = null;
			}
			if (relayer == m_scaleNib)
				m_bIsAxisDrawDataDirty = true;

			base.ChildPropertyChanged(this, source, flags, param);
		}

		/// <summary>
		/// The grid must be rebuilt if flagged, if either grid's line settings changed, or if
		/// visible ticks or labels have no cached geometry. A null m_AngularTickStyle counts as
		/// having no visible ticks.
		/// </summary>
		internal bool IsGridDrawDataDirty
		{
			get
			{
				return m_bIsGridDrawDataDirty ||
					this.m_GridOptionsReal != null && this.m_GridOptionsReal.m_bIsGridlineSettingsDirty ||
					this.m_GridOptionsImg != null && this.m_GridOptionsImg.m_bIsGridlineSettingsDirty ||
					(this.m_AngularTickStyle != null && this.m_AngularTickStyle.Visible && m_ddAngularTicks == null) ||
					(m_bAngularLabelsVisible && m_ddGridAngular == null);
			}
		}

		/// <summary>
		/// Acts only on a real change: it stores the value, raises RangeChanged, and then
		/// propagates flag 128 through ChildPropertyChanged unless the raise set b to true.
		/// </summary>
		void SetRefValue(double value)
		{
			if (m_dRefValue != value)
			{
				m_dRefValue = value;
				bool b = false;
				RaiseRangeChangedEvent(ref b);
				if (!b)
				{
					ChildPropertyChanged(this, this, 128u, string.Empty);
				}
			}
		}
		/// <summary>
		/// Labels depend on this choice, so the grid is always marked dirty, even when the value is
		/// unchanged.
		/// </summary>
		void SetShowAbsValues(bool value)
		{
			m_bShowAbsValues = value;
			m_bIsGridDrawDataDirty = true;
		}
		/// <summary>
		/// A null value installs freshly created default options instead of leaving the real grid
		/// without options. A non-null value disposes the old instance and adopts the new one.
		/// Returns true on any change, so the callback invalidates the view.
		/// </summary>
		bool SetRealGridOptions(GridOptionsSmith value)
		{
			if (m_GridOptionsReal != value)
			{
				if (value == null)
				{
					CreateGridOptionsReal();
				}
				else
				{
					if (m_GridOptionsReal != null)
						m_GridOptionsReal.Dispose();
					m_GridOptionsReal = value;
					if (m_GridOptionsReal != null)
						m_GridOptionsReal.SetSubNodeOwners(this);
				}
				return true;
			}
			return false;
		}
		bool SetImgGridOptions(GridOptionsSmith value)
		{
			if (m_GridOptionsImg != value)
			{
				if (value == null)
				{
					CreateGridOptionsImg();
				}
				else
				{
					if (m_GridOptionsImg != null)
						m_GridOptionsImg.Dispose();
					m_GridOptionsImg = value;
					if (m_GridOptionsImg != null)
						m_GridOptionsImg.SetSubNodeOwners(this);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true only when a non-null style is adopted and re-parented; null is stored and
		/// reports false. The callback invalidates regardless of the return value.
		/// </summary>
		bool SetAngularTickStyle(AxisTickStyleRound value)
		{
			if (m_AngularTickStyle == value)
				return false;
			m_AngularTickStyle = value;
			if (m_AngularTickStyle != null)
			{
				m_AngularTickStyle.SetSubNodeOwners(this);
				return true;
			}
			return false;
		}
		bool SetGridType(GridTypeSmith value)
		{
			if (m_GridType != value)
			{
				m_GridType = value;
				m_bIsGridDrawDataDirty = true;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Spacing only shapes the grid when the type is Distance, so only then is the grid marked
		/// dirty. The method still returns true, so the view is invalidated either way.
		/// </summary>
		bool SetGridSpacing(double dSpacing)
		{
			if (m_dGridSpacing != dSpacing)
			{
				m_dGridSpacing = dSpacing;
				if (m_GridType == GridTypeSmith.Distance)
					m_bIsGridDrawDataDirty = true;
				return true;
			}
			return false;
		}
		bool SetDrawGridOutside(bool value)
		{
			if (value != m_bDrawGridOutside)
			{
				m_bDrawGridOutside = value;
				m_bIsGridDrawDataDirty = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Re-raises on behalf of this axis: the sender seen by subscribers is the axis, not o.
		/// </summary>
		protected void AxisEventToString(object o, SupplyCustomImgStringEventArgs args)
		{
			if (SupplyCustomImgString != null)
				SupplyCustomImgString(this, args);
		}
		protected void AxisEventToString(object o, SupplyCustomRealStringEventArgs args)
		{
			if (SupplyCustomRealString != null)
				SupplyCustomRealString(this, args);
		}

		/// <summary>
		/// A null owner is accepted and clears m_View; a non-null owner that is not a ViewSmithBase
		/// throws ArgumentException. Any grid option re-parenting marks the grid dirty, and the
		/// result is the OR of every child's result.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bChanged = base.SetSubNodeOwners(ownerNode);
			ViewSmithBase view = ownerNode as ViewSmithBase;
			if (view == null && ownerNode != null)
				throw new ArgumentException("Owner of Smith axis must be smith view.");
			m_View = view;

			bool bGridOptionChanged = false;

			if (m_AngularTickStyle != null)
				bChanged |= m_AngularTickStyle.SetSubNodeOwners(this);
			if (m_title != null)
				bChanged |= m_title.SetSubNodeOwners(this);
			if (m_units != null)
				bChanged |= m_units.SetSubNodeOwners(this);
			
			if(m_GridOptionsReal != null)
				bGridOptionChanged |= m_GridOptionsReal.SetSubNodeOwners(this);
			if (m_GridOptionsImg != null)
				bGridOptionChanged |= m_GridOptionsImg.SetSubNodeOwners(this);
			bChanged |= bGridOptionChanged;
			if (bGridOptionChanged)
				m_bIsGridDrawDataDirty = true;
			if (m_scaleNib != null)
				bChanged |= m_scaleNib.SetSubNodeOwners(this);
			return bChanged;
		}

		/// <summary>
		/// Hit testing runs in priority order: scale nib (only while mouse scaling is allowed),
		/// then the axis line, then the circumference. Outside the graph area the state stays Free.
		/// The base call always passes true for dontAllowCursorChange, so the base never changes
		/// the cursor from here.
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange, bool bIsOutsideGraphArea, bool isCursorInsideResizingMargin)
		{
			if (!m_bVisible)
				return false;

			base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, true, bIsOutsideGraphArea, isCursorInsideResizingMargin);

			m_prevMouseOverState = m_mouseOverState;
			m_mouseOverState = MouseOverState.Free;
			if (!bIsOutsideGraphArea)
			{
				if (m_bAllowMouseScaling && DevicePositionOverScaleNib(m_rectScaleNibMax, eventArgs))
					m_mouseOverState = MouseOverState.OverScaleNibMax;
				else if (m_bDiamAxisLineVisible && PositionOverlapAxis(m_iMouseX, m_iMouseY))
					m_mouseOverState = MouseOverState.OverAxis;
				else if (m_bAngularAxisCircleVisible && PositionOverlapCircumference(m_iMouseX, m_iMouseY))
					m_mouseOverState = MouseOverState.OverCircumference;
			}

			if (m_mouseOverState != MouseOverState.Free)
				HandleOver();
			else
				HandleNotOver();

			if (m_mouseOverState != MouseOverState.Free && m_interactionState == UserInteractiveObject.InteractionState.Idle)
				m_interactionState = UserInteractiveObject.InteractionState.IdleOver;

			if (m_prevMouseOverState != m_mouseOverState)
				m_bRefreshDraw = true;

			// On button down the reference value is snapshotted and the drag mode chosen. Outside
			// the axis or nib, the axis drops back to IdleOver and no drag starts. The event is
			// consumed by returning true.
			if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
			{
				if (eventType == UserInteractiveDeviceEventType.ButtonDown)
				{
					m_dOrigRefValue = m_dRefValue;
					switch (m_mouseOverState)
					{
						case MouseOverState.OverAxis:
							if (m_bAllowMouseScaling)
								m_state = State.DragAxis;
							break;
						case MouseOverState.OverScaleNibMax:
							if (m_bAllowMouseScaling)
								m_state = State.DragScaleMax;
							break;
						default:
							m_state = State.Idle;
							m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
							break;
					}
					m_bRefreshDraw = true;
					return true;
				}
				if (eventType == UserInteractiveDeviceEventType.Moved)
					m_interactionState = UserInteractiveObject.InteractionState.Drag;
			}

			// Only horizontal movement counts. The delta is the press x minus the current x. For
			// the scale nib the sign is flipped unless the nib is reversed.
			if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				double dDelta = m_iMouseDownX - m_iMouseX;
				switch (m_state)
				{
					case State.DragAxis:
					case State.DragScaleMax:
						if (m_state != State.DragAxis && !m_scaleNib.Reversed)
							dDelta *= -1;
						// The delta is scaled by the content diameter. With a snapshot of 50 and a
						// diameter of 400, a delta of -100 gives factor 0.25 and 50*(1-0.25) =
						// 37.5, while +100 gives 50^1.25 ≈ 133. A negative delta larger than the
						// diameter makes the product negative, which ReferenceValueChanged raises
						// to 0.00000001.
						if (m_bAllowMouseScaling)
						{
							double dFactor = Math.Abs(dDelta / m_View.m_dContentDiameter);
							if (dDelta < 0)
								ReferenceValue = m_dOrigRefValue * (1 - dFactor);
							else
								ReferenceValue = Math.Pow(m_dOrigRefValue, 1 + dFactor);
						}
						break;
					case State.Idle:
						break;
				}
				m_bRefreshDraw = true;
				return true;
			}

			// After release the axis stays in Release while the pointer remains over it, and
			// returns to Idle once it moves away. Every other state resets the drag mode to Idle.
			if (m_interactionState == UserInteractiveObject.InteractionState.Release)
			{
				if (m_mouseOverState == MouseOverState.Free)
					m_interactionState = UserInteractiveObject.InteractionState.Idle;
			}
			else
			{
				m_state = State.Idle;
				if (m_mouseOverState == MouseOverState.Free)
					m_interactionState = UserInteractiveObject.InteractionState.Idle;
			}

			// Reports a change only when the interaction state differs from m_enumPrevState.
			return m_interactionState != m_enumPrevState;
		}

		#endregion

		#region Event change functions
		/// <summary>
		/// The cast requires an AxisTickStyleRound or null, although the property is registered as
		/// AxisTickStyle. Flag 1024 is passed to the view.
		/// </summary>
		internal static void AngularTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = (AxisSmithBase)d;
			AxisTickStyleRound newValue = (AxisTickStyleRound)e.NewValue;
			if (_this.m_AngularTickStyle != newValue)
			{
				_this.SetAngularTickStyle(newValue);
				_this.InvalidateChart(1024u);
			}
		}


		/// <summary>
		/// The view is invalidated only when the options actually changed and the axis is attached
		/// to a view.
		/// </summary>
		static void GridRealChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (_this.SetRealGridOptions(e.NewValue as GridOptionsSmith))
				if (_this.m_View != null)
					_this.InvalidateChart(0u);
		}
		static void GridImgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (_this.SetImgGridOptions(e.NewValue as GridOptionsSmith))
				if (_this.m_View != null)
					_this.InvalidateChart(0u);
		}

		/// <summary>
		/// The clamp applies only to m_dRefValue; the dependency property keeps the value as
		/// assigned, so a ReferenceValue set to -5 reads back as -5 while conversions use
		/// 0.00000001.
		/// </summary>
		static void ReferenceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
			{
				_this.SetRefValue(Math.Max((double)e.NewValue, 0.00000001)); //RefValue cannot be <= 0
				_this.InvalidateChart(0u);
			}
		}
		/// <summary>
		/// The property means "clip", while the field means "draw outside", so the new value is
		/// negated before it is stored.
		/// </summary>
		static void ClipGridInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
				if (_this.SetDrawGridOutside(!(bool) e.NewValue))
					_this.InvalidateChart(0u);
				
		}

		static void GridTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
				if (_this.SetGridType((GridTypeSmith)e.NewValue))
					_this.InvalidateChart(0u);
		}
		static void GridDivSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
				if (_this.SetGridSpacing((double)e.NewValue))
					_this.InvalidateChart(0u);
		}

		static void ShowAbsoluteValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase _this = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
			{
				_this.SetShowAbsValues((bool) e.NewValue);
				_this.InvalidateChart(0u);
			}
		}

		#endregion
		#region Coordinate Calculating

		internal static readonly double m_dMinRealVal = 0;
		internal static readonly double m_dMaxRealVal = double.MaxValue;

		/// <summary>
		/// Does nothing while the axis has no view base, which keeps the property callbacks
		/// harmless before attachment.
		/// </summary>
		void InvalidateChart(uint flags) 
		{
			if (m_ViewBase != null)
				m_ViewBase.InvalidateChart(flags, null);
		}

		/// <summary>
		/// PointSmith values go straight through, any other IPointSmith is copied into a temporary
		/// PointSmith, and anything else yields PointFloat.NaNPoint.
		/// </summary>
		public override PointFloat ValueToCoord(IPointRound value, bool useDIP = true)
		{
			if (value is PointSmith)
				return ValueToCoord((PointSmith)value, useDIP);

			IPointSmith smithPoint = value as IPointSmith;
			if (smithPoint != null)
				return ValueToCoord(new PointSmith(smithPoint.RealValue, smithPoint.ImgValue, null), useDIP);

			return PointFloat.NaNPoint;
		}

		/// <summary>
		/// Normalizes by the reference value, maps to unit-circle coordinates, then lets the view
		/// scale those to pixels (DIP or not). The normalized temporary is disposed by the using
		/// block.
		/// </summary>
		public PointFloat ValueToCoord(PointSmith value, bool useDIP = true)
		{
			if (m_View == null)
				throw new ArgumentException("Axis does not have view assigned.");

			PointFloat coord;
			using (PointSmith normalized = value.Normalized(m_dRefValue))
			{
				coord = NormValueToUCValue(normalized);
				m_View.UCValueToCoord(ref coord, useDIP);
			}
			return coord;
		}

		public void ValueToCoord(double real, double imaginary, out float x, out float y, bool useDIP = true)
		{
			using (PointSmith value = new PointSmith(real, imaginary, null))
			{
				PointFloat coord = ValueToCoord(value, useDIP);
				x = coord.X;
				y = coord.Y;
			}
		}

		/// <summary>
		/// This is the exact reverse of ValueToCoord: view pixels become unit-circle coordinates,
		/// then a normalized point, then absolute values multiplied by the reference value.
		/// </summary>
		public PointSmith CoordToValue(PointFloat coord, bool useDIP = true)
		{
			if (m_View == null)
				throw new ArgumentException("Axis is not assigned to any view.");

			m_View.CoordsToUCValue(ref coord, useDIP);
			PointSmith value = UCValueToNormedValue(coord);
			value.UnNormalize(m_dRefValue);
			return value;
		}

		public void CoordToValue(float x, float y, out double real, out double imaginary, bool useDIP = true)
		{
			PointSmith value = CoordToValue(new PointFloat(x, y), useDIP);
			real = value.m_Real;
			imaginary = value.m_Img;
		}

		#region Major Calculating

		/// <summary>
		/// Normalization divides by the reference value; with 50, an input of 100 becomes 2. The
		/// Abs* methods below multiply it back.
		/// </summary>
		protected internal double NormImg(double Img)
		{
			return Img / m_dRefValue;
		}

		protected internal double NormReal(double Real)
		{
			return Real / m_dRefValue;
		}

		protected double AbsImg(double Img)
		{
			return Img * m_dRefValue;
		}

		protected internal double AbsReal(double Real)
		{
			return Real * m_dRefValue;
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// Real and imaginary parts share one scale factor, so the real-part helpers serve for
		/// both.
		/// </summary>
		public double NormToAbs(double value)
		{
			return AbsReal(value);
		}

		public double AbsToNorm(double value)
		{
			return NormReal(value);
		}

		/// <summary>
		/// Radius of a constant-reactance circle, 1/x in unit radii; x = 1 gives 1, and x = 0 gives
		/// infinity under double division.
		/// </summary>
		internal static double NormImgToRad(double imaginary, double unitRadius = 1)
		{
			return (1 / imaginary) * unitRadius;
		}

		/// <summary>
		/// Radius of a constant-resistance circle, 1/(1+r); r = 0 gives the full circle (1) and r =
		/// 1 gives 0.5.
		/// </summary>
		internal static double NormRealToRad(double Real, double UnitRadius = 1)
		{
			return (1 / (1 + Real)) * UnitRadius;
		}

		/// <summary>
		/// These two invert the radius formulas above, so RadToNormReal(NormRealToRad(r)) returns
		/// r.
		/// </summary>
		internal static double RadToNormImg(double Radius, double UnitRadius = 1)
		{
			return UnitRadius / Radius;
		}

		internal static double RadToNormReal(double Radius, double UnitRadius = 1)
		{
			return UnitRadius / Radius - 1;
		}
		#endregion
		/// <summary>
		/// Gets the Unit Circle Coordinates of the SmithValue.
		/// </summary>
		/// <param name="point">Non-normalized coordinates.</param>
		/// <returns>Unit-Circle Coords.</returns>
		public PointFloat ValueToUCValue(IPointSmith point) 
		{
			PointSmith value;
			// A PointSmith that is already normalised is used as it is; otherwise it goes through
			// Normalized.
			if(point is PointSmith )
			{
				value = point as PointSmith;
				if (!value.m_bNormalized)
					value = value.Normalized(m_dRefValue);
			}
			else
			{
				// A non-PointSmith input is copied and normalized in place, so the caller's point
				// is not modified.
				value = new PointSmith(point);
				value.Normalize(m_dRefValue);
			}
			return NormValueToUCValue(value);
		}

		internal PointFloat NormValueToUCValue(PointSmith point)
		{
			return NormValueToUCValue(new PointDouble(point.m_Real, point.m_Img));
		}

		/// <summary>
		/// The point lies on the resistance circle of radius a centred at (1-a, 0), at angle
		/// 2*atan2(b, a). For r=0, x=1: a=1, b=1, the angle is a half turn divided by two, and the
		/// result is (0, 1). For r=1, x=0: b is infinite, the angle is a half turn, and the result
		/// is (0, 0), the centre.
		/// </summary>
		internal PointFloat NormValueToUCValue(PointDouble point)
		{
			double a = AxisSmithBase.NormRealToRad(point.X);
            double b = AxisSmithBase.NormImgToRad(point.Y);
            double value = 2 * Math.Atan2(b, a);
            double num = Math.Cos(value) * a;
            double num2 = Math.Sin(value) * a;
            return new PointFloat((float) (1 - a + num), (float) num2);
		}

		/// <summary>
		/// Shifts the origin to (1, 0), where every resistance and reactance circle meets. Halving
		/// the distance and projecting by the angle gives each circle's radius, which is converted
		/// back to normalized values. For (0, 1): distance √2 and angle π/4 give a resistance
		/// radius of 1 (r = 0) and a reactance radius of 1 (x = 1).
		/// </summary>
		internal PointSmith UCValueToNormedValue(PointFloat Coords)
		{
            double num = Coords.X - 1.0;
            double y = Coords.Y;
            double radius = Math.Sqrt(Math.Pow(num, 2.0) + Math.Pow(y, 2.0));
            double num2 = Math.Atan2(y, -num);
            double normReal = radius / 2.0 / Math.Cos(num2);
            double value = 1.5707963267948966 - num2;
            double normImaginary = radius / 2.0 / Math.Cos(value);
            // The result is marked as normalized, so ValueToUCValue would use it as is and
            // CoordToValue must un-normalize it.
            return new PointSmith(AxisSmithBase.RadToNormReal(normReal), AxisSmithBase.RadToNormImg(normImaginary), null) { m_bNormalized = true };
		}

		#region ToString Functions

		/// <summary>
		/// Returns a string representation of this AxisSmith.
		/// </summary>
		/// <returns>String representation of this AxisSmith.</returns>
		public override string ToString()
		{
			// Always returns an empty string.
			return "";
		}

		#endregion

		internal override ElvaRo.RenderingDefinitions.PointFloat CalculateDraggedTitlePositionRound(Titles.BorderedFilledTitle title)
		{
			// Uses the title's stored value position and asks for non-DIP coordinates before
			// converting to the render point type.
			return ValueToCoord(new PointSmith(title.m_pointMouseMoveValuePosition.m_X, title.m_pointMouseMoveValuePosition.m_Y), false).RDConv();
		}

		internal override AngularGridSettings GetAngularGridSettings()
		{
			// Without a tick style the settings fall back to hidden ticks, width 1, color 0,
			// length 5 and Near alignment.
			return new AngularGridSettings
			               	{
			               		TicksVisible = m_AngularTickStyle != null && m_AngularTickStyle.m_bVisible,
			               		TickMarkWidth = m_AngularTickStyle != null ? m_AngularTickStyle.TickMarkWidth : 1,
			               		TickColor = m_AngularTickStyle != null ? m_AngularTickStyle.m_color.ToArgb() : 0,
			               		TickLength = m_AngularTickStyle != null ? m_AngularTickStyle.m_iLineLength : 5,
			               		InnerCircleRadiusFactor = 0,
			               		AllowAngularLabelRepositioning = false,
			               		TickAlignment = m_AngularTickStyle != null ? m_AngularTickStyle.m_enumAlignment : Alignment.Near
			               	};
		}

		internal override int GetTickLineLengthPx()
		{
			// With no tick style there is no tick line to reserve space for, so 0 is returned.
			if (m_AngularTickStyle == null)
				return 0;
			return m_AngularTickStyle.m_iLineLength;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gridline options for the real-part grid.
		/// </summary>
		[Description("Gridline options for the real-part grid.")]
		public GridOptionsSmith GridReal
		{
			get
			{
				return (GridOptionsSmith) GetValue(GridRealProperty);
			}
			set
			{
				SetValue(GridRealProperty, value);
			}
		}

		/// <summary>
		/// Gridline options for the imaginary-part grid.
		/// </summary>
		[Description("Gridline options for the imaginary-part grid.")]
		public GridOptionsSmith GridImg
		{
			get
			{
				return (GridOptionsSmith) GetValue(GridImgProperty);
			}
			set
			{
				SetValue(GridImgProperty, value);
			}
		}

		#region AngularTickStyle

		/// <summary>
		/// Angular ticks style.
		/// </summary>
		[Description("Angular ticks style.")]
		public AxisTickStyleRound AngularTickStyle
		{
			get
			{
				return (AxisTickStyleRound) (GetValue(AngularTickStyleProperty));
			}
			set
			{
				SetValue(AngularTickStyleProperty, value);
			}
		}

		#endregion

		#region ReferenceValue

		/// <summary>
		/// Axis reference value.
		/// </summary>
		[Description("Axis reference value.")]
		public double ReferenceValue
		{
			get
			{
				// Returns the value as assigned; the clamped value used by conversions is in
				// m_dRefValue.
				return (double) (GetValue(ReferenceValueProperty));
			}
			set
			{
				SetValue(ReferenceValueProperty, value);
			}
		}

		#endregion

		#region ClipGridInsideGraph

		/// <summary>
		/// Defines if the gridline is visible outside the chart circle.
		/// </summary>
		[Description("Defines if the gridline is visible outside the chart circle.")]
		public bool ClipGridInsideGraph
		{
			get
			{
				// Reads the backing field rather than the dependency property, so the value
				// reflects the last change the callback accepted.
				return !m_bDrawGridOutside;
			}
			set
			{
				SetValue(ClipGridInsideGraphProperty, value);
			}
		}

		#endregion

		#region RealAxisLineVisible

		/// <summary>
		/// Gets or sets if Real axis is visible. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if Real axis is visible. This is a dependency property.")]
		public bool RealAxisLineVisible
		{
			get
			{
				return (bool) (GetValue(RealAxisLineVisibleProperty));
			}
			set
			{
				SetValue(RealAxisLineVisibleProperty, value);
			}
		}

		#endregion

		#region GridType

		/// <summary> Defines how the used gridlines are defined. </summary>
		[Description(" Defines how the grid is defined. .")]
		public GridTypeSmith GridType
		{
			get
			{
				// This getter, and those of GridDivSpacing and ShowAbsoluteValues, read fields the
				// change callbacks update, not the dependency property store.
				return m_GridType;
			}
			set
			{
				SetValue(GridTypeProperty, value);
			}
		}

		#endregion

		#region GridDivSpacing

		/// <summary> Approximate distance between gridlines in the chart. </summary>
		/// <remarks>Spacing only works with GridType = Distance.</remarks>
		[Description("Approximate distance between gridlines.")]
		public double GridDivSpacing
		{
			get
			{
				return m_dGridSpacing;
			}
			set
			{
				SetValue(GridDivSpacingProperty, value);
			}
		}
		#endregion

		#region ShowAbsoluteValues
		/// <summary>
		/// Determines if the axis shows absolute or normalized values.
		/// </summary>
		[Description("Determines if the axis shows absolute or normalized values.")]
		public bool ShowAbsoluteValues
		{
			get
			{
				return m_bShowAbsValues;
			}
			set
			{
				SetValue(ShowAbsoluteValuesProperty, value);
			}
		}
		#endregion

		#endregion
		protected override Freezable CreateInstanceCore()
		{
			return null;
		}
		#region Helper functions
		/// <summary>
		/// The count is always stored, but the view is invalidated only for a positive count, using
		/// the same flag 1024 as a tick style change.
		/// </summary>
		protected override void SetGridDivCount(int iNew)
		{
			m_iGridDivCount = iNew;
			if (m_iGridDivCount > 0)
				InvalidateChart(1024u);
		}
		#endregion
	}
}
