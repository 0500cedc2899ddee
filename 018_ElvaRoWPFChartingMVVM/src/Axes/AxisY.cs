/*
 * Models one Y axis of an XY view and turns its settings into geometry: dependency-property change
 * callbacks copy each public value into an internal m_ field, and layout and rendering read those
 * fields. Values and pixel rows are converted in both directions inside the axis' graph segment,
 * on linear or logarithmic scales, normal or reversed, and the same segment bounds drive tick,
 * label, title and width measurement for layout. Fit gathers the Y range of the attached series in
 * parallel through SeriesRangeCollector, folds in bar series, adds a margin and sets the range,
 * while BeginZoom and UpdateZoom derive a new range from two touch points. Segment bounds, tick
 * values, tick formats and label widths are cached in fields that FreeDrawData,
 * ClearTickFormatCache and ChildPropertyChanged reset, so any change to scale inputs has to clear
 * the matching cache before the next measurement.
 */
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// Y-axis class.
	/// </summary>
	[global::System.ComponentModel.TypeConverter(
		typeof(
			global::ElvaRo.WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[global::System.ComponentModel.Description(
		""
			+ "Y-axis class.")]
	[global::System.Serializable]
	public class AxisY
		: AxisXYBase
	{
		internal bool m_bCachedTopAndHeight;
		internal float m_fAxisWidth = -1;
		internal float m_fCachedHeight;
		// Grid strip fill colour read by the chart's Y grid-strip pass (anflq); no property sets it, so the strips draw
		// transparent (AxisX holds the same for X).
		[System.NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorGrid;
		internal float m_fCachedTop;
		#region Dependency Property base references
		/// <summary>  
		/// The AllowAutoYFit dependency property register.<br></br>
		/// Type: <see cref="bool"/><br></br>
		/// Default: <see langword="true"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty AllowAutoYFitProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "AllowAutoYFit",
			typeof(global::System.Boolean),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Boolean)(true),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnAllowAutoYFitChanged)));

		
		/// <summary>  
		/// The Position dependency property register.<br></br>
		/// Type: <see cref="double"/><br></br>
		/// Default: <see langword="0d"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty PositionProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "Position",
			typeof(global::System.Double),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Double)(0d),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnPositionChanged)));

		
		/// <summary>  
		/// The PositionOffset dependency property register.<br></br>
		/// Type: <see cref="int"/><br></br>
		/// Default: <see langword="0"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty PositionOffsetProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "PositionOffset",
			typeof(global::System.Int32),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Int32)(0),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnPositionOffsetChanged)));

		
		/// <summary>  
		/// The Alignment dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal"/><br></br>
		/// Default: <see cref="global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal.Left"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty AlignmentProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "Alignment",
			typeof(global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal)(global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal.Left),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnAlignmentChanged)));

		
		/// <summary>  
		/// The MiniScale dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale"/><br></br>
		/// Default: <see langword="null"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty MiniScaleProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "MiniScale",
			typeof(global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Object)(global::System.Object)(null),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnMiniScaleChanged)));

		
		/// <summary>  
		/// The PaletteSeries dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase"/><br></br>
		/// Default: <see langword="null"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty PaletteSeriesProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "PaletteSeries",
			typeof(global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Object)(global::System.Object)(null),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnPaletteSeriesChanged)));

		
		/// <summary>  
		/// The UsePalette dependency property register.<br></br>
		/// Type: <see cref="bool"/><br></br>
		/// Default: <see langword="true"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty UsePaletteProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "UsePalette",
			typeof(global::System.Boolean),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Boolean)(true),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnUsePaletteChanged)));

		
		/// <summary>  
		/// The Title dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle"/><br></br>
		/// Default: <see langword="null"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty TitleProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "Title",
			typeof(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Object)(global::System.Object)(null),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnTitleChanged)));

		
		/// <summary>  
		/// The Units dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle"/><br></br>
		/// Default: <see langword="null"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty UnitsProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "Units",
			typeof(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Object)(global::System.Object)(null),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnUnitsChanged)));

		
		/// <summary>  
		/// The SegmentIndex dependency property register.<br></br>
		/// Type: <see cref="int"/><br></br>
		/// Default: <see langword="0"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty SegmentIndexProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "SegmentIndex",
			typeof(global::System.Int32),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::System.Int32)(0),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnSegmentIndexChanged)));

		
		/// <summary>  
		/// The ExplicitAutoPlacementSide dependency property register.<br></br>
		/// Type: <see cref="global::ElvaRo.WPF.ChartingMVVM.Axes.YAxisExplicitAutoPlacementSide"/><br></br>
		/// Default: <see cref="global::ElvaRo.WPF.ChartingMVVM.Axes.YAxisExplicitAutoPlacementSide.Left"/>
		/// </summary> 
		public static readonly global::System.Windows.DependencyProperty YAxisExplicitAutoPlacementSideProperty = global::System.Windows.DependencyProperty.Register(
			""
				+ "ExplicitAutoPlacementSide",
			typeof(global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide),
			typeof(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY),
			new global::System.Windows.PropertyMetadata((global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide)(global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide.Left),
				new global::System.Windows.PropertyChangedCallback(
					global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY.
					OnExplicitAutoPlacementSideChanged)));

		#endregion
		
		#region Fields

		/// <summary>
		/// Mirror of the Position dependency property, written by OnPositionChanged and by
		/// ApplyPlacement; it is one of the values CapturePlacement snapshots, so a
		/// RestorePlacement can move it back.
		/// </summary>
		internal double m_dPositionInPercents = 0;
		/// <summary>
		/// Mirror of PositionOffset, copied in by OnPositionOffsetChanged, which invalidates the
		/// chart only when the new value differs from this field.
		/// </summary>
		internal int m_iPositionOffset = 0;
		/// <summary>
		/// Mirror of AllowAutoYFit; its change callback copies the value without comparing or
		/// invalidating, so a change only takes effect when something next reads the field.
		/// </summary>
		internal bool m_bAllowAutoYFit = true;
		/// <summary>
		/// Horizontal alignment of the axis line, mirrored from Alignment; CalculateRequiredWidth
		/// turns it into a fraction with ToDiv and uses that fraction to split the axis thickness
		/// and the scale nib width between the two sides of the line.
		/// </summary>
		internal global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal m_enumAlignment = global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal.Left;
		/// <summary>
		/// Owned mini scale: SetMiniScale disposes a replaced instance and Dispose disposes the
		/// current one, so an object stored here ends its life with this axis.
		/// </summary>
		internal global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale m_miniScale = null;
		/// <summary>
		/// Referenced, not owned: Dispose only drops this series reference and never disposes it,
		/// unlike the title, units and mini scale held alongside.
		/// </summary>
		[global::System.NonSerialized]
		internal global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase m_paletteSeries = null;
		internal bool m_bUsePalette = true;
		/// <summary>
		/// Owned title and units labels, both AxisYTitle instances built by CreateTitle and
		/// CreateUnits during Construct; they are disposed when replaced or when the axis is
		/// disposed, and their measured widths feed CalculateRequiredWidth.
		/// </summary>
		internal global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle m_title = null;
		internal global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle m_units = null;
		/// <summary>
		/// Index into the view's Y axis segment list; GetGraphSegmentTopAndHeight reads it only in
		/// Segmented layout, and an index outside the list falls back to the last segment for that
		/// call without being cached.
		/// </summary>
		internal int m_iSegmentIndex = 0;
		/// <summary>
		/// Mirror of ExplicitAutoPlacementSide; its change callback invalidates the chart with flag
		/// 1024 rather than the 0 used by most other callbacks.
		/// </summary>
		internal global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide;
		/// <summary>
		/// Owning view, set by the constructors and by SetSubNodeOwners; while it is null,
		/// ValueToCoordNonDPI returns 0, CoordToValueInternal and ValuesToCoords fail, and range
		/// collection finds no data.
		/// </summary>
		[global::System.NonSerialized]
		internal global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY m_ownerView = null;
		/// <summary>
		/// Segment object resolved by SetSegmentIndex; an out-of-range index sets it to null, but
		/// when the view has no axis layout or segment list the previous reference is kept
		/// unchanged.
		/// </summary>
		[global::System.NonSerialized]
		internal global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.YAxisSegment m_segment = null;
		/// <summary>
		/// Render resources that FreeDrawData disposes through NullSafeDispose and then sets to
		/// null, so null is an expected state for each of the four.
		/// </summary>
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawResource1;
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawResource2;
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawResource3;
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawResource4;
		[global::System.NonSerialized]
		internal BarGroupData m_minEdgeBarGroup = null;
		[global::System.NonSerialized]
		internal BarGroupData m_maxEdgeBarGroup = null;
		/// <summary>
		/// Per-location bar groups; when this list exists and grouping is ByLocation, Stack mode in
		/// GetBarsMinMaxOfThisYAxis sums each group's values instead of summing the attached series
		/// point by point.
		/// </summary>
		[global::System.NonSerialized]
		internal global::System.Collections.Generic.List<BarGroupData> m_stackGroups = null;
		/// <summary>
		/// Snapshot written by SavePlacement and applied by RestorePlacement; it is not serialized,
		/// so a deserialized axis starts without a saved placement.
		/// </summary>
		[global::System.NonSerialized]
		private AxisPositioningSettings m_savedPlacement;
		/// <summary>
		/// Reset to -1 in OnDeserialized together with the caches below, because non-serialized
		/// fields come back from deserialization with type defaults rather than these initializers.
		/// </summary>
		[global::System.NonSerialized]
		internal float m_fArrangedSegmentTop = -1f;
		/// <summary>
		/// Gate for SavePlacement: the first save clears it and RestorePlacement sets it again, so
		/// between two restores only the earliest snapshot is kept.
		/// </summary>
		[global::System.NonSerialized]
		private bool m_bCanSavePlacement = true;
		/// <summary>
		/// Result and keys of the GetMaxLabelsWidth cache. Going by the code, m_iCachedFontStyle
		/// stores the labels font's Height cast to int and m_cachedFontWeight stores its Style; the
		/// starting values -1, null and MaxValue make the first call that passes the guards measure
		/// and fill them.
		/// </summary>
		[global::System.NonSerialized]
		private int m_iCachedLabelsWidth = -1;
		[global::System.NonSerialized]
		private string m_strCachedFontName = null;
		[global::System.NonSerialized]
		private float m_fCachedFontSize = -1f;
		[global::System.NonSerialized]
		private int m_iCachedFontStyle = -1;
		[global::System.NonSerialized]
		private global::ElvaRo.RenderingDefinitions.SharedFontStyle m_cachedFontWeight;
		[global::System.NonSerialized]
		private global::ElvaRo.WPF.ChartingMVVM.AxisValueType m_cachedValueType = global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime;
		[global::System.NonSerialized]
		private double m_dCachedLabelsAngle = double.MaxValue;
		/// <summary>
		/// Title and units widths recorded by each CalculateRequiredWidth call; both are reset to 0
		/// first, so a hidden or missing title or units label leaves 0 here.
		/// </summary>
		[global::System.NonSerialized]
		internal float m_fTitleWidth = 0;
		[global::System.NonSerialized]
		internal float m_fUnitsWidth = 0;
		[global::System.NonSerialized]
		internal float m_fLayoutValue = 0;
		/// <summary>
		/// Segment bounds cache used by GetGraphSegmentTopAndHeight; it is served only while marked
		/// valid and with a non-zero height, and FreeDrawData marks it invalid.
		/// </summary>
		[global::System.NonSerialized]
		internal bool m_bSegmentCacheValid = false;
		[global::System.NonSerialized]
		internal float m_fCachedSegmentHeight = 0;
		[global::System.NonSerialized]
		internal float m_fCachedSegmentTop = 0;
		/// <summary>
		/// Tick value cache of GetTickValues together with the three format strings that produced
		/// it. A hit needs both the array and m_strCachedDivFormat to be non-null, so
		/// ClearTickFormatCache, which nulls only the strings, is enough to force the next call to
		/// recompute.
		/// </summary>
		[global::System.NonSerialized]
		internal double[] m_cachedTickValues = null;
		[global::System.NonSerialized]
		internal string m_strCachedDivFormat = null;
		[global::System.NonSerialized]
		internal string m_strCachedNumberFormat = null;
		[global::System.NonSerialized]
		internal string m_strCachedTimeFormat = null;
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingDefinitions.PointFloat[] m_tickPoints = null;

		#endregion

		#region Previous Init Code

		/// <summary>
		/// Parameterless constructor, also reached through CreateInstanceCore; the axis has no
		/// owner view until SetSubNodeOwners supplies one.
		/// </summary>
		public AxisY()
		{
			Construct();
		} // AxisY

		/// <summary>
		/// Constructs Y axis.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		public AxisY(global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY owner)
			: base(owner)
		{
			// Clears m_bCreatedInternally on every axis already in the owner's list; this
			// constructor does not add the new axis to that list.
			if (owner != null && owner.m_listYAxes != null)
			{
				global::System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY> tmp12 = owner.m_listYAxes;
				foreach (global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in tmp12 ?? global::tasph<global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY>.amsyy)
				{
					axisY.m_bCreatedInternally = false;
				}
			}
			m_ownerView = owner;
			Construct();
		} // AxisY

		/// <summary>
		/// Same clearing as the single-argument constructor, but with attachToView set the new axis
		/// appends itself to the owner's Y axis list after Construct, so it enters the list with
		/// its title, units and mini scale already built.
		/// </summary>
		public AxisY(
			global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY owner, bool attachToView)
			: base(owner)
		{
			// Deactivate last added axis' auto attached state.
			m_ownerView = owner;
			if (owner != null && owner.m_listYAxes != null)
			{
				global::System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY> tmp13 = owner.m_listYAxes;
				foreach (global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in tmp13 ?? global::tasph<global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY>.amsyy)
				{
					axisY.m_bCreatedInternally = false;
				}
			}
			Construct();
			if (attachToView && m_ownerView != null)
			{
				m_ownerView.m_listYAxes.Add(this);
			}
		} // AxisY

		/// <summary>
		/// With disposing set, render data is freed and the owned mini scale, title and units are
		/// disposed; the reference fields below are dropped on both paths, then the base class
		/// finishes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FreeDrawData();
				if (m_miniScale != null)
				{
					m_miniScale.Dispose();
				}
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_units != null)
				{
					m_units.Dispose();
				}
			}
			#region set to null

			m_paletteSeries = null;
			m_title = null;
			m_units = null;
			m_ownerView = null;
			m_miniScale = null;
			m_strCachedFontName = null;

			#endregion

			base.Dispose(disposing);
		} // Dispose

		/// <summary>
		/// Disposes any previous title, creates one for the AxisYTitle font usage and publishes it
		/// with SetCurrentValue. The resulting OnTitleChanged finds the same instance already in
		/// m_title, so it only re-parents the title and does not invalidate the chart.
		/// </summary>
		protected virtual void CreateTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}
			m_title = new global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle(
				this, FontUsage.AxisYTitle);
			SetCurrentValue(TitleProperty, m_title);
		} // CreateTitle

		/// <summary>
		/// Builds the units label with its own defaults: hidden, unrotated, default units colour,
		/// no text shadow, left and top alignment, and the text from tastd.anfys(95626). Fields are
		/// set first and then copied into the matching dependency properties with SetCurrentValue,
		/// so fields and properties agree without replacing any binding set on them.
		/// </summary>
		protected virtual void CreateUnits()
		{
			if (m_units != null)
			{
				m_units.Dispose();
			}
			m_units = new global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle(
				this, FontUsage.AxisYUnits);
			m_units.m_bVisible = false;
			m_units.m_dAngle = 0;
			ChartTools.SetColorAndUpdateColorRD(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
			m_units.m_shadow.m_style = global::ElvaRo.WPF.ChartingMVVM.TextShadowStyle.Off;
			m_units.m_enumHorizAlign = global::ElvaRo.WPF.ChartingMVVM.YAxisTitleAlignmentHorizontal.Left;
			m_units.m_enumVertAlign = global::ElvaRo.WPF.ChartingMVVM.YAxisTitleAlignmentVertical.Top;
			m_units.m_strTitleText = global::tastd.anfys(95626);

			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.VisibleProperty,
				m_units.m_bVisible);
			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.AngleProperty,
				m_units.m_dAngle);
			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.ColorProperty,
				m_units.m_colorUI);
			m_units.m_shadow.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.TextShadow.StyleProperty,
				m_units.m_shadow.m_style);
			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle.HorizontalAlignProperty,
				m_units.m_enumHorizAlign);
			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle.VerticalAlignProperty,
				m_units.m_enumVertAlign);
			m_units.SetCurrentValue(global::ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.TextProperty,
				m_units.m_strTitleText);

			// As with the title, OnUnitsChanged finds the same instance in m_units and only
			// re-parents it.
			SetCurrentValue(UnitsProperty, m_units);
		} // CreateUnits

		/// <summary>
		/// Overrides the base nib size to 8 high and 3 wide; the width of 3 later becomes the nib
		/// overshoot that CalculateRequiredWidth splits across the two sides of the axis line.
		/// </summary>
		protected override void CreateScaleNib()
		{
			base.CreateScaleNib();
			m_scaleNib.m_size.m_dHeight = 8;
			m_scaleNib.m_size.m_dWidth = 3;
			m_scaleNib.m_size.RaiseDependenciesInternally();
		} // CreateScaleNib

		/// <summary>
		/// Replaces any mini scale with a new hidden one that receives this axis in its
		/// constructor. Publishing it raises OnMiniScaleChanged, which returns at once because
		/// m_miniScale already holds that instance.
		/// </summary>
		private void CreateMiniScale()
		{
			if (m_miniScale != null)
			{
				m_miniScale.Dispose();
			}
			m_miniScale = new global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale(
				this);
			m_miniScale.m_bVisible = false;
			m_miniScale.SetCurrentValue(
				global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale.VisibleProperty,
				m_miniScale.m_bVisible);

			SetCurrentValue(MiniScaleProperty, m_miniScale);
		} // CreateMiniScale

		/// <summary>
		/// Non-serialized fields come back as type defaults after deserialization, so the
		/// label-width and layout caches are returned to their sentinel values here, and the units
		/// label's UI colour is rebuilt from its rendering colour; m_units has to exist at this
		/// point.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(global::System.Runtime.Serialization.StreamingContext context)
		{
			m_fArrangedSegmentTop = -1f;
			m_bCanSavePlacement = true;
			m_iCachedLabelsWidth = -1;
			m_fCachedFontSize = -1f;
			m_iCachedFontStyle = -1;
			m_cachedFontWeight = global::ElvaRo.RenderingDefinitions.SharedFontStyle.Normal;

			m_cachedValueType = global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime;
			m_dCachedLabelsAngle = double.MaxValue;

			m_units.m_colorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_units.m_color);
		} // OnDeserialized

		#endregion

		#region Main Code

		#region Changed by IChartNode implementation

		/// <summary>
		/// Base wiring runs first, then the owner view is taken from the parent, becoming null when
		/// the parent is not a ViewXY, and title, units and mini scale are re-parented to this
		/// axis; the result is true if any of these calls returned true.
		/// </summary>
		internal override bool SetSubNodeOwners(global::ElvaRo.WPF.ChartingMVVM.IChartNodeInt parent)
		{
			bool retVal = base.SetSubNodeOwners(parent);
			m_ownerView = parent as global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
			if (m_title != null)
			{
				retVal |= m_title.SetSubNodeOwners(this);
			}
			if (m_units != null)
			{
				retVal |= m_units.SetSubNodeOwners(this);
			}
			if (m_miniScale != null)
			{
				retVal |= m_miniScale.SetSubNodeOwners(this);
			}
			return retVal;
		}

		/// <summary>
		/// A child's property change can alter what the labels look like, so the tick format cache
		/// is cleared before the change is passed on to the base class.
		/// </summary>
		internal override void ChildPropertyChanged(object source, object newValue, uint changeFlags, string info)
		{
			ClearTickFormatCache();
			base.ChildPropertyChanged(source, newValue, changeFlags, info);
		}

		#endregion

		/// <summary>
		/// Disposes the previous mini scale only when a different object replaces it, so
		/// re-assigning the current instance keeps it alive; the new one is then re-parented to
		/// this axis. SetTitle and SetUnits below follow the same pattern.
		/// </summary>
		private void SetMiniScale(global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale miniScale)
		{
			if (m_miniScale != null && m_miniScale != miniScale)
			{
				m_miniScale.Dispose();
			}
			m_miniScale = miniScale;
			if (m_miniScale != null)
			{
				m_miniScale.SetSubNodeOwners(this);
			}
		}

		private void SetTitle(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle title)
		{
			if (m_title != null && m_title != title)
			{
				m_title.Dispose();
			}
			m_title = title;
			if (m_title != null)
			{
				m_title.SetSubNodeOwners(this);
			}
		}

		private void SetUnits(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle units)
		{
			if (m_units != null && m_units != units)
			{
				m_units.Dispose();
			}
			m_units = units;
			if (m_units != null)
			{
				m_units.SetSubNodeOwners(this);
			}
		}

		/// <summary>
		/// Stores the index and, when the view has an axis layout with a segment list, resolves
		/// m_segment from it; indexes outside 0..Count-1 give null. With 3 segments, index 2 picks
		/// the last one and index 3 gives null.
		/// </summary>
		private void SetSegmentIndex(int segmentIndex)
		{
			m_iSegmentIndex = segmentIndex;

			// update reference
			if (m_ownerView != null
				&& m_ownerView.m_axisLayout != null
				&& m_ownerView.m_axisLayout.m_listYAxisSegments != null)
			{
				if (0 <= m_iSegmentIndex
					&& m_iSegmentIndex < m_ownerView.m_axisLayout.m_listYAxisSegments.Count)
				{
					m_segment = m_ownerView.m_axisLayout.m_listYAxisSegments[m_iSegmentIndex];
				}
				else
				{
					m_segment = null;
				}
			}
		}

		/// <summary>
		/// Composes tick iterator value array.
		/// </summary>
		/// <param name="labelsBreadth">
		/// <para>labelsBreadth is used to calculate maximum and minimum axis division count.</para>
		/// </param>
		/// <param name="divFormat">Resulting division value format.</param>
		/// <param name="measureTextRect">Delegate for axis configuration to substitute.</param>
		/// <returns>Array of division values.</returns>
		internal double[] GetAutoDivisionValues(
			float labelsBreadth, out string divFormat, LightningChart.TextMeasureHandler measureTextRect)
		{
			// Only the step returned by GetDivisionValue is used; its division count is discarded,
			// and CalculateTicksFromMinStep lays ticks over the current minimum and maximum and
			// reports their format through divFormat.
			int DivCount = 1;
			// Get div value and div count
			double divValue = GetDivisionValue(labelsBreadth, out DivCount, measureTextRect);
			// Calculate div values
			return CalculateTicksFromMinStep(divValue, m_dMinimum, m_dMaximum, out divFormat);
		} // GetAutoDivisionValues

		/// <summary>
		/// Get maximum width of labels in the axis.
		/// </summary>
		/// <param name="force">Calculate even when no render target is present.</param>
		/// <returns>Max width of labels in the axis.</returns>
		internal int GetMaxLabelsWidth(bool force)
		{
			// if properties that affect label width calculation haven't changed
			if (m_strCachedFontName == m_labelsFont.Family && m_iCachedFontStyle == m_labelsFont.Height
				&& m_fCachedFontSize == m_labelsFont.Size && m_cachedFontWeight == m_labelsFont.Style
				&& m_cachedValueType == m_valueType && m_dCachedLabelsAngle == m_dLabelsAngle
				&& 0 < m_fValueLabelMaxSize)
			{
				// Returns the width, in whole pixels, of the widest expected tick label, cached
				// against font family, size, Height, Style, value type and labels angle. A hit
				// also needs m_fValueLabelMaxSize above 0; FreeDrawData resets it to -1, so
				// freeing render data forces the next call to measure again.
				return m_iCachedLabelsWidth;
			}
			
			// Can't calculate right now if this axis is not currently used.
			if (m_chart == null) { return 20; }
			// Without a chart or renderer, or without a GDI renderer when force is off, a fixed 20
			// is returned and the cache keys stay as they were, so a later call can still measure.
			if (m_chart.m_rd == null) { return 20; }
			if (!force && m_chart.m_rdGDI == null) { return 20; }
			// Get str arr
			string strFormatLower = "";
			string strFormatUpper = "";
			float totalBreadth, totalBreadthDummy;
			// Only the segment height is needed; it is the length along which ticks are spread,
			// and the top is discarded.
			GetGraphSegmentTopAndHeight(out totalBreadthDummy, out totalBreadth);
			string strLabelsNumberFormat = global::tastd.anfys(95664);
			string strLabelsTimeFormat = this.m_strLabelsTimeFormat;
			string strLabelsCSharpFormat = this.m_strLabelsNumberFormat;
			// A negative label size means nothing has been measured since the last FreeDrawData;
			// CalculateTickLabelsWidth measures it and, through GetTickValues, fills the tick
			// cache that the call just below then reuses.
			if (m_fValueLabelMaxSize < 0)
			{
				CalculateTickLabelsWidth(ref m_fValueLabelMaxSize, totalBreadth, m_chart.amxcp);
			}
			// The three format strings are passed by reference, so on a cache hit or with
			// automatic formatting they come back replaced by the formats that produced these
			// ticks.
			double[] labelsWidthStrArr = GetTickValues(totalBreadth,
				ref strLabelsNumberFormat, ref strLabelsTimeFormat, ref strLabelsCSharpFormat, m_chart.amxcp);
			// Only the first and last tick values are formatted here, and later the longer of the
			// two strings by character count is the one that gets measured.
			if (labelsWidthStrArr != null && 0 < labelsWidthStrArr.Length)
			{
				double valueStart = labelsWidthStrArr[0];
				double valueEnd = labelsWidthStrArr[labelsWidthStrArr.Length - 1];
				if (m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Number)
				{
					// With automatic formatting the division format handed back by GetTickValues
					// is used; otherwise the number format that started as tastd.anfys(95664), or
					// the cached one returned instead.
					if (m_bAutoFormatLabels)
					{
						strFormatUpper =
							FormatAxisValue(valueEnd, strLabelsTimeFormat, strLabelsCSharpFormat, true);
						strFormatLower =
							FormatAxisValue(valueStart, strLabelsTimeFormat, strLabelsCSharpFormat, true);
					}
					else
					{
						strFormatUpper =
							FormatAxisValue(valueEnd, strLabelsTimeFormat, strLabelsNumberFormat, true);
						strFormatLower =
							FormatAxisValue(valueStart, strLabelsTimeFormat, strLabelsNumberFormat, true);
					}
				}
				else if (m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Time
					|| m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime)
				{
					// Time and DateTime values are seconds: the absolute value becomes a TimeSpan
					// and then a DateTime with the same ticks, so 3661 seconds formats as one
					// hour, one minute and one second after DateTime.MinValue. If FromSeconds or
					// the DateTime constructor throws, for NaN or out-of-range input, the empty
					// catch leaves DateTime.MaxValue, whose text is measured instead.
					System.DateTime dtValueEnd = System.DateTime.MaxValue;
					System.DateTime dtValueStart = System.DateTime.MaxValue;

					if (valueEnd >= 0)
					{
						try
						{
							System.TimeSpan ts = System.TimeSpan.FromSeconds(valueEnd);
							dtValueEnd = new System.DateTime(ts.Ticks);
						}
						catch { }
						strFormatUpper = dtValueEnd.ToString(strLabelsTimeFormat);
					}
					else
					{
						try
						{
							System.TimeSpan ts = System.TimeSpan.FromSeconds(-valueEnd);
							dtValueEnd = new System.DateTime(ts.Ticks);
						}
						catch { }
						// A negative value gets the text from tastd.anfys(95666) in front of its
						// formatted absolute value, which makes its label longer than the positive
						// form.
						strFormatUpper = global::tastd.anfys(95666) + dtValueEnd.ToString(strLabelsTimeFormat);
					}

					if (0 <= valueStart)
					{
						try
						{
							System.TimeSpan ts = System.TimeSpan.FromSeconds(valueStart);
							dtValueStart = new System.DateTime(ts.Ticks);
						}
						catch { }
						strFormatLower = dtValueStart.ToString(strLabelsTimeFormat);
					}
					else
					{
						try
						{
							System.TimeSpan ts = System.TimeSpan.FromSeconds(-valueStart);
							dtValueStart = new System.DateTime(ts.Ticks);
						}
						catch { }
						strFormatLower = global::tastd.anfys(95666) + dtValueStart.ToString(strLabelsTimeFormat);
					}
				}
				else
				{
					// Any other value type is formatted exactly as the Number case above.
					if (m_bAutoFormatLabels)
					{
						strFormatUpper =
							FormatAxisValue(valueEnd, strLabelsTimeFormat, strLabelsCSharpFormat, true);
						strFormatLower =
							FormatAxisValue(valueStart, strLabelsTimeFormat, strLabelsCSharpFormat, true);
					}
					else
					{
						strFormatUpper =
							FormatAxisValue(valueEnd, strLabelsTimeFormat, strLabelsNumberFormat, true);
						strFormatLower =
							FormatAxisValue(valueStart, strLabelsTimeFormat, strLabelsNumberFormat, true);
					}
				}
			}
			// An empty upper string gives width 0 even when the lower string has text.
			if (!string.IsNullOrEmpty(strFormatUpper))
			{
				SharpDX.Vector2 direction = new SharpDX.Vector2(0, 1);

				string sampleString = strFormatUpper;
				if (sampleString.Length < strFormatLower.Length)
				{
					sampleString = strFormatLower;
				}
				// The extent of the measured rectangle along direction (0,1) at the labels angle
				// is rounded up to whole pixels, so 41.2 becomes 42.
				float tmp = RenderUtility3D.RectMaxExtent(
					m_chart.amxcp(sampleString, m_labelsFont), m_dLabelsAngle, direction);
				m_iCachedLabelsWidth = (int)System.Math.Ceiling((double)tmp);
			}
			else
			{
				m_iCachedLabelsWidth = 0;
			}

			// Cache keys are recorded only after a real measurement, never on the early returns of
			// 20 above.
			m_strCachedFontName = m_labelsFont.Family;
			m_cachedFontWeight = m_labelsFont.Style;
			m_fCachedFontSize = m_labelsFont.Size;
			m_iCachedFontStyle = (int)m_labelsFont.Height;
			m_cachedValueType = m_valueType; // affects date label widths
			m_dCachedLabelsAngle = m_dLabelsAngle;

			return m_iCachedLabelsWidth;
		} // GetMaxLabelsWidth

		/// <summary>
		/// This method deternmines axis division value.
		/// </summary>
		/// <param name="labelsBreadth"></param>
		/// <param name="totalDivCount"></param>
		/// <param name="measureTextRect">Delegate for axis configuration to substitute.</param>
		/// <returns>Axis division value.</returns>
		internal double GetDivisionValue(
			float labelsBreadth, out int totalDivCount,
			LightningChart.TextMeasureHandler measureTextRect)
		{
			// Chooses a tick step so that labels of the measured size, padded by
			// m_dAutoDivSpacePercent, fit along labelsBreadth. The label size is measured only
			// while m_iLabelsDimensionsOnAxis is 0 or below and is kept in that field afterwards.
			int divCount;
			double divValue;

			// Calculate max amount of divisions that we can fit into total breadth
			if (m_iLabelsDimensionsOnAxis <= 0)
			{
				string strLabelsNumber = "";
				double valueLabelsNumber = 0;
				CalculateAutolabelsFormat((m_dMaximum - m_dMinimum) / m_iGridDivCount,
					ref strLabelsNumber, ref valueLabelsNumber, double.NaN);
				// Minimum and maximum are formatted with the number format and measured with the
				// supplied delegate; the extent along (0,1) of the taller rectangle, or of the
				// minimum's rectangle on a tie, rounded up, becomes the label dimension.
				global::ElvaRo.RenderingDefinitions.RectangleRD rectMax =
					measureTextRect(m_dMaximum.ToString(m_strLabelsNumberFormat), m_labelsFont);
				global::ElvaRo.RenderingDefinitions.RectangleRD rectMin =
					measureTextRect(m_dMinimum.ToString(m_strLabelsNumberFormat), m_labelsFont);
				float tmp = 0;
				if (rectMin.Height < rectMax.Height)
				{
					tmp = RenderUtility3D.RectMaxExtent(rectMax, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
					m_iLabelsDimensionsOnAxis = (int)System.Math.Ceiling((double)tmp);
				}
				else
				{
					tmp = RenderUtility3D.RectMaxExtent(rectMin, m_dLabelsAngle, new SharpDX.Vector2(0.0f, 1.0f));
				}
				m_iLabelsDimensionsOnAxis = (int)System.Math.Ceiling((double)tmp);
			}
			// Worked example: breadth 420, label dimension 14 and 50 percent spacing give 14 * 150
			// / 100 = 21 pixels per label, so divCount = 420 / 21 = 20; with range 0..100 the step
			// below is 100 / 20 = 5.
			divCount = (int)(labelsBreadth / (m_iLabelsDimensionsOnAxis * (100 + m_dAutoDivSpacePercent) / 100));

			// With room for one label or fewer, the whole range becomes a single step.
			if (divCount <= 1)
			{
				divValue = (m_dMaximum - m_dMinimum);
			}
			else
			{
				divValue = (m_dMaximum - m_dMinimum) / divCount;
			}

			// If value is too small, it causes division by zero, add cdDIT
			divValue = System.Math.Max(System.Math.Abs(divValue), m_cdDIT);

			totalDivCount = divCount;
			// Abs above also keeps the step positive when the maximum is below the minimum. One
			// extra division is counted when the maximum falls on a step boundary within m_cdDIT:
			// for 0..100 with step 5, 100 % 5 = 0, so totalDivCount becomes 21.
			if ((m_dMaximum % divValue) <= m_cdDIT)
			{
				totalDivCount += 1;
			}

			return divValue;
		} // GetDivisionValue

		/// <summary>
		/// Public entry: unless useDIP is false, the device-independent coordinate is converted to
		/// pixels with DipToPx before the internal conversion.
		/// </summary>
		public bool CoordToValue(float coordY, out double value, bool useDIP = true)
		{
			return CoordToValueInternal(
				useDIP ? global::ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.DipToPx(coordY, false) : coordY,
				out value);
		}

		/// <summary>
		/// Converts coordinate value on Y axis to value on axis.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="coordY">Coordinate value.</param>
		/// <param name="value">Value along axis.</param>
		/// <returns>Operation success indicator.</returns>
		internal bool CoordToValueInternal(float coordY, out double value)
		{
			// some error occured
			if (m_ownerView == null || m_chart == null)
			{
				value = default;
				return false;
			}
			// Reached only with an owner view and chart; the current segment bounds are fetched
			// and the pixel row is mapped by CoordToValueInSegment.
			float segmentTop, segmentHeight;
			GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			value = CoordToValueInSegment(
				coordY, segmentTop, segmentHeight);
			return true;
		} // CoordToValueInternal

		/// <summary>
		/// Converts coordinate values on Y axis to value on axis.
		/// </summary>
		/// <param name="coordsY">Coordinate values.</param>
		/// <param name="values">Values along axis.</param>
		/// <returns>Operation success indicator.</returns>
		public bool CoordsToValues(float[] coordsY, out double[] values, bool useDIP = true)
		{
			// Returns true whatever the segment lookup gives; a null array yields null values, and
			// with useDIP the coordinates are scaled inside CoordsToValuesInternal by the chart's
			// Y DPI coefficient.
			float segmentTop, segmentHeight;
			GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			values = CoordsToValuesInternal(
				coordsY, segmentTop, segmentHeight, useDIP);
			return true;
		} // CoordsToValues

		/// <summary>
		/// Converts coordinate value on Y axis to axis value.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="coordY">Y-coordinate value.</param>
		/// <param name="topY">Y from where value points are measured.</param>
		/// <param name="workingHeight">Height of working area of axis.</param>
		/// <returns>Axis value.</returns>
		internal double CoordToValueInternal(float coordY, float topY, float workingHeight)
		{
			// Wrapper for callers that already know the segment top and height, so no segment
			// lookup or caching is involved.
			return CoordToValueInSegment(
				coordY, topY, workingHeight);
		} // CoordToValueInternal

		/// <summary>
		/// Converts value along axis to coordinate value.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="value">Value along axis.</param>
		/// <param name="topY">Y from where value points are measured.</param>
		/// <param name="workingHeight">Height of working area of axis.</param>
		/// <returns>Coordinate value.</returns>
		internal float ValueToCoordInternal(double value, float topY, float workingHeight)
		{
			// Maps a value to a pixel row in a segment whose rows run from topY to topY +
			// workingHeight - 1; on a normal axis the minimum lands on the bottom row and the
			// maximum on the top row, and a reversed axis swaps them.
			double k = 0;

			if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
			{
				// Linear example: top 50, height 201 and range 0..100 give k = 200 / 100 = 2, so
				// value 25 maps to 50 + 200 - 50 = 200, and on a reversed axis to 50 + 50 = 100. A
				// zero-width range leaves k at 0, so every value maps to the minimum's row.
				if ((m_dMaximum - m_dMinimum) != 0)
				{
					k = (workingHeight - 1) / (m_dMaximum - m_dMinimum);
				}

				if (m_bReversed)
				{
					return topY - (float)((value - m_dMinimum) * -k);
				}
				else
				{
					return topY + workingHeight - 1 - (float)((value - m_dMinimum) * k);
				}
			}
			else
			{
				// Logarithmic: the same interpolation runs on LogClamp(value) between the cached
				// log minimum and maximum; with base 10 and range 1..100, logs 0..2, value 10 maps
				// to 50 + 200 - 100 = 150 in the example segment.
				if (m_bReversed)
				{
					return topY
						+ (float)(
							((LogClamp(value) - m_dLogMinimum) * (workingHeight - 1))
							/ (m_dLogMaximum - m_dLogMinimum));
				}
				else
				{
					return topY + workingHeight - 1
						- (float)(
							((LogClamp(value) - m_dLogMinimum) * (workingHeight - 1))
							/ (m_dLogMaximum - m_dLogMinimum));
				}
			}
		} // ValueToCoordInternal

		/// <summary>
		/// Converts value along axis to coordinate value.<br></br>
		/// Internal array version. Caller ensures initialization of returned array.
		/// </summary>
		/// <param name="values">Values along axis.</param>        
		/// <param name="topY">Y from where value points are measured.</param>
		/// <param name="workingHeight">Height of working area of axis.</param>
		/// <param name="useDIP">Return device independent coordinates.</param>
		/// <returns>Coordinate values.</returns>
		internal float[] ValuesToCoordsInternal(double[] values, float topY, float workingHeight, bool useDIP = false)
		{
			// Array form of ValueToCoordInternal with the same four formulas; a null input gives
			// null, an empty one an empty array, and with useDIP every pixel result is divided by
			// DpiHelper.DpiXFactor.
			if (values == null)
			{
				return null;
			}
			int size = values.Length;
			float[] result = new float[size];

			double k = 0;
			float useDpi = useDIP ? DpiHelper.DpiXFactor : 1;
			if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
			{
				if ((m_dMaximum - m_dMinimum) != 0)
				{
					k = (workingHeight - 1) / (m_dMaximum - m_dMinimum);
				}

				if (m_bReversed)
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (topY
							- (float)((values[i] - m_dMinimum) * -k)) / useDpi;
					}
				}
				else
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (topY + workingHeight - 1
							- (float)((values[i] - m_dMinimum) * k)) / useDpi;
					}
				}
			}
			else
			{
				if (m_bReversed)
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (topY
							+ (float)(
								((LogClamp(values[i]) - m_dLogMinimum) * (workingHeight - 1))
								/ (m_dLogMaximum - m_dLogMinimum))) / useDpi;
					}
				}
				else
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (topY + workingHeight - 1
							- (float)(
								((LogClamp(values[i]) - m_dLogMinimum) * (workingHeight - 1))
								/ (m_dLogMaximum - m_dLogMinimum))) / useDpi;
					}
				}
			}

			return result;
		} // ValuesToCoordsInternal

		public bool GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight)
		{
			// Finds the pixel top and height of the graph area this axis maps onto, serving the
			// cache first. Segmented layout uses the segment at SegmentIndex; otherwise the view's
			// draw-round segment info gives the whole graph or a band. Returns false with zero
			// outputs when there is no view or segment info, or when a stacked axis is missing
			// from the view's list. A cached height of 0 is never served, so an axis measured
			// before layout keeps recomputing.
			if (m_bSegmentCacheValid && m_fCachedSegmentHeight != 0) // ignore obsolete results
			{
				#region get from cache

				segmentTop = m_fCachedSegmentTop;
				segmentHeight = m_fCachedSegmentHeight;
				return true;

				#endregion
			}

			segmentTop = 0;
			segmentHeight = 0;
			if (m_ownerView != null)
			{
				int segmentCount = m_ownerView.m_axisLayout != null ?
					m_ownerView.m_axisLayout.m_listYAxisSegments.Count : 0;
				if (m_ownerView.m_axisLayout != null
					&& m_ownerView.m_axisLayout.m_YAxesLayout == global::ElvaRo.WPF.ChartingMVVM.YAxesLayout.Segmented
					&& 0 < segmentCount)
				{
					// Out-of-range example: with 3 segments and SegmentIndex 5, segment 2 is used,
					// and since 2 differs from 5 the result is not marked valid, so every call
					// recomputes until the index fits.
					int iSegmentIndex = m_iSegmentIndex;
					// limit range
					if (iSegmentIndex < 0 || segmentCount <= iSegmentIndex)
					{
						iSegmentIndex = segmentCount - 1;
					}
					// get parameters
					segmentTop = m_fCachedSegmentTop = m_ownerView.m_axisLayout.m_listYAxisSegments[iSegmentIndex].m_iTop;
					segmentHeight = m_fCachedSegmentHeight = m_ownerView.m_axisLayout.m_listYAxisSegments[iSegmentIndex].m_iPixelHeight;
					// cache check
					m_bSegmentCacheValid = iSegmentIndex == this.m_iSegmentIndex;
					return true;
				}

				// if not segmented get segment bounds info from the arrangement
				global::ElvaRo.WPF.ChartingMVVM.GraphSegmentInfo info = m_ownerView.m_drawRoundGsdi;
				if (info == null) { return false; }
				// In layouts other than Stacked the index stays 0, so when the segment info holds
				// several bands the first band is used.
				int index = 0;
				if (m_ownerView.m_axisLayout != null
					&& m_ownerView.m_axisLayout.m_YAxesLayout == global::ElvaRo.WPF.ChartingMVVM.YAxesLayout.Stacked)
				{
					index = m_ownerView.m_listYAxes != null ?
						m_ownerView.m_listYAxes.IndexOf(this) : -1;
				}
				if (0 <= index)
				{
					// get default
					segmentTop = info.FirstSegmentTop;
					segmentHeight = info.GraphHeight;
					// get in case of stacked
					if (1 < info.SegmentCount && index < info.SegmentCount)
					{
						segmentTop = info.SegmentTops[index];
						segmentHeight = info.SegmentBottoms[index] - segmentTop;
					}
					// cache values and set cache check
					m_fCachedSegmentTop = segmentTop;
					m_fCachedSegmentHeight = segmentHeight;
					m_bSegmentCacheValid = true;
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Fits Y axis into current series range with percentage value of margin.
		/// </summary>
		/// <param name="marginPercents">Percentage value of margin.</param>
		/// <param name="scaleChanged">
		/// <para>Outputted scale changed indicator.</para>
		/// <para>Indicates that axis minimum or maximum is changed due to application of margin, 
		/// log scale and minimum difference.</para>
		/// </param>
		/// <param name="thorough">
		/// <para>Extends value points with maximum valid ranges of segments, rather than visible ranges.</para>
		/// <para>This impacts calculated values of series which have fit values, stored.</para>
		/// </param>
		/// <param name="ignoreLogZeros">Use 1 as minimum values when logarithmic values contain zeros.</param>
		public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
		{
			#region

			// Percentage-margin fit, bracketed by BeginUpdateChange and EndUpdateChange when the
			// chart reference is valid so the range change is applied as one update; FitInternal
			// still runs when the chart is not valid.
			scaleChanged = false;

			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				m_chart.BeginUpdateChange();
			}

			this.FitInternal(false,
				marginPercents, 0,
				out scaleChanged,
				thorough, ignoreLogZeros, false, 0, 0);

			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				m_chart.EndUpdateChange(true);
			}

			#endregion
		} // Fit

		/// <summary>
		/// Fits Y axis into current series range with percentage value of margin.
		/// </summary>
		/// <param name="marginPercents">Percentage value of margin.</param>
		/// <param name="scaleChanged">
		/// <para>Outputted scale changed indicator.</para>
		/// <para>Indicates that axis minimum or maximum is changed due to application of margin, 
		/// log scale and minimum difference.</para>
		/// </param>
		/// <param name="thorough">
		/// <para>Extends value points with maximum valid ranges of segments, rather than visible ranges.</para>
		/// <para>This impacts calculated values of series which have fit values, stored.</para>
		/// </param>
		/// <param name="ignoreLogZeros">Use 1 as minimum values when logarithmic values contain zeros.</param>
		/// <param name="limitMinimum">Minimum value of the series allowed in range calculations.</param>
		/// <param name="limitMaximum">Maximum value of the series allowed in range calculations.</param>
		public void Fit(double marginPercents, out bool scaleChanged, bool thorough, bool ignoreLogZeros,
			double limitMinimum, double limitMaximum)
		{
			#region

			// Same as the overload above but with useLimits on, so FitInternal caps the fitted top
			// at limitMaximum and raises the bottom to limitMinimum.
			scaleChanged = false;

			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				m_chart.BeginUpdateChange();
			}

			this.FitInternal(false,
				marginPercents, 0,
				out scaleChanged,
				thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				m_chart.EndUpdateChange(true);
			}

			#endregion
		} // Fit

		/// <summary>
		/// Fits Y axis into current series range with fixed amount of added pixels to the bottom and top.
		/// </summary>
		/// <param name="marginPixels">Margin value in pixels.</param>
		/// <param name="scaleChanged">
		/// <para>Outputted scale changed indicator.</para>
		/// <para>Indicates that axis minimum or maximum is changed due to application of margin, 
		/// log scale and minimum difference.</para>
		/// </param>
		/// <param name="thorough">
		/// <para>Extends value points with maximum valid ranges of segments, rather than visible ranges.</para>
		/// <para>This impacts calculated values of series which have fit values, stored.</para>
		/// </param>
		/// <param name="ignoreLogZeros">Use 1 as minimum values when logarithmic values contain zeros.</param>
		public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros)
		{
			#region

			// Pixel-margin fit; unlike the percentage overloads it returns at once, with
			// scaleChanged false, when there is no chart, because the pixel margin needs the
			// view's zoom.
			scaleChanged = false;

			if (m_chart == null) { return; }

			m_chart.BeginUpdateChange();

			this.FitInternal(true,
				0, marginPixels,
				out scaleChanged,
				thorough, ignoreLogZeros, false, 0, 0);

			m_chart.EndUpdateChange(true);

			#endregion
		} // Fit

		/// <summary>
		/// Fits Y axis into current series range with fixed amount of added pixels to the bottom and top.
		/// </summary>
		/// <param name="marginPixels">Margin value in pixels.</param>
		/// <param name="scaleChanged">
		/// <para>Outputted scale changed indicator.</para>
		/// <para>Indicates that axis minimum or maximum is changed due to application of margin, 
		/// log scale and minimum difference.</para>
		/// </param>
		/// <param name="thorough">
		/// <para>Extends value points with maximum valid ranges of segments, rather than visible ranges.</para>
		/// <para>This impacts calculated values of series which have fit values, stored.</para>
		/// </param>
		/// <param name="ignoreLogZeros">Use 1 as minimum values when logarithmic values contain zeros.</param>
		/// <param name="limitMinimum">Minimum value of the series allowed in range calculations.</param>
		/// <param name="limitMaximum">Maximum value of the series allowed in range calculations.</param>
		public void Fit(int marginPixels, out bool scaleChanged, bool thorough, bool ignoreLogZeros,
			double limitMinimum, double limitMaximum)
		{
			#region

			// Pixel-margin fit with range limits; the same early return without a chart applies.
			scaleChanged = false;

			if (m_chart == null) { return; }

			m_chart.BeginUpdateChange();

			this.FitInternal(true,
				0, marginPixels,
				out scaleChanged,
				thorough, ignoreLogZeros, true, limitMinimum, limitMaximum);

			m_chart.EndUpdateChange(true);

			#endregion
		} // Fit

		/// <summary>
		/// Returns minimum and maximum Y values of series having this Y axis assigned.
		/// </summary>
		/// <param name="minimum">Min output value.</param>
		/// <param name="maximum">Max output value.</param>
		/// <returns>Any valid value found.</returns>
		public bool GetSeriesMinMax(out double minimum, out double maximum)
		{
			#region

			// Public query: thorough collection, zeros kept, no limits and hidden series included,
			// whereas FitInternal asks for hidden series to be filtered out.
			return GetSeriesMinMaxInternal(out minimum, out maximum,
				true, false, false, 0, 0, false);

			#endregion
		} // GetSeriesMinMax

		/// <summary>
		/// Collects the Y range of the series attached to this axis and folds in bar series;
		/// returns false with both outputs 0 when there is no owner view or nothing yields data.
		/// useLimits and the two limits are not read here.
		/// </summary>
		internal bool GetSeriesMinMaxInternal(
			out double minimum, out double maximum,
			bool thorough, bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum,
			bool filterHidden)
		{
			#region
			SeriesRangeCollector collector = new SeriesRangeCollector();
			collector.FilterHidden = filterHidden;
			collector.Thorough = thorough;
			bool anyBarSeries;
			bool fitvalid;
			#endregion

			// Init output value ranges.
			minimum = 0;
			maximum = 0;

			// For logarithmic scales ignoreLogZeros turns on zero skipping and also forces
			// thorough collection, so cached statistics, which may include zeros, are not reused.
			collector.IgnoreZeros = false;

			if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Logarithmic && ignoreLogZeros)
			{
				collector.IgnoreZeros = true;
				collector.Thorough = true;
			}

			if (m_ownerView == null)
			{
				return false;
			}

			double dMin, dMax;

			dMax = double.MinValue;
			dMin = double.MaxValue;

			#region

			// This axis' series to drawable series

			collector.Series = m_ownerView.GetSeriesOfAxisY(this);

			// Series has to be set before Ranges is sized to its count, because the parallel loop
			// indexes both with the same index.
			int seriesCount = collector.Series.Count;

			collector.Ranges = new SeriesRange[seriesCount];

			#endregion

			anyBarSeries = false;

			#region for 1 to seriesCount

			// Each worker writes only Ranges[index], so no locking is needed; a slot whose series
			// is filtered out or gives no data keeps Valid false and is ignored later.
			System.Threading.Tasks.Parallel.For(0, seriesCount, global::ElvaRo.SM.DefaultParallelOptions,
				new System.Action<int>(collector.CollectRange));

			#endregion

			#region Get min and max of bar series

			if (m_ownerView.m_listBarSeries != null
				&& m_ownerView.m_listBarSeries.Count > 0)
			{
				// Vertical bars contribute through GetBarsMinMaxOfThisYAxis; with horizontal bars
				// the bar locations, widened by bar thickness margins, are used as this axis'
				// range instead.
				if (m_ownerView.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
				{
					if (GetBarsMinMaxOfThisYAxis(out dMin, out dMax, collector.IgnoreZeros))
					{
						anyBarSeries = true;
					}
				}
				else // orientation==Horizontal
				{

					// Horizontal bars set anyBarSeries even if no location is found, and the
					// location scan covers every visible bar series of the chart's view, not only
					// those attached to this axis.
					anyBarSeries = true;

					if (m_chart.m_viewXY.m_listBarSeries != null)
					{
						global::System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> tmp26 = m_chart.m_viewXY.m_listBarSeries;
						foreach (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barSeries in tmp26 ?? global::tasph<global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries>.amsyy)
						{
							if (barSeries.m_bVisible)
							{
								foreach (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeriesValue a in barSeries.m_aValues)
								{
									if (a.Location < dMin)
									{
										dMin = a.Location;
									}
									if (dMax < a.Location)
									{
										dMax = a.Location;
									}
								}
							}
						}
					}

					int totalMinMargin = 0;
					int totalMaxMargin = 0;

					if (m_chart.m_viewXY.m_listXAxes != null)
					{
						// iterate through x-axes and calculate total margin

						global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.BarViewOptions bvo =
							m_chart.m_viewXY.m_barViewOptions;

						using (global::System.Collections.Generic.IEnumerator<
							global::ElvaRo.WPF.ChartingMVVM.Axes.AxisX> enumerator
							= m_chart.m_viewXY.m_listXAxes.GetEnumerator())
						{
							while ((enumerator.MoveNext() == true))
							{
								global::ElvaRo.WPF.ChartingMVVM.Axes.AxisX
									axisX = enumerator.Current;

								// skip x-axes not having attached bar series.
								bool found = false;
								// X axes without a visible bar series are skipped, so their bar
								// layout data does not add any margin.
								foreach (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY sb in
									m_chart.m_viewXY.GetSeriesOfAxisX(axisX))
								{
									if (sb is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
										&& sb.m_bVisible)
									{
										found = true;
										break;
									}
								}
								if (!found)
								{
									continue;
								}

								// calculate axis specific margin
								if (axisX.mudcn != null)
								{
									int curMinConcentMargin = 0;
									// Margin for one side of an X axis: without stacking it is the
									// thickness sum plus the gaps between bars, so thicknesses
									// summing to 30 with 3 values and spacing 5 give 30 + 2 * 5 =
									// 40; stacked bars use the thickness sum alone. The largest
									// margin seen so far is kept.
									if (bvo.m_enumStacking == BarsStacking.None)
									{
										curMinConcentMargin = axisX.mudcn.m_iBarsThicknessSum
											+ (axisX.mudcn.m_listValues.Count - 1) * bvo.m_iBarSpacing;
									}
									else
									{
										curMinConcentMargin = axisX.mudcn.m_iBarsThicknessSum;
									}
									if (curMinConcentMargin > totalMinMargin)
									{
										totalMinMargin = curMinConcentMargin;
									}
								}
								if (axisX.mudco != null)
								{
									int curMaxConcentMargin = 0;
									if (bvo.m_enumStacking == BarsStacking.None)
									{
										curMaxConcentMargin = axisX.mudco.m_iBarsThicknessSum
											+ (axisX.mudco.m_listValues.Count - 1) * bvo.m_iBarSpacing;
									}
									else
									{
										curMaxConcentMargin = axisX.mudco.m_iBarsThicknessSum;
									}
									if (curMaxConcentMargin > totalMaxMargin)
									{
										totalMaxMargin = curMaxConcentMargin;
									}
								}

								// use temporary y-axis to calculate built in margin,
								// it uses fit values of y-axis that user declared.

								AxisY axisY = new AxisY(null);
								axisY.SetSubNodeOwners(m_ownerView);

								axisY.m_dMinimum = dMin;
								axisY.m_dMaximum = dMax;

								dMin -= m_chart.m_viewXY.anapi(axisY,
									0, totalMinMargin, -1, -1);
								dMax += m_chart.m_viewXY.anapi(axisY,
									0, totalMaxMargin, -1, -1);

								axisY.Dispose();
							}
						}

					} // finished calculating total margin
				} // end of horizontal bars
			} // end of if bar series exist

			#endregion

			// Stores info of valid found values.
			double dCalcTotalMaximum = double.MaxValue;
			// Going by the code, dCalcTotalMinimum accumulates the largest series maximum and
			// dCalcTotalMaximum the smallest series minimum; they are assigned crosswise to the
			// outputs at the end.
			double dCalcTotalMinimum = double.MinValue;
			fitvalid = false;

			// Find total minimum and maximum. fitvalid only means that at least one series was valid.

			for (int i = 0; i < seriesCount; i++)
			{
				if (collector.Ranges[i].Valid)
				{
					if (collector.Ranges[i].Maximum > dCalcTotalMinimum)
					{
						dCalcTotalMinimum = collector.Ranges[i].Maximum;
					}
					if (collector.Ranges[i].Minimum < dCalcTotalMaximum)
					{
						dCalcTotalMaximum = collector.Ranges[i].Minimum;
					}
					fitvalid = true;
				}
			}

			// drag the min max of bar series in.

			if (anyBarSeries)
			{
				// Bar extremes widen that range: dMax can raise the top and dMin can lower the
				// bottom.
				if (dMax > dCalcTotalMinimum)
				{
					dCalcTotalMinimum = dMax;
				}

				if (dMin < dCalcTotalMaximum)
				{
					dCalcTotalMaximum = dMin;
				}
			}

			// Return output values
			if (anyBarSeries || fitvalid) // any data found?
			{
				// A single value is given a range around it: linear 5 becomes 4..6; logarithmic
				// with base 10 becomes 0.5..50, and a value below m_cdDIT becomes m_cdDIT / 10 ..
				// m_cdDIT * 10, which keeps both ends positive.
				if (dCalcTotalMaximum == dCalcTotalMinimum) // one value only
				{
					if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
					{
						dCalcTotalMaximum -= 1;
						dCalcTotalMinimum += 1;
					}
					else
					{
						if (dCalcTotalMaximum < m_cdDIT) // logarithmic
						{
							dCalcTotalMaximum = m_cdDIT / m_dLogBase;
							dCalcTotalMinimum = m_cdDIT * m_dLogBase;
						}
						else
						{
							dCalcTotalMaximum /= m_dLogBase;
							dCalcTotalMinimum *= m_dLogBase;
						}
					}
				}
				// Both accumulators still at their starting extremes means no finite data was
				// found, as when horizontal bars set the flag but held no visible value.
				if (dCalcTotalMinimum == double.MinValue
					&& dCalcTotalMaximum == double.MaxValue)
				{
					return false; // no data found
				}
				minimum = dCalcTotalMaximum;
				maximum = dCalcTotalMinimum;
				return true;
			}
			else
			{
				return false; // no data found
			}
		} // GetSeriesMinMaxInternal

		/// <summary>
		/// Sets the axis range to the collected data range plus a margin; when no data is found
		/// nothing changes and scaleChanged stays false. The collector skips hidden series and
		/// series excluded from auto fit, while bar series go through their own visibility checks.
		/// </summary>
		internal void FitInternal(
			bool marginAsPixels, double marginPercents, int marginPixels, out bool scaleChanged,
			bool thorough, bool ignoreLogZeros, bool useLimits, double limitMinimum, double limitMaximum)
		{
			#region

			scaleChanged = false;
			double origMax = m_dMaximum;
			double origMin = m_dMinimum;

			#endregion

			double dMinimum, dMaximum;
			if (GetSeriesMinMaxInternal(out dMinimum, out dMaximum,
				thorough, ignoreLogZeros, useLimits, limitMinimum, limitMaximum, true))
			{
				#region

				if (marginAsPixels) // fit margin as pixels
				{
					#region

					// The locals are swapped in meaning: minimum holds the data top and maximum
					// the data bottom, so SetRange below receives the bottom first and the top
					// second.
					double minimum = dMaximum;
					double maximum = dMinimum;

					#region

					if (useLimits)
					{
						if (minimum > limitMaximum) { minimum = limitMaximum; }
						if (maximum < limitMinimum) { maximum = limitMinimum; }
					} // bounded by potential range limits

					// A bottom at MaxValue or a top at MinValue keeps the current axis value for
					// that end.
					if (double.MaxValue == maximum)
					{
						maximum = m_dMinimum;
					}

					if (double.MinValue == minimum)
					{
						minimum = m_dMaximum;
					}

					#endregion

					SetRange(maximum, minimum);

					float segmentTop, segmentHeight;
					GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

					// The pixel margin is applied as a zoom about the graph centre, and only when
					// both margins fit inside the segment: height 400 with margin 20 gives rate
					// (400 - 40) / 400 = 0.9, which is passed to the view's anapb.
					if (marginPixels != 0 && 2 * marginPixels < segmentHeight)
					{
						#region

						// The point is the horizontal centre of the graph rectangle and the
						// vertical centre of this axis' segment, the latter rounded to a whole
						// pixel.
						PointInt fitPoint = new PointInt(
							(m_ownerView.m_drawRoundGraphRect.Left + m_ownerView.m_drawRoundGraphRect.Left + m_ownerView.m_drawRoundGraphRect.Width) / 2,
							(float)MathRoutines.RoundToInt(segmentTop + segmentHeight / 2));

						#endregion

						double fitScaleRate = (segmentHeight - 2 * marginPixels) / segmentHeight;

						m_ownerView.anapb(fitPoint, fitScaleRate, false, true, true, false);

						m_ownerView.ResetInteractedObjectState();
					}

					#endregion
				}
				else // fit margin as percents
				{
					#region

					// Percent margin: data 10..50 with 10 percent gives 40 * 10 / 100 = 4, so the
					// range becomes 6..54 before limits are applied.
					double margin = marginPercents * (dMaximum - dMinimum) / 100;

					#region

					double minimum = dMaximum + margin;
					double maximum = dMinimum - margin;

					#region

					if (useLimits)
					{
						if (minimum > limitMaximum) { minimum = limitMaximum; }
						if (maximum < limitMinimum) { maximum = limitMinimum; }
					} // bounded by potential range limits

					// Either end equal to MaxValue keeps the current axis value for that end.
					if (double.MaxValue == maximum)
					{
						maximum = m_dMinimum;
					}

					if (double.MaxValue == minimum)
					{
						minimum = m_dMaximum;
					}

					#endregion

					SetRange(maximum, minimum);

					#endregion

					#endregion
				}

				// scaleChanged is true when either end moved by more than m_cdDIT compared with
				// the range before fitting.
				scaleChanged =
					(m_cdDIT < System.Math.Abs(origMax - m_dMaximum)
						|| m_cdDIT < System.Math.Abs(origMin - m_dMinimum));

				#endregion
			}
		} // FitInternal

		/// <summary>
		/// Determines the data minimum and maximum in this Y axis.
		/// </summary>
		/// <param name="totalMin">Resulting minimum in Y axis.</param>
		/// <param name="totalMax">Resulting maximum in Y axis.</param>
		/// <param name="ignoreZeros">Ignore zeros in finding minimums and maximums.</param>
		/// <returns>Whether there are any valid bar series.</returns>
		public bool GetBarsMinMaxOfThisYAxis(out double totalMin, out double totalMax, bool ignoreZeros)
		{
			// Outputs start at MinValue and MaxValue; the first pass looks for visible bar series
			// attached to this axis and notes the longest value array, and the method returns
			// false when there is no such series.
			totalMax = double.MinValue;
			totalMin = double.MaxValue;
			if (m_ownerView == null) { return false; }
			System.Collections.Generic.IList<
				global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY>
					list = m_ownerView.GetSeriesOfAxisY(this);
			bool anyVisibleBarSeries = false;

			// find out whether any valid bar series has been attached
			int maxValues = 0;
			int valuesLength = 0;
			using (global::System.Collections.Generic.IEnumerator<
				global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> enumerator
				= list.GetEnumerator())
			{
				while ((enumerator.MoveNext() == true))
				{
					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series =
						enumerator.Current;
					if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
						&& series.m_bVisible)
					{
						anyVisibleBarSeries = true;
						valuesLength = ((global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries)series).m_aValues.Length;
						if (valuesLength > maxValues)
						{
							maxValues = valuesLength;
						}
					}
				}
			}

			if (!anyVisibleBarSeries)
			{
				return false;
			}

			// calculate bar series maximum and minimum considering stacking

			bool groupByLocation =
				m_ownerView.m_barViewOptions.m_enumGrouping ==
				BarsGrouping.ByLocation;

			// StackStretchToSum shows 0 to the configured stack sum regardless of the bar values.
			if (m_ownerView.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
			{
				totalMin = 0;
				totalMax = m_ownerView.m_barViewOptions.m_dStackSum;
			} // end of StackStretchToSum
			else if (m_ownerView.m_barViewOptions.m_enumStacking == BarsStacking.None)
			{
				// Without stacking, each bar spans from its base level to base plus value: base 0
				// with values 3, -2 and 7 gives -2..7, and base 10 with values 3 and 5 gives
				// 10..15 because the base level itself counts. With ByLocation grouping only
				// values whose location lies strictly inside the series' X axis range count, and
				// ignoreZeros skips zero values.
				using (global::System.Collections.Generic.IEnumerator<
					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY>
						enumerator
					= list.GetEnumerator())
				{
					while ((enumerator.MoveNext() == true))
					{
						global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series =
							enumerator.Current;
						if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
							&& series.m_bVisible)
						{
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
								barSeries =
								series as global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries;
							int iPointCount = barSeries.m_aValues.Length;

							for (int i = 0; i < iPointCount; i++)
							{
								if (!ignoreZeros || barSeries.m_aValues[i].Value != 0)
								{
									if (!groupByLocation
										|| (barSeries.m_aValues[i].Location
											> (barSeries.m_axisX.m_dMinimum)
											&& barSeries.m_aValues[i].Location
											< (barSeries.m_axisX.m_dMaximum)))
									{
										if (barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value >
											totalMax)
										{
											totalMax =
												barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
										}
										if (barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value <
											totalMin)
										{
											totalMin =
												barSeries.m_dBaseLevel + barSeries.m_aValues[i].Value;
										}
										if (barSeries.m_dBaseLevel < totalMin)
										{
											totalMin = barSeries.m_dBaseLevel;
										}
									}
								}
							}
						}
					}
				}
			} // end of stacking Concentric
			else if (m_ownerView.m_barViewOptions.m_enumStacking
				== BarsStacking.Stack)
			{
				#region

				double[] totalSum = null;
				double[] totalSumNeg = null;
				// With stack groups and ByLocation grouping, each group's positive and negative
				// values are summed separately, and the group count replaces maxValues.
				if (m_stackGroups != null & groupByLocation)
				{
					maxValues = m_stackGroups.Count;
					totalSum = new double[maxValues];
					totalSumNeg = new double[maxValues];
					for (int i = 0; i < maxValues; i++)
					{
						BarGroupData stackGroup = m_stackGroups[i];
						int sSize = stackGroup.m_listValues.Count;
						double totalPositiveSum = 0;
						double totalNegativeSum = 0;
						for (int j = 0; j < sSize; ++j)
						{
							double val = stackGroup.m_listValues[j].Value;
							if (0 <= val)
							{
								totalPositiveSum += val;
							}
							else
							{
								totalNegativeSum += val;
							}
						}
						totalSum[i] = totalPositiveSum;
						totalSumNeg[i] = totalNegativeSum;
					}
				}
				else
				{
					// Otherwise sums run per point index across the series, relative to each
					// series' base level; series values [2, 3] and [4, -1] on base 0 give positive
					// sums [6, 3] and negative sums [0, -1]. Zeros are not skipped in Stack mode.
					System.Collections.Generic.List<double> totalValNorm = new System.Collections.Generic.List<double>();
					System.Collections.Generic.List<double> totalValInv = new System.Collections.Generic.List<double>();

					using (global::System.Collections.Generic.IEnumerator
						<global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY>
							enumerator = list.GetEnumerator())
					{
						while ((enumerator.MoveNext() == true))
						{
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series =
								enumerator.Current;
							if (series is
								global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
								&& series.m_bVisible)
							{
								global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries
									barSeries =
									series as
										global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries;
								int iPointCountSr = barSeries.m_aValues.Length;

								// The running lists grow to the longest series so shorter series
								// leave their missing indexes at 0.
								while (totalValNorm.Count < iPointCountSr)
								{
									totalValNorm.Add(0);
									totalValInv.Add(0);
								}

								for (int i = 0; i < iPointCountSr; i++)
								{
									double value =
										barSeries.m_aValues[i].Value - barSeries.m_dBaseLevel;
									if (0 < value)
									{
										totalValNorm[i] += value;
									}
									else
									{
										totalValInv[i] += value;
									}
								}
							}
						}
					}
					maxValues = totalValNorm.Count;
					totalSum = totalValNorm.ToArray();
					totalSumNeg = totalValInv.ToArray();
				}

				#endregion

				#region

				// The stack extremes are the largest positive sum and the smallest negative sum;
				// in the example above this gives -1..6, and because negative sums start at 0 the
				// bottom is never above 0.
				for (int i = 0; i < maxValues; i++)
				{
					if (totalSum[i] > totalMax)
					{
						totalMax = totalSum[i];
					}
					if (totalSumNeg[i] < totalMin)
					{
						totalMin = totalSumNeg[i];
					}
				}

				#endregion
			} // end of stack type Stack
			// For a stacking value not handled by the branches above, the outputs keep their
			// MinValue and MaxValue starting values while the method still returns true.
			return anyVisibleBarSeries;
		} // GetBarsMinMaxOfThisYAxis

		/// <summary>
		/// Drops everything derived from the current render state: the tick format cache, the
		/// segment cache and the measured label size, then the base data, the four draw resources
		/// and the title and units render data.
		/// </summary>
		internal override void FreeDrawData()
		{
			#region

			ClearTickFormatCache();
			m_bSegmentCacheValid = false;
			m_fValueLabelMaxSize = -1;

			base.FreeDrawData();

			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawResource4);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawResource2);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawResource3);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawResource1);

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (m_units != null)
			{
				m_units.FreeDrawData();
			}

			#region

			m_drawResource4 = null;
			m_drawResource2 = null;
			m_drawResource3 = null;
			m_drawResource1 = null;

			#endregion

			#endregion
		} // FreeDrawData

		/// <summary>
		/// Converts value on axis to coordinate value on Y axis.
		/// </summary>
		/// <param name="value">Value along axis.</param>
		/// <returns>Y-coordinate value.</returns>
		public float ValueToCoord(double value, bool useDIP = true)
		{
			// Public value-to-coordinate form: pixels from ValueToCoordNonDPI, converted to
			// device-independent units with PxToDip unless useDIP is false.
			float px = ValueToCoordNonDPI(value);
			return useDIP ? global::ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.PxToDip(px, true) : px;
		} // ValueToCoord

		/// <summary>
		/// Converts value on axis to rounded cordinate value on Y axis.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="value">Value along axis.</param>
		/// <returns>Y-coordinate value.</returns>
		[global::System.Runtime.CompilerServices.MethodImpl(
			global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal float ValueToCoordRounded(double value)
		{
			// Rounds half up through Floor(x + 0.5): 12.5 gives 13 and -2.5 gives -2.
			return (float)(global::System.Math.Floor(ValueToCoordNonDPI(value) + 0.5));
		} // ValueToCoordRounded

		/// <summary>
		/// Converts value on axis to cordinate value on Y axis.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="value">Value along axis.</param>
		/// <returns>Y-coordinate value.</returns>
		internal float ValueToCoordNonDPI(double value)
		{
			//some error occured
			if (m_ownerView == null || m_ownerView.m_drawRoundGsdi == null)
			{
				return 0;
			}

			// Reached only with a view and its segment info, the early return above giving 0
			// otherwise; the value is mapped inside the current segment.
			float segmentTop, segmentHeight;
			GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			return ValueToCoordInternal(value, segmentTop, segmentHeight);
		} // ValueToCoordNonDPI

		/// <summary>
		/// Converts value array on axis to Y-coordinate value array.
		/// </summary>
		/// <param name="values">Values along axis.</param>
		/// <returns>Y-coordinate values.</returns>
		public float[] ValuesToCoords(double[] values, bool useDIP = true)
		{
			// Returns null without view or chart; otherwise every value is mapped in the current
			// segment, and useDIP divides each result by the DPI factor.
			if (m_ownerView == null || m_chart == null)
			{
				return null;
			}

			float segmentTop, segmentHeight;
			GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			float[] coords = ValuesToCoordsInternal(values, segmentTop, segmentHeight, useDIP);

			return coords;
		} // ValuesToCoords

		/// <summary>
		/// Converts coordinate value on Y axis to axis value.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="coordY">Y-coordinate value.</param>
		/// <param name="topY">Y from where value points are measured.</param>
		/// <param name="workingHeight">Height of working area of axis.</param>
		/// <returns>Axis value.</returns>
		internal double CoordToValueInSegment(float coordY, float topY, float workingHeight)
		{
			// Inverse of ValueToCoordInternal. Linear: top 50, height 201 and range 0..100 make
			// one pixel worth 0.5, so row 200 gives 0 + (250 - 200) * 0.5 = 25, and on a reversed
			// axis row 100 gives 100 - 150 * 0.5 = 25. A one-row segment makes the pixel value 0,
			// so every row returns the minimum, or the maximum when reversed.
			if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
			{
				// Value of one pixel along axis.
				double linLabelValue;
				linLabelValue = 0;
				if ((workingHeight - 1) != 0)
				{
					linLabelValue = (m_dMaximum - m_dMinimum) / (workingHeight - 1);
				}

				if (!m_bReversed)
				{
					return (m_dMinimum + (topY + workingHeight - 1 - coordY) * linLabelValue);
				}
				else
				{
					return (m_dMaximum + (topY + workingHeight - 1 - coordY) * -linLabelValue);
				}
			}
			else
			{
				// Logarithmic: the exponent is interpolated between log minimum and maximum and
				// the log base is raised to it; with logs 0..2, base 10 and the example segment,
				// row 150 gives exponent 1 and value 10.
				double dCNUO = m_dLogMinimum;
				double dCNUP = m_dLogMaximum;
				double exponent = 1;
				if (!m_bReversed)
				{
					exponent = dCNUO
						+ (dCNUP - dCNUO)
							* (topY + workingHeight - 1 - coordY) / (workingHeight - 1);
				}
				else
				{
					exponent =
						(coordY - topY) * (dCNUP - dCNUO) / (workingHeight - 1d)
						+ dCNUO;
				}
				return System.Math.Pow(m_dLogBase, exponent);
			}
		} // CoordToValueInSegment

		/// <summary>
		/// Converts Y-coordinate value array to value array.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="coordsY">Y-coordinate values.</param>
		/// <param name="topY">Y from where value points are measured.</param>
		/// <param name="workingHeight">Height of working area of axis along which value points are measured.</param>
		/// <param name="useDIP">Coordinates are device independent.</param>
		/// <returns>Axis values.</returns>
		internal double[] CoordsToValuesInternal(
			float[] coordsY, float topY, float workingHeight, bool useDIP = false)
		{
			// Array inverse with the same formulas; a null input gives null, and with useDIP each
			// coordinate is first multiplied by the chart's m_fDPIYCoeff.
			if (coordsY == null)
			{
				return null;
			}
			int size = coordsY.Length;
			double[] result = new double[size];
			float pixelRate = useDIP ? m_chart.m_fDPIYCoeff : 1;

			if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
			{
				// Value of one pixel along axis.
				double labelValueForOnePixel = 0;
				if ((workingHeight - 1) != 0)
				{
					labelValueForOnePixel = (m_dMaximum - m_dMinimum) / (workingHeight - 1);
				}

				if (!m_bReversed)
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (m_dMinimum +
							(topY + workingHeight - 1 - coordsY[i] * pixelRate) * labelValueForOnePixel);
					}
				}
				else
				{
					for (int i = 0; i < size; i++)
					{
						result[i] = (m_dMaximum +
							(topY + workingHeight - 1 - coordsY[i] * pixelRate) * -labelValueForOnePixel);
					}
				}
			}
			else
			{
				double dCNUO = m_dLogMinimum;
				double dCNUP = m_dLogMaximum;
				double exponent = 1;
				if (!m_bReversed)
				{
					for (int i = 0; i < size; i++)
					{
						exponent = dCNUO
							+ (dCNUP - dCNUO)
								* (topY + workingHeight - 1
									- coordsY[i] * pixelRate) / (workingHeight - 1);

						result[i] = System.Math.Pow(m_dLogBase, exponent);
					}
				}
				else
				{
					for (int i = 0; i < size; i++)
					{
						exponent =
							(coordsY[i] * pixelRate - topY) * (dCNUP - dCNUO) / (workingHeight - 1d)
							+ dCNUO;

						result[i] = System.Math.Pow(m_dLogBase, exponent);
					}
				}
			}

			return result;
		} // CoordsToValuesInternal

		/// <summary>
		/// Calculates space needs for this axis control.<br></br>
		/// Internal version.
		/// </summary>
		/// <param name="axisLayout">Axis layout of the view.</param>
		/// <param name="measureTextRect">Delegate for axis configuration to substitute.</param>
		/// <param name="anchorRatio">Share of the required width that lies before the axis line.</param>
		/// <returns>Required width of this control.</returns>
		internal float CalculateRequiredWidth(
			global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout axisLayout, LightningChart.TextMeasureHandler measureTextRect, out double anchorRatio)
		{
			#region

			// Measures how wide the axis must be and where its line sits in that width. Axis
			// thickness, ticks with labels, units, title and scale nib are each split into a part
			// before the line, bearing0, and after it, bearing1, by their alignment fraction from
			// ToDiv; each side takes its largest part, the width is their sum and anchorRatio is
			// bearing0 over that width.
			global::ElvaRo.WPF.ChartingMVVM.Alignment horT0 = global::ElvaRo.WPF.ChartingMVVM.Alignment.Center;
			global::ElvaRo.WPF.ChartingMVVM.Alignment horT1 = global::ElvaRo.WPF.ChartingMVVM.Alignment.Center;
			global::ElvaRo.WPF.ChartingMVVM.Alignment horV0 = global::ElvaRo.WPF.ChartingMVVM.Alignment.Center;
			global::ElvaRo.WPF.ChartingMVVM.Alignment horV1 = global::ElvaRo.WPF.ChartingMVVM.Alignment.Center;

			double size_AxisTitle = 0;
			double size_AxisUnits = 0;

			#endregion

			#region get graph height

			float segmentTop, segmentHeight;
			GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			// A zero or negative segment height means no usable segment yet, so the axis asks for
			// no width and reports a centred line.
			if (segmentHeight <= 0)
			{
				// some invalid axis segments
				anchorRatio = 0.5;
				return 0;
			}

			#endregion

			#region

			int divCount;
			// Called for its side effect of measuring m_iLabelsDimensionsOnAxis when that is
			// unset; the step and count are not used here.
			this.GetDivisionValue(segmentHeight, out divCount, measureTextRect);

			#endregion

			#region Labels width

			float maxLabelsWidth = 0; // Label bearing by height of Y-axis.
			if (m_bLabelsVisible)
			{
				// The label width is measured once and reused until FreeDrawData resets
				// m_fValueLabelMaxSize; hidden labels count as 0.
				if (m_fValueLabelMaxSize <= 0)
				{
					// Calculate max label width for currently used format
					CalculateTickLabelsWidth(ref m_fValueLabelMaxSize, segmentHeight, measureTextRect);
				}
				maxLabelsWidth = m_fValueLabelMaxSize;
			}

			#endregion

			#region Tick bearing.

			float tickBearingUpper = 0;
			float tickBearingLower = 0;

			// Major tick length goes to the upper bearing and minor tick length to the lower one;
			// with custom ticks and labels of non-zero width the longest custom tick replaces them
			// and the minor tick is ignored. A missing tick style leaves its alignment Center.
			if (m_majorTickStyle != null)
			{
				horV0 = m_majorTickStyle.m_enumAlignment;
				if (m_majorTickStyle.m_bVisible)
				{
					tickBearingUpper = m_majorTickStyle.m_iLineLength;
				}

			}

			if (0 < maxLabelsWidth && m_bCustomTicksEnabled)
			{
				tickBearingUpper = GetCustomAxisMaxTickLength();
				tickBearingLower = 0;
			}
			else if (m_minorTickStyle != null)
			{
				horV1 = m_minorTickStyle.m_enumAlignment;
				if (m_minorTickStyle.m_bVisible)
				{
					tickBearingLower = m_minorTickStyle.m_iLineLength;
				}
			}

			#endregion

			#region Nib overshoot. Will be zero, if Lined axis

			float nibOvershootSize = 0;

			if (m_scaleNib != null)
			{
				// The nib width, 3 after CreateScaleNib, is split below by the axis alignment
				// fraction.
				nibOvershootSize = (float)m_scaleNib.m_size.m_dWidth;
			}

			#endregion

			#region region Title/device bearing.

			m_fTitleWidth = 0;
			if (m_title != null && m_title.m_bVisible)
			{
				#region

				// Calculate title's rotated rectangle size along Y-axis

				if (m_title.m_fAxisTitleSize < 0)
				{
					// A negative cached size means the title still needs measuring; its rotated
					// width is stored on the title itself and reused by later calls.
					m_title.m_fAxisTitleSize =
						AxisBase.CalculateSizeOfString(
							m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, measureTextRect).Width;
				}

				#endregion

				// The title's distance from the axis adds to its width when the title is not
				// centred.
				size_AxisTitle = m_title.m_iDistanceFromAxis;
				m_fTitleWidth = m_title.m_fAxisTitleSize;

				horT0 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToAlign(m_title.m_enumHorizAlign);
			}

			m_fUnitsWidth = 0;
			if (m_units != null && m_units.m_bVisible)
			{
				#region

				// Calculate units' rotated rectangle size along Y-axis

				if (m_units.m_fAxisTitleSize < 0)
				{
					// Units get 9 extra pixels on top of their measured width, and the sum is what
					// is cached.
					m_units.m_fAxisTitleSize =
						AxisBase.CalculateSizeOfString(
							m_units.m_strTitleText, m_units.m_font, m_units.m_dAngle, measureTextRect).Width
						+ 9;
				}

				#endregion

				size_AxisUnits = m_units.m_iDistanceFromAxis;
				m_fUnitsWidth = m_units.m_fAxisTitleSize;

				horT1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToAlign(m_units.m_enumHorizAlign);
			}
			#endregion

			bool automaticTitlePositioningEnabled = false;
			if (axisLayout != null)
			{
				// With automatic title placement the distances set on title and units are replaced
				// below by the tick-and-label bearing on the title's side, or by 0 when ticks are
				// centred.
				automaticTitlePositioningEnabled = axisLayout.m_bYAxisTitleAutoplacement;
			}

			#region

			double horT0Value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv(horT0);
			double horT1Value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv(horT1);
			double horV0Value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv(horV0);
			double horV1Value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv(horV1);
			double alignValue = ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv(this.m_enumAlignment);
			// Axis thickness split: alignment fraction a puts thickness * a before the line and
			// thickness * (1 - a) after it.
			double alignValue1minusValue = m_dAxisThickness * alignValue;
			double alignValueMinusValue1Value = m_dAxisThickness * (1d - alignValue);

			double tickBearingMax = System.Math.Max(tickBearingUpper, tickBearingLower);
			double tickLabelDistBearing0;
			double tickLabelDistBearing1;
			// For non-centred ticks each side gets the longer tick portion on that side plus the
			// gap and labels share. For centred ticks both sides get the larger of the longest
			// tick and the labels width plus the gap: major tick 5, minor 3, labels 30 and gap 4
			// give 34 per side.
			if (horV0 != global::ElvaRo.WPF.ChartingMVVM.Alignment.Center)
			{
				tickLabelDistBearing0 =
					System.Math.Max(
						tickBearingUpper * horV0Value,
						tickBearingLower * horV1Value) +
					(m_dLabelTickGap + maxLabelsWidth) * horV0Value;
				tickLabelDistBearing1 =
					System.Math.Max(
						tickBearingUpper * (1d - horV0Value),
						tickBearingLower * (1d - horV1Value)) +
					(m_dLabelTickGap + maxLabelsWidth) * (1d - horV0Value);

				if (automaticTitlePositioningEnabled)
				{
					size_AxisTitle = size_AxisUnits =
						horT0Value * tickLabelDistBearing0
						+ (1d - horT0Value) * tickLabelDistBearing1;
				}
			}
			else
			{
				tickLabelDistBearing0 = tickLabelDistBearing1 =
					System.Math.Max(tickBearingMax, (double)maxLabelsWidth) + m_dLabelTickGap;

				if (automaticTitlePositioningEnabled)
				{
					size_AxisTitle = size_AxisUnits = 0;
				}
			}

			double unitBearingSize;
			double unitBearing0;
			double unitBearing1;
			// The code treats a fraction of 0.5 as centred, which puts half the units width on
			// each side with no distance or thickness; any other fraction stacks width plus
			// distance, split by the fraction, on top of the thickness share. The title follows
			// the same rule.
			if (horT1Value != 0.5)
			{
				unitBearingSize = m_fUnitsWidth + size_AxisUnits;
				unitBearing0 = alignValue1minusValue + unitBearingSize * horT1Value;
				unitBearing1 = alignValueMinusValue1Value
					+ unitBearingSize * (1d - horT1Value);
			}
			else
			{
				unitBearingSize = unitBearing0 = unitBearing1 =
					m_fUnitsWidth * horT1Value;
			}

			double titleBearingSize;
			double titleBearing0;
			double titleBearing1;
			if (horT0Value != 0.5)
			{
				titleBearingSize = m_fTitleWidth + size_AxisTitle;
				titleBearing0 = alignValue1minusValue + titleBearingSize * horT0Value;
				titleBearing1 = alignValueMinusValue1Value
					+ titleBearingSize * (1d - horT0Value);
			}
			else
			{
				titleBearingSize = titleBearing0 = titleBearing1 =
					m_fTitleWidth * horT0Value;
			}

			double scaleNibBearing0 = nibOvershootSize * alignValue;
			double scaleNibBearing1 = nibOvershootSize * (1d - alignValue);

			// Continuing the centred example, if thickness, units, title and nib shares are all
			// below 34, both bearings are 34, so the width is 68 and anchorRatio is 0.5.
			double bearing0 = System.Math.Max(
				System.Math.Max(
					System.Math.Max(
						System.Math.Max(alignValue1minusValue, tickLabelDistBearing0),
						unitBearing0),
					titleBearing0),
				scaleNibBearing0);
			double bearing1 = System.Math.Max(
				System.Math.Max(
					System.Math.Max(
						System.Math.Max(alignValueMinusValue1Value, tickLabelDistBearing1),
						unitBearing1),
					titleBearing1),
				scaleNibBearing1);

			double requiredWidth = bearing0 + bearing1;
			anchorRatio = bearing0 / requiredWidth;
			return (float)requiredWidth;

			#endregion
		} // CalculateRequiredWidth

		/// <summary>
		/// Calculates maximum width of labels that get ticks.
		/// </summary>
		/// <param name="ticksWidth">Resulting maximum label width.</param>
		/// <param name="height">Height available for the axis.</param>
		/// <param name="measureTextRect">Delegate for axis configuration to substitute.</param>
		private void CalculateTickLabelsWidth(ref float ticksWidth, float height, LightningChart.TextMeasureHandler measureTextRect)
		{
			#region

			// Grows ticksWidth to the widest tick label and, when endpoint labels are shown, to
			// the widest endpoint label that would be drawn; with no tick values it sets
			// ticksWidth to 0. The labels font reference is given this axis as owner first if it
			// has none.
			if (m_labelsFontRef.m_owner == null)
			{
				m_labelsFontRef.SetSubNodeOwners(this);
			}
			global::ElvaRo.RenderingDefinitions.SharedFont fontIncludingAppliedStyle = m_labelsFont;

			string strFormat = m_strLabelsNumberFormat;
			string strTimeFormat = m_strLabelsTimeFormat;
			// The division format starts as the text of tastd.anfys(95715) and may be replaced by
			// GetTickValues together with the other two formats.
			string strCSharpFormat = global::tastd.anfys(95715);

			#endregion

			double[] ticks = GetTickValues(
				height, ref strFormat, ref strTimeFormat, ref strCSharpFormat, measureTextRect);
			if (ticks != null && 0 < ticks.Length)
			{
				#region

				System.Collections.Generic.List<string> tickStrings =
					new System.Collections.Generic.List<string>();
				int maxLabelHeight = 0;
				for (int i = 0, size = ticks.Length; i < size; ++i)
				{
					#region

					double tick = ticks[i];
					// A label from DoFormatLabelValue takes priority; only an empty result falls
					// back to FormatAxisValue with the formats handed back by GetTickValues.
					string str = DoFormatLabelValue(tick);

					#endregion

					if (str == null || str.Length == 0)
					{
						#region

						str = FormatAxisValue(tick, strTimeFormat, strFormat, true);

						#endregion
					}

					tickStrings.Insert(i, str);

					#region

					SizeFloat labelSize = AxisBase.CalculateSizeOfString(str, fontIncludingAppliedStyle, m_dLabelsAngle, measureTextRect);

					#endregion

					ticksWidth = System.Math.Max(ticksWidth, labelSize.Width);
					// The tallest label height is kept so the endpoint checks below can tell
					// whether a tick sits within one label of an axis end.
					maxLabelHeight = System.Math.Max(maxLabelHeight, (int)labelSize.Height);
				}

				#region

				// An endpoint label is measured only when the nearest tick lies more than one
				// label height from that end and m_bPreferEndPointLabelsOverNearbyMajorTick is
				// off. On a normal axis with the minimum at row 450, the first tick at row 400 and
				// labels 14 high, 436 <= 400 is false, so the minimum's label is measured.
				if (m_bEndPointLabelsVisible)
				{
					string strTmp = global::System.String.Empty;

					// Minimum endpoint label 

					bool allowed = false;
					if (tickStrings.Count > 0)
					{
						float firstTickY = ValueToCoordNonDPI(ticks[0]);
						allowed = this.ValueToCoordNonDPI(m_dMinimum) - maxLabelHeight <= firstTickY;
					}

					// if labels should be positioned over major ticks then use the colliding labels
					// instead of end point labels
					if (!allowed
						&& !m_bPreferEndPointLabelsOverNearbyMajorTick)
					{
						// Find label for custom tick
						strTmp = DoFormatLabelValue(m_dMinimum);
						if (string.IsNullOrEmpty(strTmp))
						{
							// Without a custom label the endpoint gets its own format from
							// GetAxisEndPointLabelFormat rather than the tick format.
							string strFormatTmp = GetAxisEndPointLabelFormat(m_dMinimum);
							strTmp = FormatAxisValue(m_dMinimum, strTimeFormat, strFormatTmp, true);
						}

						ticksWidth = System.Math.Max(
							ticksWidth,
							AxisBase.CalculateSizeOfString(strTmp, fontIncludingAppliedStyle, m_dLabelsAngle, measureTextRect).Width);
					}

					// Maximum endpoint label 

					allowed = false;
					// The maximum end mirrors this: the last tick has to lie within one label
					// height below the maximum's row for its endpoint label to be left out.
					if (tickStrings.Count > 0)
					{
						float lastTickY = ValueToCoordNonDPI(ticks[ticks.Length - 1]);
						allowed = this.ValueToCoordNonDPI(m_dMaximum) + maxLabelHeight >= lastTickY;
					}

					// if labels should be positioned over major ticks then use the colliding labels
					// instead of end point labels
					if (!allowed
						&& !m_bPreferEndPointLabelsOverNearbyMajorTick)
					{
						// Find label for custom tick
						strTmp = DoFormatLabelValue(m_dMaximum);
						if (string.IsNullOrEmpty(strTmp))
						{
							string strFormatTmp = GetAxisEndPointLabelFormat(m_dMaximum);
							strTmp = FormatAxisValue(m_dMaximum, strTimeFormat, strFormatTmp, true);
						}

						ticksWidth = System.Math.Max(
							ticksWidth,
							AxisBase.CalculateSizeOfString(strTmp, fontIncludingAppliedStyle, m_dLabelsAngle, measureTextRect).Width);
					}
				}

				#endregion

				#endregion
			}
			else
			{
				ticksWidth = 0;
			}
		} // CalculateTickLabelsWidth

		/// <summary>
		/// Composes tick value array for the axis.
		/// </summary>
		/// <param name="labelsBreadth">Available length along the axis.</param>
		/// <param name="strFormat">Number format.</param>
		/// <param name="strTimeFormat">DateTime format.</param>
		/// <param name="strCSharpFormat">Division value format.</param>
		/// <param name="measureTextRect">Delegate for axis configuration to substitute.</param>
		/// <returns>Array of division values.</returns>
		internal double[] GetTickValues(float labelsBreadth,
			ref string strFormat, ref string strTimeFormat, ref string strCSharpFormat,
			LightningChart.TextMeasureHandler measureTextRect)
		{
			#region

			// Returns the tick values for the current range and hands back the formats to use
			// through the three ref strings, reusing the previous result while it and its division
			// format are cached; on a hit the caller's strings are overwritten with the cached
			// ones.
			if (m_cachedTickValues != null && m_strCachedDivFormat != null)
			{
				strFormat = m_strCachedNumberFormat;
				strTimeFormat = m_strCachedTimeFormat;
				strCSharpFormat = m_strCachedDivFormat;
				return m_cachedTickValues;
			}

			double[] result = null;

			// Automatic division spacing is used only on linear axes; a logarithmic axis goes
			// through the major-tick path, which also requires the major grid and tick style to
			// exist.
			bool autoFormatLogIssue =
				m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Logarithmic;

			#endregion

			// Auto spacing: ticks come from the label size through GetAutoDivisionValues, and with
			// auto formatting the division format replaces the time format on Time and DateTime
			// axes and the number format otherwise.
			if (m_bAutoDivSpacing && !autoFormatLogIssue
				&& !m_bCustomTicksEnabled)
			{
				#region

				result = GetAutoDivisionValues(labelsBreadth, out strCSharpFormat, measureTextRect);
				if (m_bAutoFormatLabels)
				{
					if (m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Time
						|| m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime)
					{
						strTimeFormat = strCSharpFormat;
					}
					else
					{
						strFormat = strCSharpFormat;
					}
				}

				#endregion
			}
			else if (m_bCustomTicksEnabled)
			{
				#region Custom ticks or custom tick styles

				// Custom ticks: values outside the range are dropped and the array is shrunk,
				// keeping the collection's order; the format strings stay as the caller passed
				// them.
				global::ElvaRo.WPF.ChartingMVVM.Axes.CustomAxisTickCollection customTicks =
					this.m_listSortedCustomTicks;
				int max = customTicks.Count;
				double[] values = new double[max];
				double dValue;
				int pos = 0;
				for (int i = 0; i < max; i++)
				{
					dValue = customTicks[i].m_dValue;
					if (m_dMinimum <= dValue && dValue <= m_dMaximum)
					{
						values[pos++] = dValue;
					}
				}
				if (pos != max)
				{
					System.Array.Resize(ref values, pos);
				}
				result = values;

				#endregion
			}
			else if (m_majorGrid != null && m_majorTickStyle != null)
			{
				#region Normally along major ticks.

				if (autoFormatLogIssue)
				{
					// Logarithmic major ticks have their own tick and format calculation.
					result = CalculateMajorTicksLog();
					if (m_bAutoFormatLabels)
					{
						strCSharpFormat = CalculateAutolabelsFormatForLogAxis();
						if (m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Time
							|| m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime)
						{
							strTimeFormat = strCSharpFormat;
						}
						else
						{
							strFormat = strCSharpFormat;
						}
					}
				}
				else
				{
					// Linear major ticks with auto formatting derive the format from the tick
					// spacing, taken as range over tick count minus 1 with at least 2 ticks
					// assumed; six ticks over 0..100 give 100 / 5 = 20.
					result = CalculateMajorTicks(m_dMinimum, m_dMaximum, labelsBreadth);
					if (m_bAutoFormatLabels)
					{
						int divCount = 2;
						if (result != null)
						{
							divCount = result.Length;
						}
						if (divCount < 2)
						{
							divCount = 2;
						}
						double valueLabelsNumber = 0;
						CalculateAutolabelsFormat(
							(m_dMaximum - m_dMinimum) / (divCount - 1),
										 ref strCSharpFormat, ref valueLabelsNumber, double.NaN);
						if (m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Time
							|| m_valueType == global::ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime)
						{
							strTimeFormat = strCSharpFormat;
						}
						else
						{
							strFormat = strCSharpFormat;
						}
					}
				}

				#endregion
			}

			// The result is stored even when null, as when no branch applies; a null array never
			// counts as a cache hit, so that case recomputes on every call.
			m_cachedTickValues = result;
			m_strCachedNumberFormat = strFormat;
			m_strCachedTimeFormat = strTimeFormat;
			m_strCachedDivFormat = strCSharpFormat;
			return result;
		} // GetTickValues

		/// <summary>
		/// Starts a two-point touch zoom: after TouchZoomStart, m_bReverseTouchMinMax is set when
		/// the end point lies nearer than the start point to the row of m_dStoredMin, and both
		/// touch rows are converted to axis values in m_dTouchV1 and m_dTouchV2 for UpdateZoom.
		/// </summary>
		internal void BeginZoom(
			global::ElvaRo.RenderingDefinitions.PointFloat start,
			global::ElvaRo.RenderingDefinitions.PointFloat end)
		{
			if (m_bZoomingEnabled)
			{
				#region get start values

				this.TouchZoomStart();

				float dCalcAxisCoord1 =
					ValueToCoordNonDPI(m_dStoredMin);

				#endregion

				#region measure bias

				m_bReverseTouchMinMax =
					System.Math.Abs(dCalcAxisCoord1 - end.Y)
					< System.Math.Abs(dCalcAxisCoord1 - start.Y);
				CoordToValueInternal(start.Y, out m_dTouchV1);
				CoordToValueInternal(end.Y, out m_dTouchV2);

				#endregion
			}
		} // BeginZoom

		/// <summary>
		/// Computes the zoomed range into m_dBeforeZoomMin and m_dBeforeZoomMax without applying
		/// it. The new span is the stored span scaled by the ratio of the two pixel distances:
		/// stored range 100, range points 200 pixels apart and drag points 400 apart give 100 * 200
		/// / 400 = 50.
		/// </summary>
		internal void UpdateZoom(
			global::ElvaRo.RenderingDefinitions.PointFloat rangeStart,
			global::ElvaRo.RenderingDefinitions.PointFloat rangeEnd,
			global::ElvaRo.RenderingDefinitions.PointFloat dragStart,
			global::ElvaRo.RenderingDefinitions.PointFloat dragEnd)
		{
			if (m_bZoomingEnabled)
			{
				double oldRange;
				if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
				{
					// On a logarithmic axis the stored span is measured in log units of
					// m_dLogBase, so the ratio scales decades rather than values.
					oldRange = (m_dStoredMax - m_dStoredMin);
				}
				else
				{
					oldRange =
						System.Math.Log(m_dStoredMax, m_dLogBase)
						- System.Math.Log(m_dStoredMin, m_dLogBase);
				}
				double dCalcZoomHeightUnit =
					System.Math.Abs(rangeStart.Y - rangeEnd.Y);
				double dCalcMousePosition =
					System.Math.Abs(dragStart.Y - dragEnd.Y);

				// Distances below one pixel are raised to 1 so the ratio stays finite when the two
				// points coincide.
				if (dCalcZoomHeightUnit < 1)
				{
					dCalcZoomHeightUnit = 1;
				}
				if (dCalcMousePosition < 1)
				{
					dCalcMousePosition = 1;
				}

				double dValueMultiply =
					oldRange * (dCalcZoomHeightUnit / dCalcMousePosition);

				// The active area height is used when known; a height of 0 falls back to the
				// segment height, which also supplies the segment top used by the edge fallbacks
				// below.
				double workingAreaHeight = m_rectAxisActiveArea.Height;
				float segmentTop = 0;
				if (workingAreaHeight == 0)
				{
					float segmentHeight = 0;
					this.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
					workingAreaHeight = segmentHeight;
				}

				if (m_scaleType == global::ElvaRo.WPF.ChartingMVVM.ScaleType.Linear)
				{
					// Linear: pixels per unit is height over the new span, and the minimum is
					// solved so the anchored touch value stays under its drag point. Normal axis,
					// bottom 450, height 400, span 50: 8 pixels per unit; touch value 30 at drag
					// row 250 gives (250 - 450 + 240) / 8 = 5, so the range becomes 5..55 and 30
					// sits 200 pixels above the bottom, on row 250.
					double dDynamicVisualTicks =
						workingAreaHeight / dValueMultiply;

					if (m_bReversed)
					{
						// An active area top of exactly 0 is taken as unset and replaced by the
						// segment top; the bottom below is treated the same way.
						double minY = m_rectAxisActiveArea.Top;
						if (minY == 0) { minY = segmentTop; }
						if (m_bReverseTouchMinMax) // choose lower
						{
							m_dBeforeZoomMin =
								(minY + dDynamicVisualTicks * m_dTouchV2
									- dragEnd.Y) / dDynamicVisualTicks;
						}
						else // choose upper
						{
							m_dBeforeZoomMin =
								(minY + dDynamicVisualTicks * m_dTouchV1
									- dragStart.Y) / dDynamicVisualTicks;
						}
					}
					else
					{
						double maxY = m_rectAxisActiveArea.Bottom;
						if (maxY == 0) { maxY = segmentTop + workingAreaHeight; }
						if (m_bReverseTouchMinMax) // choose lower
						{
							m_dBeforeZoomMin =
								(dragEnd.Y - maxY + dDynamicVisualTicks * m_dTouchV2)
								/ dDynamicVisualTicks;
						}
						else // choose upper
						{
							m_dBeforeZoomMin =
								(dragStart.Y - maxY + dDynamicVisualTicks * m_dTouchV1)
								/ dDynamicVisualTicks;
						}
					}

					m_dBeforeZoomMax = m_dBeforeZoomMin + dValueMultiply;
				}
				else // log
				{
					// Logarithmic: the same solving runs on the logs of the touch values, and the
					// minimum and maximum become the log base raised to the solved exponent and to
					// that exponent plus the span.
					double dynamicVisualTicks;

					if (m_bReversed)
					{
						double minY = m_rectAxisActiveArea.Top;
						if (minY == 0) { minY = segmentTop; }
						if (m_bReverseTouchMinMax) // choose lower
						{
							dynamicVisualTicks = dValueMultiply *
								((dragEnd.Y - minY - workingAreaHeight *
								System.Math.Log(m_dTouchV2, m_dLogBase) / dValueMultiply) / -workingAreaHeight);
						}
						else // choose upper
						{
							dynamicVisualTicks = dValueMultiply *
								((dragStart.Y - minY - workingAreaHeight *
								System.Math.Log(m_dTouchV1, m_dLogBase) / dValueMultiply) / -workingAreaHeight);
						}
					}
					else
					{
						double maxY = m_rectAxisActiveArea.Bottom;
						if (maxY == 0) { maxY = segmentTop + workingAreaHeight; }
						if (m_bReverseTouchMinMax) // choose lower
						{
							dynamicVisualTicks =
								(dValueMultiply * (dragEnd.Y - maxY
								+ workingAreaHeight * System.Math.Log(m_dTouchV2, m_dLogBase) / dValueMultiply))
									/ workingAreaHeight;
						}
						else // choose upper
						{
							dynamicVisualTicks =
								(dValueMultiply * (dragStart.Y - maxY
								+ workingAreaHeight * System.Math.Log(m_dTouchV1, m_dLogBase) / dValueMultiply))
									/ workingAreaHeight;
						}
					}

					m_dBeforeZoomMin = System.Math.Pow(m_dLogBase, dynamicVisualTicks);
					m_dBeforeZoomMax = System.Math.Pow(m_dLogBase, dynamicVisualTicks + dValueMultiply);
				}

				// A non-positive span is widened by cdMinRange; if adding it still leaves the two
				// equal, as floating-point precision can at large magnitudes, FixMinMaxValues
				// separates them.
				if (m_dBeforeZoomMax <= m_dBeforeZoomMin)
				{
					m_dBeforeZoomMax = m_dBeforeZoomMin + cdMinRange;
				}

				if (m_dBeforeZoomMax == m_dBeforeZoomMin)
				{
					AxisBase.FixMinMaxValues(ref m_dBeforeZoomMin, ref m_dBeforeZoomMax, true);
				}
			}
		} // UpdateZoom

		/// <summary>
		/// Clearing only the strings is enough to invalidate the GetTickValues cache, because a hit
		/// requires m_strCachedDivFormat; the stale tick array stays until the next computation
		/// replaces it.
		/// </summary>
		internal void ClearTickFormatCache()
		{
			m_strCachedDivFormat =
			m_strCachedNumberFormat =
			m_strCachedTimeFormat = null;
		}

		#endregion

		public override string ToString()
		{
			// The text is whatever tastd.anfys(95522) returns.
			return global::tastd.anfys(95522);
		}

		#region pool

		/// <summary>
		/// Returns the in-range custom tick or grid values with matching visibility, lengths and
		/// colours through the ref arrays; when custom ticks are disabled the result is null and
		/// the ref arrays are left untouched.
		/// </summary>
		internal double[] GetCustomTickValues(
			ref bool[] visible, ref double[] lengths, ref int[] colors,
			bool reserved, bool ticks, ref double maxLength)
		{
			#region

			double[] result = null;

			#endregion

			if (m_bCustomTicksEnabled)
			{
				int pos = 0;

				// Tick case: only visible entries with Tick or Both style are considered;
				// maxLength grows with each of their lengths even when the value lies outside the
				// range, and each kept tick gets its ARGB colour twice in a row.
				if (ticks)
				{
					#region CASE ticks

					System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.Axes.CustomAxisTick> customTicks = this.m_listSortedCustomAxisTicks;
					int max = customTicks.Count;
					double[] values = new double[max];
					lengths = new double[max];

					int count = 0;
					visible = new bool[max];
					colors = new int[max * 2];

					double dValue;

					// visible is indexed by source position and is never shrunk, while values,
					// lengths and colours are compacted; lengths[count] may be written for an
					// out-of-range tick and is overwritten by the next kept one.
					for (int i = 0; i < max; i++)
					{
						visible[i] = customTicks[i].m_bVisible;
						if (visible[i])
						{
							if (customTicks[i].m_style == global::ElvaRo.WPF.ChartingMVVM.CustomTickStyle.Both
								|| customTicks[i].m_style == global::ElvaRo.WPF.ChartingMVVM.CustomTickStyle.Tick)
							{
								lengths[count] = customTicks[i].m_iLength;
								maxLength = System.Math.Max(lengths[count], maxLength);

								dValue = customTicks[i].m_dValue;
								if (m_dMinimum <= dValue && dValue <= m_dMaximum)
								{
									values[count++] = dValue;
									colors[pos] = customTicks[i].m_colorTextGL.ToArgb();
									colors[pos + 1] = colors[pos];
									pos += 2;
								}
							}
						}
					}
					// Example: five visible ticks of which three are in range give 3 values, 3
					// lengths and 6 colour entries.
					if (count != max)
					{
						System.Array.Resize(ref values, count);
						System.Array.Resize(ref lengths, count);
						System.Array.Resize(ref colors, count * 2);
					}
					result = values;

					#endregion
				}
				else
				{
					#region CASE gridlines

					// Grid case: every in-range entry is kept whatever its visibility or style;
					// only visible Grid or Both entries get their colour, others keep 0, and
					// lengths and visible keep the full source count.
					global::ElvaRo.WPF.ChartingMVVM.Axes.CustomAxisTickCollection customTicks =
						this.m_listSortedCustomGrids;
					int max = customTicks.Count;
					double[] values = new double[max];
					lengths = new double[max];

					int count = 0;
					visible = new bool[max];
					colors = new int[max];

					double dValue;

					for (int i = 0; i < max; i++)
					{
						#region

						visible[i] = customTicks[i].m_bVisible;

						dValue = customTicks[i].m_dValue;

						if (m_dMinimum <= dValue && dValue <= m_dMaximum)
						{
							if (visible[i])
							{
								if (customTicks[i].m_style == global::ElvaRo.WPF.ChartingMVVM.CustomTickStyle.Both
									|| customTicks[i].m_style == global::ElvaRo.WPF.ChartingMVVM.CustomTickStyle.Grid)
								{
									colors[count] = customTicks[i].m_colorTextGL.ToArgb();
								}
							}
							values[count++] = customTicks[i].m_dValue;
						}

						#endregion
					}
					if (count != max)
					{
						System.Array.Resize(ref values, count);
						System.Array.Resize(ref colors, count);
					}
					result = values;

					#endregion
				}
			}
			return result;
		}

		internal int[] GetGridLineColors(
			global::ElvaRo.RenderingDefinitions.PointFloat[]
				points, int[] lineColors, bool[] visible,
			global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY
				view,
			int height, int width,
			global::ElvaRo.WPF.ChartingMVVM.GridOptions gridOptions)
		{
			// Expands one colour per grid line into one colour per pattern vertex; points has to
			// hold two entries per line, and the visible array is not consulted. Null comes back
			// for missing arrays, a non-positive size or mismatched lengths.
			if (points == null || lineColors == null
				|| width <= 0 || height <= 0
				|| points.Length / 2 != lineColors.Length)
			{
				return null;
			}
			#region

			int[] result = null;

			int size = points.Length; // twice as long as returned length.

			int pos = 0;
			float x0 = 0; float x1 = 0;

			#region

			// A grid line spans the graph width between the view's left and right margins.
			x0 = view.m_iMarginLeft;
			x1 = width - view.m_iMarginRight;

			#endregion

			#region

			int intervalsLength = 1; // intervals.Length/2
			int patternLength = 5; // pattern length, pixels
			int patternCount = 1; // pattern count

			// Pattern length in pixels is 5 for Dash and DashDot, 4 for Dot and 2 for SmallDot,
			// each times the pattern scale, and DashDot has two intervals per pattern; the number
			// of patterns is the line length over that length, rounded up.
			if (gridOptions.m_enumPattern == global::ElvaRo.WPF.ChartingMVVM.LinePattern.Dash)
			{
				intervalsLength = 1;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount =
					(int)System.Math.Ceiling(
						(x1 - x0) / patternLength);

				float[] intervals2 = new float[intervalsLength * 2];
				intervals2[0] = 0;
				intervals2[1] = 0.5f * patternLength;
			} // end of LinePattern.Dash
			else if (gridOptions.m_enumPattern == global::ElvaRo.WPF.ChartingMVVM.LinePattern.Dot)
			{
				intervalsLength = 1;
				patternLength = 4;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount =
					(int)System.Math.Ceiling(
						(x1 - x0) / patternLength);

				float[] intervals2 = new float[intervalsLength * 2];
				intervals2[0] = 0;
				intervals2[1] = 0.2f * patternLength;
			} // end of LinePattern.Dot
			else if (gridOptions.m_enumPattern == global::ElvaRo.WPF.ChartingMVVM.LinePattern.DashDot)
			{
				intervalsLength = 2;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount =
					(int)System.Math.Ceiling(
						(x1 - x0) / patternLength);

				float[] intervals2 = new float[intervalsLength * 2];
				intervals2[0] = 0;
				intervals2[1] = 0.4f * patternLength;

				intervals2[2] = 0.65f * patternLength;
				intervals2[3] = 0.75f * patternLength;
			} // end of LinePattern.DashDot
			else if (gridOptions.m_enumPattern == global::ElvaRo.WPF.ChartingMVVM.LinePattern.SmallDot)
			{
				intervalsLength = 1;
				patternLength = 2;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount =
					(int)System.Math.Ceiling(
						(x1 - x0) / patternLength);

				float[] intervals2 = new float[intervalsLength * 2];
				intervals2[0] = 0;
				intervals2[1] = 0.5f * patternLength;
			} // end of LinePattern.SmallDot
			else
			{
				// Solid lines, and any other pattern value, use one pattern with one interval
				// across the whole line.
				intervalsLength = 1;
				patternCount = 1;

				float[] intervals2 = new float[intervalsLength * 2];
				intervals2[0] = 0;
				intervals2[1] = (x1 - x0);
			} // end of all lines.

			int patternSize = patternCount * intervalsLength;

			#endregion

			int actualSize = size / 2;
			// Example: width 500 with margins 50 and 50 gives 400 pixels; Dash at scale 2 gives
			// 10-pixel patterns, 40 of them, so each line's colour is repeated 40 * 1 * 2 = 80
			// times.
			if (actualSize != 0 && actualSize * patternSize * 2 > 0)
			{
				result = new int[actualSize * patternSize * 2];
				int y = 0;
				for (int i = 0; i < actualSize; i++)
				{
					#region

					y = lineColors[i];

					#endregion

					for (int j = 0; j < patternSize * 2; j++)
					{
						result[pos++] = y;
					}
				}
			}
			return result;
			#endregion
		} // GetGridLineColors

		private AxisPositioningSettings CapturePlacement()
		{
			// Snapshot of every value ApplyPlacement can change; a missing title or units label
			// records Left, while both tick styles have to exist here.
			return new AxisPositioningSettings
			{
				TitleHAlign = m_title != null ?
				m_title.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
				UnitsHAlign = m_units != null ?
				m_units.m_enumHorizAlign : YAxisTitleAlignmentHorizontal.Left,
				AxisHAlign = this.m_enumAlignment,
				MajorTickAlign = this.m_majorTickStyle.m_enumAlignment,
				MinorTickAlign = this.m_minorTickStyle.m_enumAlignment,
				position = this.m_dPositionInPercents
			};
		} // CapturePlacement

		internal void SavePlacement()
		{
			// Example: save, change the alignment, save again, restore; the second save is
			// ignored, so the restore brings back the state of the first save.
			if (m_bCanSavePlacement)
			{
				m_savedPlacement = CapturePlacement();
			}
			m_bCanSavePlacement = false;
		}

		internal void RestorePlacement()
		{
			// Re-arms saving after the snapshot is applied, so the next SavePlacement captures
			// again.
			ApplyPlacement(m_savedPlacement);
			m_bCanSavePlacement = true;
		}

		private void ApplyPlacement(AxisPositioningSettings placement)
		{
			// Writes internal fields directly, so the dependency properties keep their old values
			// and no chart invalidation is raised here.
			if (m_title != null)
			{
				m_title.m_enumHorizAlign = placement.TitleHAlign;
			}
			if (m_units != null)
			{
				m_units.m_enumHorizAlign = placement.UnitsHAlign;
			}
			if (m_majorTickStyle != null)
			{
				m_majorTickStyle.m_enumAlignment = placement.MajorTickAlign;
			}
			if (m_minorTickStyle != null)
			{
				m_minorTickStyle.m_enumAlignment = placement.MinorTickAlign;
			}
			m_dPositionInPercents = placement.position;
			this.m_enumAlignment = placement.AxisHAlign;
		} // ApplyPlacement

		#endregion


		private void InitializeDefaults()
		{
			// Sets the Y axis colour in both UI and render fields and the Number value type, then
			// builds the three owned children; each Create method disposes any earlier instance
			// first.
			ChartTools.SetColorAndUpdateColorRD(ref m_axisColorUI, DefaultColors.YAxis, ref m_axisColor);

			m_valueType = global::ElvaRo.WPF.ChartingMVVM.AxisValueType.Number;

			CreateMiniScale();

			CreateTitle();
			CreateUnits();
		} // InitializeDefaults

		#region Revised framework methods

		internal AxisY(
			global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY owner,
			bool flag, bool reserved)
			: base(owner, flag)
		{
			// Passes the flag to the base and stores the owner without touching the view's axis
			// list or the other axes' flags.
			m_ownerView = owner;
			Construct();
		} // AxisY

		#region settter methods

		internal static void OnAllowAutoYFitChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			((global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d).m_bAllowAutoYFit =
				(global::System.Boolean)e.NewValue;
		} // OnAllowAutoYFitChanged

		internal static void OnPositionChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// The remaining callbacks share one pattern: cast, return when the mirrored field
			// already equals the new value, store it and invalidate the chart, with flag 0 here,
			// 1u for SegmentIndex and 1024 for ExplicitAutoPlacementSide.
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			double dPosition =
				(global::System.Double)e.NewValue;
			if (axis.m_dPositionInPercents == dPosition)
			{
				return;
			}
			axis.m_dPositionInPercents = dPosition;
			axis.InvalidateChart(0, null);
		} // OnPositionChanged

		internal static void OnPositionOffsetChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			int iPositionOffset =
				(global::System.Int32)e.NewValue;
			if (axis.m_iPositionOffset == iPositionOffset)
			{
				return;
			}
			axis.m_iPositionOffset = iPositionOffset;
			axis.InvalidateChart(0, null);
		} // OnPositionOffsetChanged

		internal static void OnAlignmentChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal enumAlignment =
				(global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal)e.NewValue;
			if (axis.m_enumAlignment == enumAlignment)
			{
				return;
			}
			axis.m_enumAlignment = enumAlignment;
			axis.InvalidateChart(0, null);
		} // OnAlignmentChanged

		internal static void OnMiniScaleChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale newValue =
				(global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale)e.NewValue;
			if (axis.m_miniScale == newValue)
			{
				return;
			}
			// SetMiniScale disposes the replaced mini scale and re-parents the new one.
			axis.SetMiniScale(newValue);
			axis.InvalidateChart(0, null);
		} // OnMiniScaleChanged

		internal static void OnPaletteSeriesChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase newValue =
				(global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)e.NewValue;
			if (axis.m_paletteSeries == newValue)
			{
				return;
			}
			axis.m_paletteSeries = newValue;
			axis.InvalidateChart(0, null);
		} // OnPaletteSeriesChanged

		internal static void OnUsePaletteChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			bool bUsePalette =
				(global::System.Boolean)e.NewValue;
			if (axis.m_bUsePalette == bUsePalette)
			{
				return;
			}
			axis.m_bUsePalette = bUsePalette;
			axis.InvalidateChart(0, null);
		} // OnUsePaletteChanged

		internal static void OnTitleChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle newValue =
				(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle)e.NewValue;
			// The same non-null title arriving again, as from CreateTitle, is only re-parented; a
			// null or different title goes through SetTitle, which disposes the old one.
			if (axis.m_title == newValue && newValue != null)
			{
				axis.m_title.SetSubNodeOwners(axis);
				return;
			}
			axis.SetTitle(newValue);
			axis.InvalidateChart(0, null);
		} // OnTitleChanged

		internal static void OnUnitsChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle newValue =
				(global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle)e.NewValue;
			// Units follow the title rule: the same non-null instance is re-parented, anything
			// else is swapped in by SetUnits.
			if (axis.m_units == newValue && newValue != null)
			{
				axis.m_units.SetSubNodeOwners(axis);
				return;
			}
			axis.SetUnits(newValue);
			axis.InvalidateChart(0, null);
		} // OnUnitsChanged

		internal static void OnSegmentIndexChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			int iSegmentIndex =
				(global::System.Int32)e.NewValue;
			if (axis.m_iSegmentIndex == iSegmentIndex)
			{
				return;
			}
			// SetSegmentIndex also resolves the segment object before the chart is invalidated
			// with flag 1u.
			axis.SetSegmentIndex(iSegmentIndex);
			axis.InvalidateChart(1u, null);
		} // OnSegmentIndexChanged

		internal static void OnExplicitAutoPlacementSideChanged(
			global::System.Windows.DependencyObject d,
			global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis =
				(global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY)d;
			global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide eExplicitAutoPlacementSide =
				(global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide)e.NewValue;
			if (axis.m_eExplicitAutoPlacementSide == eExplicitAutoPlacementSide)
			{
				return;
			}
			axis.m_eExplicitAutoPlacementSide = eExplicitAutoPlacementSide;
			axis.InvalidateChart(1024, null);
		} // OnExplicitAutoPlacementSideChanged

		#endregion

		protected override void Construct()
		{
			#region

			// Base defaults first, then this axis' defaults; the axis colour and value type are
			// then pushed into their dependency properties so the properties read back what
			// InitializeDefaults set.
			base.Construct();
			InitializeDefaults();

			#endregion

			SetCurrentValue(AxisColorProperty, m_axisColorUI);
			SetCurrentValue(ValueTypeProperty, m_valueType);
		} // Construct

		#endregion

		#region Dependency Properties

		/// <summary>
		///  Gets or sets if automatic Y fitting is allowed. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(true)]
		[global::System.ComponentModel.Description(
			"Gets or sets if automatic Y fitting is allowed. This is a dependency property.")]
		public bool AllowAutoYFit
		{
			get
			{
				// The CLR wrappers only call GetValue and SetValue; every side effect lives in the
				// static change callbacks, so the m_ fields follow the properties only through
				// those callbacks.
				return (global::System.Boolean)GetValue(AllowAutoYFitProperty);
			}
			set
			{
				SetValue(AllowAutoYFitProperty, value);
			} // set
		} // AllowAutoYFit

		/// <summary>
		/// Gets or sets axis placement as percents of the graph width. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(typeof(double), "100")]
		[global::System.ComponentModel.Description(
			"Gets or sets axis placement as percents of the graph width. This is a dependency property.")]
		public double Position
		{
			get
			{
				return (global::System.Double)GetValue(PositionProperty);
			}
			set
			{
				SetValue(PositionProperty, value);
			} // set
		} // Position

		/// <summary>
		/// Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(0)]
		[global::System.ComponentModel.Description(
			"Gets or sets position offset, which shifts the axis by pixel count set. This is a dependency property.")]
		public int PositionOffset
		{
			get
			{
				return (global::System.Int32)GetValue(PositionOffsetProperty);
			}
			set
			{
				SetValue(PositionOffsetProperty, value);
			} // set
		} // PositionOffset

		/// <summary>
		/// Gets or sets axis alignment from its calculated position. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal.Left)]
		[global::System.ComponentModel.Description(
			"Gets or sets axis alignment from its calculated position. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal Alignment
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.AlignmentHorizontal)GetValue(AlignmentProperty);
			}
			set
			{
				SetValue(AlignmentProperty, value);
			} // set
		} // Alignment

		/// <summary>
		/// Gets or sets miniatyre scale symbol. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.Description(
			"Gets or sets miniatyre scale symbol. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale MiniScale
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MiniScale)GetValue(MiniScaleProperty);
			}
			set
			{
				SetValue(MiniScaleProperty, value);
			} // set
		} // MiniScale

		/// <summary>
		/// Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.Description(
			"Gets or sets series from which palette is retrieved for Y value range. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase PaletteSeries
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)GetValue(PaletteSeriesProperty);
			}
			set
			{
				SetValue(PaletteSeriesProperty, value);
			} // set
		} // PaletteSeries

		/// <summary>
		/// Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.Description(
			"Gets or sets if uses palette from referenced series for y-axis coloring. This is a dependency property.")]
		public bool UsePalette
		{
			get
			{
				return (global::System.Boolean)GetValue(UsePaletteProperty);
			}
			set
			{
				SetValue(UsePaletteProperty, value);
			} // set
		} // UsePalette

		/// <summary>
		/// Gets or sets axis title. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.Description(
			"Gets or sets axis title. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle Title
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			} // set
		} // Title

		/// <summary>
		/// Gets or sets axis units. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.Description(
			"Gets or sets axis units. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle Units
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle)GetValue(UnitsProperty);
			}
			set
			{
				SetValue(UnitsProperty, value);
			} // set
		} // Units

		/// <summary>
		/// Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(0)]
		[global::System.ComponentModel.Description(
			"Gets or sets axis segment index. Used only with YAxesLayout Segmented. This is a dependency property.")]
		public int SegmentIndex
		{
			get
			{
				return (global::System.Int32)GetValue(SegmentIndexProperty);
			}
			set
			{
				SetValue(SegmentIndexProperty, value);
			} // set
		} // SegmentIndex

		/// <summary>
		/// Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide.Left)]
		[global::System.ComponentModel.Description(
			"Axis automatic location, when YAxisAutoPlacement is Explicit. This is a dependency property.")]
		public global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
		{
			get
			{
				return (global::ElvaRo.WPF.ChartingMVVM.YAxisExplicitAutoPlacementSide)GetValue(YAxisExplicitAutoPlacementSideProperty);
			}
			set
			{
				SetValue(YAxisExplicitAutoPlacementSideProperty, value);
			} // set
		} // ExplicitAutoPlacementSide

		#endregion

		#region Revised framework methods
		protected override global::System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable cloning builds a fresh axis through the parameterless constructor, with
			// new defaults and no owner view.
			return new global::ElvaRo.WPF.ChartingMVVM.Axes.AxisY();
		} // CreateInstanceCore
		#endregion

		#region

		internal struct SeriesRange
		{
			/// <summary>
			/// Per-series Y extent filled by CollectRange; Valid stays false when the series was
			/// skipped or gave no data, and such slots are ignored when totals are formed.
			/// </summary>
			internal double Minimum;
			internal double Maximum;
			internal bool Valid;
		} // SeriesRange

		private sealed class SeriesRangeCollector
		{
			#region

			/// <summary>
			/// Holds the inputs and the result array of the parallel range pass; the flags and
			/// Series are set and Ranges is sized to Series.Count before Parallel.For starts, and
			/// the workers only read the flags.
			/// </summary>
			public SeriesRangeCollector()
			{
			} // SeriesRangeCollector

			#endregion

			internal void CollectRange(int index)
			{
				// Fills Ranges[index] for one series. Hidden series and series excluded from auto
				// fit are skipped only when FilterHidden is set, series lacking an X or Y axis are
				// skipped, and the first type test that matches decides how the range is found; a
				// series type not listed leaves the slot invalid.
				global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series = Series[index];

				// Filter out series to make the function less error prone
				if (FilterHidden && !series.m_bVisible)
				{
					return;
				}

				// Filter out series to make the function less error prone
				if (FilterHidden && !series.m_bIncludeInAutoFit)
				{
					return;
				}

				if (series.m_axisX == null || series.m_axisY == null)
					// a cheap way to filter out incompletely constructed series
				{
					return;
				}

				#region if SeriesXY is HighLowSeriesBase

				if (series
					is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase highLowSeries =
						series as
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase;

					#endregion

					#region CASE thorough || !highLowSeries.m_statistics.m_statDataValid

					// The range is recomputed from the data over the X axis range when Thorough is
					// set or the cached statistics are invalid; otherwise the cached visible Y
					// range is reused.
					if (Thorough || !highLowSeries.m_stat.StatDataValid)
					{
						#region

						double minimum;
						double maximum;
						double dXMax = highLowSeries.m_axisX.m_dMaximum;

						#endregion

						if (highLowSeries.GetMinMaxFromXRange(out minimum, out maximum,
							highLowSeries.m_axisX.m_dMinimum, dXMax, IgnoreZeros))
						{
							Ranges[index].Maximum =
								maximum;
							Ranges[index].Minimum =
								minimum;
							Ranges[index].Valid = true;
						}

						#region IF highLowSeries IS AreaSeries

						// An area series' minimum is replaced by its base value; when no data was
						// found the slot stays invalid, so that minimum is not used.
						if (highLowSeries
							is
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries)
						{
							Ranges[index].Minimum =
								(highLowSeries as
									global::ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries).
										m_dBaseValue;
						}

						return;

						#endregion
					}

					#endregion

					#region CASE highLowSeries.m_statistics.m_statDataValid

					else if (highLowSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum =
							highLowSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum =
							highLowSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}

					#endregion
				}

				#endregion

				#region if SeriesXY is PointLineSeriesBase

				else if (series
					is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase
						pointLineSeries =
						series as
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.
							PointLineSeriesBase;

					#endregion

					#region CASE thorough || !pointLineSeries.m_statistics.m_statDataValid

					if (Thorough || !pointLineSeries.m_stat.StatDataValid)
					{
						#region

						double minimum, maximum;
						double dRangeMax = pointLineSeries.m_axisX.m_dMaximum;

						// In Sweeping mode the scanned X range is extended by one full range width
						// past the maximum, so 0..10 becomes 0..20.
						if (pointLineSeries.m_axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.XAxisScrollMode.Sweeping)
						{
							dRangeMax +=
								(pointLineSeries.m_axisX.m_dMaximum
									- pointLineSeries.m_axisX.m_dMinimum);
						}

						#endregion

						// With data breaking enabled the break value is passed to
						// GetMinMaxFromXRangeIgnoreValue in place of the IgnoreZeros flag.
						if (pointLineSeries.DataBreaking.Enabled)
						{
							if (pointLineSeries.GetMinMaxFromXRangeIgnoreValue(out minimum, out maximum,
								pointLineSeries.m_axisX.m_dMinimum, dRangeMax,
								pointLineSeries.DataBreaking.m_dValue))
							{
								Ranges[index].Maximum = maximum;
								Ranges[index].Minimum = minimum;
								Ranges[index].Valid = true;
								return;
							}
						}
						else
						{
							if (pointLineSeries.GetMinMaxFromXRange(out minimum, out maximum,
								pointLineSeries.m_axisX.m_dMinimum, dRangeMax, IgnoreZeros))
							{
								Ranges[index].Maximum =
									maximum;
								Ranges[index].Minimum =
									minimum;
								Ranges[index].Valid = true;
								return;
							}
						}
					}

					#endregion

					#region CASE pointLineSeries.m_statistics.m_statDataValid

					else if (pointLineSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum =
							pointLineSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum =
							pointLineSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}

					#endregion
				}

				#endregion

				#region if SeriesXY is BlockSeriesBase

				else if (series
					is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase blockSeries =
						series as
							global::ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase;

					#endregion

					#region

					// Block series also recompute when their cached visible X range no longer
					// matches the current one, sweeping extension included; the result is shifted
					// by the series offset and written back into that series' statistics so a
					// later pass can reuse it.
					double dRangeMax = blockSeries.m_axisX.m_dMaximum;

					if (blockSeries.m_axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.XAxisScrollMode.Sweeping)
					{
						dRangeMax +=
							(blockSeries.m_axisX.m_dMaximum - blockSeries.m_axisX.m_dMinimum);
					}

					#endregion

					#region CASE thorough || !blockSeries.m_statistics.m_statDataValid ||
					// blockSeries.m_statistics.m_statDataValid.m_min/MaxX != m_min/Max

					if (Thorough
						|| !blockSeries.m_stat.StatDataValid
						|| blockSeries.m_stat.VisibleXMin != blockSeries.m_axisX.m_dMinimum
						|| blockSeries.m_stat.VisibleXMax != dRangeMax)
					{
						#region

						double minimum, maximum;

						if (blockSeries.GetMinMaxFromXRange(out minimum, out maximum,
							blockSeries.m_axisX.m_dMinimum, dRangeMax, IgnoreZeros))
						{
							#region

							minimum += blockSeries.m_dOffset;
							maximum += blockSeries.m_dOffset;

							#endregion

							Ranges[index].Maximum =
								maximum;
							Ranges[index].Minimum =
								minimum;
							Ranges[index].Valid = true;

							#region

							blockSeries.m_stat.VisibleYMax =
								maximum;
							blockSeries.m_stat.VisibleYMin =
								minimum;
							blockSeries.m_stat.VisibleXMin =
								blockSeries.m_axisX.m_dMinimum;
							blockSeries.m_stat.VisibleXMax =
								dRangeMax;
							blockSeries.m_stat.StatDataValid =
								true;

							#endregion

							return;
						}

						#endregion
					}

					#endregion

					#region CASE blockSeries.m_statistics.m_statDataValid

					else if (blockSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum =
							blockSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum =
							blockSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}

					#endregion
				}

				#endregion

				#region if SeriesXY is IntensityGridSeries

				else if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries intensityGridSeries =
						(global::ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)series;

					#endregion

					#region

					// Intensity grids report their stored Y bounds directly and are marked valid
					// without scanning data.
					if (!IgnoreZeros || intensityGridSeries.m_dYMax != 0)
					{
						Ranges[index].Maximum =
							intensityGridSeries.m_dYMax;
					}

					if (!IgnoreZeros || intensityGridSeries.m_dYMin != 0)
					{
						Ranges[index].Minimum =
							intensityGridSeries.m_dYMin;
					}

					Ranges[index].Valid = true;
					return;

					#endregion
				}

				#endregion

				#region if SeriesXY is IntensityMeshSeries

				else if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries)
				{
					double minX, maxX, minY, maxY, minI, maxI;
					// Intensity meshes take their Y bounds from GetMinimumsAndMaximums and stay
					// invalid when it returns false.
					if (((global::ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries)series).GetMinimumsAndMaximums(out minX, out maxX, out minY, out maxY, out minI, out maxI))
					{
						if (!IgnoreZeros || minY != 0)
						{
							Ranges[index].Minimum =
								minY;
						}

						if (!IgnoreZeros || maxY != 0)
						{
							Ranges[index].Maximum =
								maxY;
						}

						Ranges[index].Valid = true;
						return;
					}
				}
				#endregion

				#region if SeriesXY is StockSeries

				else if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries stockSeries =
						series as global::ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries;

					#endregion

					#region CASE thorough || !stockSeries.m_statistics.m_statDataValid
					// Stock series scan the X axis range without the sweeping extension used for
					// point-line and block series.
					if (Thorough || !stockSeries.m_stat.StatDataValid)
					{
						#region

						double minimum;
						double maximum;
						double dRangeMax = stockSeries.m_axisX.m_dMaximum;

						#endregion

						if (stockSeries.GetMinMaxFromXRange(out minimum, out maximum,
							stockSeries.m_axisX.m_dMinimum, dRangeMax, IgnoreZeros))
						{
							Ranges[index].Maximum =
								maximum;
							Ranges[index].Minimum =
								minimum;
							Ranges[index].Valid = true;
							return;
						}
					}
					#endregion

					#region CASE stockSeries.m_statistics.m_statDataValid
					else if (stockSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum = stockSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum = stockSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}
					#endregion
				}

				#endregion

				#region if SeriesXY is PolygonSeries

				else if (series
					is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries polygonSeries =
						series as global::ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries;

					#endregion

					#region CASE thorough || !polygonSeries.m_statistics.m_statDataValid
					if (Thorough || !polygonSeries.m_stat.StatDataValid)
					{
						#region

						double minimum;
						double maximum;

						#endregion

						// Polygon series get their range from
						// IntegrationCalculateForPolygonSegment over the X axis range.
						if (polygonSeries.IntegrationCalculateForPolygonSegment(out minimum, out maximum,
							series.m_axisX.m_dMinimum, series.m_axisX.m_dMaximum, IgnoreZeros))
						{
							Ranges[index].Maximum =
								maximum;
							Ranges[index].Minimum =
								minimum;
							Ranges[index].Valid = true;
							return;
						}
					}
					#endregion

					#region CASE polygonSeries.m_statistics.m_statDataValid
					else if (polygonSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum = polygonSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum = polygonSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}
					#endregion
				}

				#endregion

				#region if SeriesXY is LineCollection

				else if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection)
				{
					#region

					global::ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection polygonSeries =
						series as global::ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection;

					#endregion

					#region CASE thorough || !polygonSeries.m_statistics.m_statDataValid
					if (Thorough || !polygonSeries.m_stat.StatDataValid)
					{
						#region

						double minimum;
						double maximum;

						#endregion

						// Line collections get their range from muagf over the X axis range in the
						// same way.
						if (polygonSeries.muagf(out minimum, out maximum,
							series.m_axisX.m_dMinimum, series.m_axisX.m_dMaximum, IgnoreZeros))
						{
							Ranges[index].Maximum =
								maximum;
							Ranges[index].Minimum =
								minimum;
							Ranges[index].Valid = true;
							return;
						}
					}
					#endregion

					#region CASE polygonSeries.m_statistics.m_statDataValid
					else if (polygonSeries.m_stat.StatDataValid)
					{
						Ranges[index].Maximum = polygonSeries.m_stat.VisibleYMax;
						Ranges[index].Minimum = polygonSeries.m_stat.VisibleYMin;
						Ranges[index].Valid = true;
						return;
					}
					#endregion
				}

				#endregion

				#region if SeriesXY is ConstantLine

				else if (series is global::ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine)
				{
					#region

					// A constant line is a single value used as both ends of its range; a value of
					// 0 is skipped when zeros are ignored.
					double minimum = ((global::ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine)series).m_dValue;

					#endregion

					if (!IgnoreZeros || minimum != 0)
					{
						Ranges[index].Maximum = minimum;
						Ranges[index].Minimum = minimum;
						Ranges[index].Valid = true;
					}
				}

				#endregion
			} // CollectRange

			public global::System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY>
				Series;

			public bool FilterHidden;

			public bool Thorough;

			public bool IgnoreZeros;

			/// <summary>
			/// Written only at the worker's own index, one slot per series, and read after the
			/// parallel loop has finished.
			/// </summary>
			public AxisY.SeriesRange[] Ranges;

		} // SeriesRangeCollector
		#endregion
	} // AxisY
}
