/*
 * A WPF-bindable 3D bar series that turns a collection of X/Y/Z values into per-bar meshes,
 * optional series titles and value labels, and reports which bar lies under a screen position for
 * pointer and data-cursor queries. Each scalar dependency property has a static changed callback
 * that copies the new value into an m_ field, frees the cached draw data and invalidates the
 * chart, so drawing code reads plain fields. RebuildDrawData then clears and refills
 * m_listBarItemDrawData, using UpdateValuesAndStartLocations to place every bar according to the
 * owning view's bar grouping mode. Hit testing and GetNearestDataPoint both cast a ray against the
 * bounding boxes kept in that list, so their answers reflect the most recent rebuild. CSV load and
 * save move the same four fields, X, Y, Z and Text, into and out of the Values collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using View3D = ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Series3D {
	/// <summary>
	/// 3D Bar-series.
	/// </summary>
	[Serializable]
	[Description("3D Bar series.")]
	public  class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D> {
		#region DEPENDENCY PROPERTIES

		/// <summary>
		/// Using a DependencyProperty as the backing store for Values.  This enables animation, styling, binding, etc...
		/// Gets or sets values array. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(BarSeriesValue3DCollection), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(ValuesChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for ValueLabelSettings.  This enables animation, styling, binding, etc...
		/// Gets or sets series value text display properties. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueLabelSettingsProperty = DependencyProperty.Register("ValueLabelSettings", typeof(ValueTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(ValueLabelSettingsChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
		/// Gets or sets series title. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(SeriesTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(TitleChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for BaseLevel.  This enables animation, styling, binding, etc...
		/// Gets or sets base level. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register("BaseLevel", typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)0, new PropertyChangedCallback(BaseLevelChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for Shape.  This enables animation, styling, binding, etc...
		/// Gets or sets bar shape. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(BarShape3D), typeof(BarSeries3D), new PropertyMetadata(BarShape3D.Simple, new PropertyChangedCallback(ShapeChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for BarWidth.  This enables animation, styling, binding, etc...
		/// Gets or sets bar width. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)2, new PropertyChangedCallback(BarWidthChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for BarDepth.  This enables animation, styling, binding, etc...
		/// Gets or sets bar depth. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarDepthProperty = DependencyProperty.Register("BarDepth", typeof(double), typeof(BarSeries3D), new PropertyMetadata((double)2, new PropertyChangedCallback(BarDepthChanged)));
		/// <summary>
		/// Using a DependencyProperty as the backing store for CornerPercentage.  This enables animation, styling, binding, etc...
		/// Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerPercentageProperty = RegisterDependencyProperty<double, BarSeries3D>("CornerPercentage", 25, new PropertyChangedCallback(CornerPercentageChanged), CoerceCornerPercentage, ValidateCornerPercentage);
		/// <summary>
		/// Using a DependencyProperty as the backing store for DetailLevel.  This enables animation, styling, binding, etc...
		/// Gets or sets detail level on some draw styles. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty DetailLevelProperty = RegisterDependencyProperty<int, BarSeries3D>("DetailLevel", 60, new PropertyChangedCallback(DetailLevelChanged), CoerceDetailLevel, ValidateDetailLevel);

		/// <summary>
		/// Accepts only values from 1 to 50 inclusive; for example 0.5 and 50.1 both return false,
		/// while 1 and 50 return true.
		/// </summary>
		private static bool ValidateCornerPercentage(object value) {
			double d = (double)value;
			return (1.0 <= d && d <= 50.0);
		}

		/// <summary>
		/// Accepts only values strictly above 4, so 4 returns false and 5 returns true.
		/// </summary>
		private static bool ValidateDetailLevel(object value) {
			int i = (int)value;
			return (4 < i);
		}


		/// <summary>
		/// Negative values become 1 and values above 50 become 50; anything from 0 up to 50 is
		/// returned unchanged, so 0.5 stays 0.5 and 80 becomes 50.
		/// </summary>
		private static object CoerceCornerPercentage(DependencyObject d, object value) {
			double d0 = (double)value;
			if (d0 < 0.0) {
				d0 = 1.0;
			}
			else if (50.0 < d0) {
				d0 = 50.0;
			}
			return d0;
		}

		/// <summary>
		/// Raises any value below 4 to 4, so 2 becomes 4 and 60 stays 60.
		/// </summary>
		private static object CoerceDetailLevel(DependencyObject d, object value) {
			int i0 = (int)value;
			if (i0 < 4) {
				i0 = 4;
			}
			return i0;
		}

		/// <summary>
		/// Gets or sets values array. This is a dependency property.
		/// </summary>
		[Description("Gets or sets values array. This is a dependency property.")]
		public BarSeriesValue3DCollection Values {
			get {
				// Uses "as", so a stored value of another type reads back as null rather than
				// throwing.
				return GetValue(ValuesProperty) as BarSeriesValue3DCollection;
			}
			set {
				SetValue(ValuesProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets series value text display properties. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series value text display properties. This is a dependency property.")]
		public ValueTitle3DBar ValueLabelSettings {
			get {
				return (ValueTitle3DBar)GetValue(ValueLabelSettingsProperty);
			}
			set {
				SetValue(ValueLabelSettingsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets series title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public SeriesTitle3DBar Title {
			get {
				return (SeriesTitle3DBar)GetValue(TitleProperty);
			}
			set {
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets base level. This is a dependency property.
		/// </summary>
		[Description("Gets or sets base level. This is a dependency property.")]
		public double BaseLevel {
			get {
				return (double)GetValue(BaseLevelProperty);
			}
			set {
				SetValue(BaseLevelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets bar shape. This is a dependency property.
		/// </summary>
		[Description("Gets or sets bar shape. This is a dependency property.")]
		public BarShape3D Shape {
			get {
				return (BarShape3D)GetValue(ShapeProperty);
			}
			set {
				SetValue(ShapeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets bar width. This is a dependency property.
		/// </summary>
		[Description("Gets or sets bar width. This is a dependency property.")]
		public double BarWidth {
			get {
				return (double)GetValue(BarWidthProperty);
			}
			set {
				SetValue(BarWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets bar depth. This is a dependency property.
		/// </summary>
		[Description("Gets or sets bar depth. This is a dependency property.")]
		public double BarDepth {
			get {
				return (double)GetValue(BarDepthProperty);
			}
			set {
				SetValue(BarDepthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.
		/// </summary>
		[Description("Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.")]
		public double CornerPercentage {
			get {
				return (double)GetValue(CornerPercentageProperty);
			}
			set {
				SetValue(CornerPercentageProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets detail level on some draw styles. This is a dependency property.
		/// </summary>
		[Description("Gets or sets detail level on some draw styles. This is a dependency property.")]
		public int DetailLevel {
			get {
				return (int)GetValue(DetailLevelProperty);
			}
			set {
				SetValue(DetailLevelProperty, value);
			}
		}

		#endregion

		#region EVENTS
		/// <summary>
		/// The delegate to use for handlers that receive the SupplyCustomValueString event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
		public delegate void SupplyCustomValueStringEventHandler(object sender, SupplyCustomValueStringEventArgs e);
		/// <summary>
		/// The event for formatting a value to a custom string.
		/// </summary>
		[Description("The event for formatting a value to a custom string.")]
		public event SupplyCustomValueStringEventHandler SupplyCustomValueString;
		#endregion

		#region CLR properties

		/// <summary>
		/// Holds the title, bar and value-label items built by RebuildDrawData, in build order; hit
		/// testing scans it. It is not serialized, so OnDeserialized recreates it.
		/// </summary>
		[NonSerialized]
		internal List<BarItemDrawData> m_listBarItemDrawData;
		/// <summary>
		/// Mirrors the Values dependency property; ValuesChanged assigns it, and Clear sets it to
		/// null.
		/// </summary>
		internal BarSeriesValue3DCollection m_aValues;
		/// <summary>
		/// Count captured from the collection in ValuesChanged; RebuildDrawData and GetPoint loop
		/// up to it rather than up to m_aValues.Count.
		/// </summary>
		internal int	m_iActualPointCount;
		internal ValueTitle3DBar m_valueLabelStyle;
		internal SeriesTitle3DBar m_title;
		internal double m_dBaseLevel;
		internal BarShape3D m_shape;	
		[NonSerialized]
		internal int m_iMousedBarIndex	= -1;
		/// <summary>
		/// Mirror of BarWidth, set by BarWidthChanged; it is used both as the mesh width and, in
		/// grouped layouts, in view dimension units that are converted to axis values.
		/// </summary>
		internal double m_dBarWidth		= 2.00;
		private double m_dBarDepth		= 2.00;
		private double m_dCornerPercentage	= 25;
		private int m_iDetailLevel			= 60;
		/// <summary>
		/// Sphere mesh made only when the shape is Ellipsoid; it is disposed and nulled on every
		/// rebuild, FreeDrawData and Dispose.
		/// </summary>
		[NonSerialized]
		internal object m_mesh;
		#endregion

		#region Data Members

		protected const int ciValueInitialCount	= 0;
		[NonSerialized]
		private Object m_lockValues		= new Object();
		[NonSerialized]
		private int m_iDataCursorBarIndex	= -1;
		[NonSerialized]
		internal int m_iDrawIndex;
		[NonSerialized]
		internal double m_dYValueAbsSum;
		[NonSerialized]
		internal double m_dXDrawStartIndex;
		[NonSerialized]
		internal double m_dYDrawStart;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeries3D() : this(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary) {
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="xAxis"></param>
		/// <param name="yAxis"></param>
		/// <param name="zAxis"></param>
		public BarSeries3D(View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis) {
			// Builds the draw-data list, an empty Values collection and the default title and
			// value-label objects for both constructors.
			Construct();
		}

		/// <summary>
		/// Reads the colour straight from the m_title field.
		/// </summary>
		internal override ColorRD GetTitleTextColor() {
			return m_title.m_color;
		}

		/// <summary>
		/// The list is created first because setting Values raises ValuesChanged, which calls
		/// FreeDrawData, and that iterates m_listBarItemDrawData.
		/// </summary>
		private void Construct() {
			m_listBarItemDrawData	= new List<BarItemDrawData>();
			Values					= new BarSeriesValue3DCollection();

			CreateValueLabelStyle();
			CreateTitle();
		}

		/// <summary>
		/// Sets the label defaults on the fields (hidden, text "-", black, light-gray fill with a
		/// dark-gray radial gradient, outer border of width 2, no shadow) and then mirrors them
		/// into the matching dependency properties with SetCurrentValue, so fields and properties
		/// agree.
		/// </summary>
		private void CreateValueLabelStyle() {
			m_valueLabelStyle					= new ValueTitle3DBar(this, FontUsage.BarSeries3DLabels);
			m_valueLabelStyle.m_shadow.SetSubNodeOwners(m_title);
			m_valueLabelStyle.m_bVisible		= false;
			m_valueLabelStyle.m_strTitleText	= "-";
			m_valueLabelStyle.m_dAngle			= 0;
			ChartTools.SetColorRD(ref m_valueLabelStyle.m_color, ColorRD.Black, ref m_valueLabelStyle.m_colorUI);
			m_valueLabelStyle.m_border.m_style	= BorderType.Outer;
			m_valueLabelStyle.m_border.m_dWidth	= 2;
			m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
			m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
			ChartTools.SetColorRD(ref m_valueLabelStyle.m_fill.m_color, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI);
			ChartTools.SetColorRD(ref m_valueLabelStyle.m_fill.m_colorGradient, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI);
			m_valueLabelStyle.m_shadow.m_style	= TextShadowStyle.Off;

			m_valueLabelStyle.SetCurrentValue(ValueTitle3DBar.VisibleProperty,		m_valueLabelStyle.m_bVisible);
			m_valueLabelStyle.SetCurrentValue(ValueTitle3DBar.TextProperty,			m_valueLabelStyle.m_strTitleText);
			m_valueLabelStyle.SetCurrentValue(ValueTitle3DBar.AngleProperty,		m_valueLabelStyle.m_dAngle);
			m_valueLabelStyle.SetCurrentValue(ValueTitle3DBar.ColorProperty, m_valueLabelStyle.m_color.ToPlatColor());
			m_valueLabelStyle.m_border.SetCurrentValue(Border.StyleProperty,		m_valueLabelStyle.m_border.m_style);
			m_valueLabelStyle.m_border.SetCurrentValue(Border.WidthProperty,		m_valueLabelStyle.m_border.m_dWidth);
			m_valueLabelStyle.m_fill.SetCurrentValue(Fill.StyleProperty,			m_valueLabelStyle.m_fill.m_enumStyle);
			m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientFillProperty,		m_valueLabelStyle.m_fill.m_enumGradientFillType);
			m_valueLabelStyle.m_fill.SetCurrentValue(Fill.ColorProperty, m_valueLabelStyle.m_fill.m_color.ToPlatColor());
			m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientColorProperty, m_valueLabelStyle.m_fill.m_colorGradient.ToPlatColor());
			m_valueLabelStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty,	m_valueLabelStyle.m_shadow.m_style);
			// This raises ValueLabelSettingsChanged, which returns at once because
			// m_valueLabelStyle already holds the same object, so SetValueLabelSettings is not
			// entered again.
			SetCurrentValue(ValueLabelSettingsProperty, m_valueLabelStyle);
		}

		/// <summary>
		/// Sets the title defaults (hidden, red, text "Bar series", shadow off with a 1,1 offset
		/// and a semi-transparent black drop colour) on the fields, then mirrors them into the
		/// dependency properties.
		/// </summary>
		private void CreateTitle() {
			m_title							= new SeriesTitle3DBar(this, FontUsage.BarSeries3DTitle);
			m_title.m_bVisible				= false;
			m_title.m_dAngle				= 0;
			ChartTools.SetColorRD(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
			ChartTools.SetColorRD(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_offset.m_iX	= 1;
			m_title.m_shadow.m_offset.m_iY	= 1;
			m_title.m_shadow.m_style		= TextShadowStyle.Off;
			m_title.m_strTitleText			= "Bar series";

			m_title.SetCurrentValue(SeriesTitle3DBar.VisibleProperty, m_title.m_bVisible);
			m_title.SetCurrentValue(SeriesTitle3DBar.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(SeriesTitle3DBar.ColorProperty, m_title.m_color.ToPlatColor());
			m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_color.ToPlatColor());
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.SetCurrentValue(SeriesTitle3DBar.TextProperty, m_title.m_strTitleText);
			// Raises TitleChanged, which returns at once because m_title is already this object.
			SetCurrentValue(TitleProperty, m_title);
		}

		/// <summary>
		/// Disposes the previous label object only when a different one replaces it. A null value
		/// is replaced by a fresh default: CreateValueLabelStyle sets the property back to a new
		/// object, the changed callback then sees identical objects and stops, so the property
		/// never stays null.
		/// </summary>
		private void SetValueLabelSettings(ValueTitle3DBar value) {
			if (m_valueLabelStyle != null && m_valueLabelStyle != value) {
				m_valueLabelStyle.Dispose();
			}
			m_valueLabelStyle = value;

			if (m_valueLabelStyle != null) {
				m_valueLabelStyle.SetSubNodeOwners(this);
			}
			else {
				CreateValueLabelStyle();
			}
		}

		/// <summary>
		/// Same pattern as SetValueLabelSettings: dispose the old title if it differs, take
		/// ownership of the new one, or build a default when it is null.
		/// </summary>
		private void SetTitle(SeriesTitle3DBar value) {
			if (m_title != null && m_title != value) {
				m_title.Dispose();
			}
			m_title = value;

			if (m_title != null) {
				m_title.SetSubNodeOwners(this);
			}
			else {
				CreateTitle();
			}
		}

		#endregion

		#region DATA

		/// <summary>
		/// Returns 0.0 both for an index outside 0..Count-1 and when no collection is set, so a
		/// real X of 0 cannot be told apart from a miss; GetYValue and GetZValue behave the same
		/// way.
		/// </summary>
		public double GetXValue(int valueIndex) {
			if (m_aValues != null && 0 <= valueIndex && valueIndex < m_aValues.Count) {
				return m_aValues[valueIndex].X;
			}
			return 0.0;
		}

		public double GetYValue(int valueIndex) {
			if (m_aValues != null && 0 <= valueIndex && valueIndex < m_aValues.Count) {
				return m_aValues[valueIndex].Y;
			}
			return 0.0;
		}

		public double GetZValue(int valueIndex) {
			if (m_aValues != null && 0 <= valueIndex && valueIndex < m_aValues.Count) {
				return m_aValues[valueIndex].Z;
			}
			return 0.0;
		}

		/// <summary>
		/// Returns an empty string for an index out of range or when no collection is set.
		/// </summary>
		public string GetText(int valueIndex) {
			if (m_aValues != null && 0 <= valueIndex && valueIndex < m_aValues.Count) {
				return m_aValues[valueIndex].Text;
			}
			return "";
		}

		/// <summary>
		/// A subscribed SupplyCustomValueString handler decides the text; with no subscriber the
		/// value's own ToString is used.
		/// </summary>
		protected void ValueToString(object sender, SupplyCustomValueStringEventArgs e) {
			if (SupplyCustomValueString != null) {
				SupplyCustomValueString(sender, e);
			}
			else {
				e.ValueAsString = e.Value.ToString();
			}
		}
		#endregion

		#region LOGIC

		internal override bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, PositionOverStatus mouseOverStatus) {
			return base.InteractiveObjectStateChanged(eventArgs, eventType, pickRay, mouseOverStatus);
		}

		/// <summary>
		/// Reports the bar found by the last pointer hit test; with no bar under the pointer it
		/// returns false with index -1 and all values 0.
		/// </summary>
		public bool GetBarInfoOnUserInteractiveDeviceLocation(out int barValueIndex, out double xValue, out double yValue, out double zValue) {
			if (m_iMousedBarIndex < 0) {
				barValueIndex	= -1;
				xValue			= 0.00;
				yValue			= 0.00;
				zValue			= 0.00;
				return false;
			}
			barValueIndex	= m_iMousedBarIndex;
			xValue			= m_aValues[m_iMousedBarIndex].X;
			yValue			= m_aValues[m_iMousedBarIndex].Y;
			zValue			= m_aValues[m_iMousedBarIndex].Z;
			return true;
		}

		// Hit-Test
		internal override bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance, bool useDIP = false) {
			// Every hit test through this override overwrites m_iMousedBarIndex as a side effect,
			// which GetBarInfoOnUserInteractiveDeviceLocation later reads.
			return IsPositionOver(x, y, pickRay, out distance, out m_iMousedBarIndex, useDIP);
		}

		// Hit-Test
		internal bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance, out int barIndex, bool useDIP = false) {
			// On a miss both outputs stay -1. The screen x and y are not used; the pick ray alone
			// decides.
			barIndex	= -1;
			distance	= -1;
			// With user interaction off nothing is tested; GetNearestDataPoint turns the flag on
			// temporarily to get past this check.
			if (!m_bUserInteraction) {
				return false;
			}
			float fDistMin		= float.MaxValue;
			int iMousedBarIndex	= -1;
			// Intersects the ray with each item's bounding box and keeps the nearest hit measured
			// from the ray origin. Title and value items are skipped by the type check, so only
			// bars can be returned; if the ray meets only labels, fDistMin stays at MaxValue and
			// the result is false.
			for (int i = 0; i < m_listBarItemDrawData.Count; i++) {
				SharpDX.BoundingBox bbox	= m_listBarItemDrawData[i].m_boundingBox;
				SharpDX.Vector3 hit;
				if (pickRay.Intersects(ref bbox, out hit)) {
					float fDistance	= SharpDX.Vector3.Distance(pickRay.Position, hit);
					if (fDistance < fDistMin && m_listBarItemDrawData[i].m_enumType == BarDrawItemType3D.Bar) {
						fDistMin			= fDistance;
						iMousedBarIndex		= m_listBarItemDrawData[i].m_iBarIndex;
					}
				}
			}
			if (fDistMin < float.MaxValue) {
				distance	= fDistMin;
				barIndex	= iMousedBarIndex;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts from the raw X, Y, Z of value i and rewrites them for the view's grouping mode.
		/// Values ending in D are view dimension units; multiplying by dDVCoeff (x range divided by
		/// view width) turns them into x-axis values, the V quantities. The ref outputs are written
		/// before they are read in every mode, so callers may pass zeros.
		/// </summary>
		private void UpdateValuesAndStartLocations(int i, View3D.View3D view3D, double dSeriesCount, double dGroupCount, double dZCoeff, double dDVCoeff, double dBarGapD, ref float fXSize, ref double dGroupGapD, ref double dXBarWidthGapV, ref double dXGroupWidthGapV, ref double dStartV,
		out double dXValue, out double dYValue, out double dZValue, out double dYDrawStart) {
			dXValue			= m_aValues[i].X;
			dYValue			= m_aValues[i].Y;
			dZValue			= m_aValues[i].Z;
			dYDrawStart		= 0;

			// A logarithmic Y axis cannot show 0, so the bar starts at 1; modes that use the base
			// level replace this below.
			if (view3D.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic) {
				dYDrawStart = 1;
			}

			switch (view3D.m_barViewOptions.m_enumViewGrouping) {
				case BarViewGrouping3D.Manhattan: {
					// Places the series in its own z slot: with z from 0 to 90 and 3 series,
					// dZCoeff is 30 and draw index 1 gives 0 + 15 + 30 = 45. X is left as the raw
					// value.
					dZValue			= m_zAxis.m_dMinimum + (dZCoeff / 2) + (m_iDrawIndex * (double)dZCoeff);
					dYDrawStart		= m_dBaseLevel;
					return;
				}
				case BarViewGrouping3D.GroupedIndexed: {
					// One bar plus one bar gap, in dimension units; the gap is added only when the
					// visible series count is positive.
					double dXBarWidthD	= m_dBarWidth + ((0 < dSeriesCount) ? dBarGapD : 0);
					dXBarWidthGapV		= dXBarWidthD * dDVCoeff;
					// The group spacing is the width left after all series bars, shared between
					// dGroupCount - 1 gaps, at least one. For example, width 100, bar total 60 and
					// 5 groups give a gap of 10.
					double dGroupWidthUnitIndex	= (view3D.m_dimensions.m_dWidth - view3D.m_barViewOptions.m_dBarSeriesTotalWidth) / Math.Max(1, dGroupCount - 1);
					dGroupGapD			= dGroupWidthUnitIndex;
					// Width of a whole group: the group's summed bar widths plus gaps between its
					// series plus one group gap.
					double dGroupWidthD			= (m_aValues[i].m_barGroupData.m_dBarWidthSum + ((dSeriesCount - 1) * dBarGapD) + ((0 < dSeriesCount) ? dGroupGapD : 0));
					// The group's X scaled across the view width: group X 2 in 5 groups on width
					// 100 gives 40 dimension units.
					double dXValueD		= m_aValues[i].m_barGroupData.m_dX * view3D.m_dimensions.m_dWidth / (double)dGroupCount;
					dXGroupWidthGapV	= dGroupWidthD * dDVCoeff;
					// Offset inside the group: half a group gap, half a bar, the cumulative group
					// width and one bar gap per earlier series, all converted to axis values.
					dStartV				= ((dGroupGapD / 2) + (m_dBarWidth / 2) + m_aValues[i].m_dDrawCumulativeGroupWidth + m_aValues[i].m_dDrawGroupIndex * dBarGapD) * dDVCoeff;
					dXValue				= m_xAxis.m_dMinimum + dStartV + ((dXValueD) * dDVCoeff);
					fXSize				= (float)(m_dBarWidth);
					dYDrawStart			= m_dBaseLevel;
					return;
				}
				// Bar width is derived so all groups fill the view exactly: width 100, side
				// margins 5, 3 groups with gap 10, no bar gaps and 7 bars in total give (100 - 10
				// - 20 - 0) / 7 = 10.
				case BarViewGrouping3D.GroupedIndexedFitWidth: {
					dGroupGapD				= view3D.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
					double dSideMarginD		= view3D.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;
					double dBarWidthD		= (view3D.m_dimensions.m_dWidth - (2 * dSideMarginD) - ((dGroupCount - 1) * dGroupGapD) - (view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount * dBarGapD)) / view3D.m_barViewOptions.m_dBarSeriesTotalBarCount;
					double dXBarWidthD		= dBarWidthD;
					double dXBarWidthGapD	= dXBarWidthD + ((0 < dSeriesCount) ? dBarGapD : 0);
					dXBarWidthGapV			= dXBarWidthGapD * dDVCoeff;
					dXGroupWidthGapV		= (dSeriesCount * dXBarWidthD + ((dSeriesCount - 1) * dBarGapD + dGroupGapD)) * dDVCoeff;
					double dSideMarginV		= dSideMarginD * dDVCoeff;
					dStartV					= dSideMarginV + dXBarWidthD * dDVCoeff / 2;
					// Here the value index i serves as the group number, so each value advances by
					// one group step and each series within the group by one bar step.
					dXValue					= m_xAxis.m_dMinimum + dStartV + (i * dXGroupWidthGapV) + (dXBarWidthGapV * m_aValues[i].m_dDrawGroupIndex);
					fXSize					= (float)dBarWidthD;
					dYDrawStart				= m_dBaseLevel;
					return;
				}
				// Keeps the value's own X and shifts it so the group is centred on it. With two
				// bars of width 2 and gap 1 the bar sum is 4: the first bar (cumulative 0, index
				// 0) gets -2.5 + 0 + 0 + 1 = -1.5, the second (cumulative 2, index 1) gets -2.5 +
				// 2 + 1 + 1 = 1.5.
				case BarViewGrouping3D.GroupedByXValue: {
					double dStart1GroupD= -((m_aValues[i].m_barGroupData.m_dBarWidthSum + ((dSeriesCount - 1) * dBarGapD)) / 2) + m_aValues[i].m_dDrawCumulativeGroupWidth + m_aValues[i].m_dDrawGroupIndex * dBarGapD + m_dBarWidth / 2;
					double dStart1GroupV	= dStart1GroupD * dDVCoeff;
					dXValue					+= dStart1GroupV;
					fXSize					= (float)(m_dBarWidth);
					dYDrawStart				= m_dBaseLevel;
					return;
				}
				// Stacked modes add the value's stack start on top of 0, or on top of 1 for a log
				// axis; the base level is not used.
				case BarViewGrouping3D.StackedIndexed:
				case BarViewGrouping3D.StackedByXValue:
					dYDrawStart				+= m_aValues[i].m_dDrawStartY;
					return;
				// Scales both start and height by the stack sum over the group's absolute sum:
				// stack sum 100, absolute sum 40, start 10 and Y 20 become start 25 and height 50.
				case BarViewGrouping3D.StackedStretchedToSum:
					dYDrawStart				+= m_aValues[i].m_dDrawStartY * view3D.m_barViewOptions.m_dStackSum / m_aValues[i].m_barGroupData.m_dYAbsValuesSum;
					dYValue					= m_aValues[i].Y * view3D.m_barViewOptions.m_dStackSum / m_aValues[i].m_barGroupData.m_dYAbsValuesSum;
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Disposes everything from the previous build before any visibility check, so a hidden
		/// series or one without values is left with an empty list and can no longer be hit. Then
		/// it adds series titles, and for each value a per-bar title in grouped modes, the bar mesh
		/// and the value label, then clears the dirty flag.
		/// </summary>
		internal void RebuildDrawData() {
			if (m_chart == null || m_chart.m_rd == null) {
				return;
			}
			InternalExtensions.NullSafeDispose(m_mesh as IDisposable);
			m_mesh = null;

			foreach (BarItemDrawData data in m_listBarItemDrawData) {
				DrawData.Dispose(data.m_ddDrawData);
			}
			m_listBarItemDrawData.Clear();


			// Axes are fetched from the owner only when one is missing; everything below reads
			// m_xAxis, m_yAxis and m_zAxis.
			if (m_xAxis == null || m_yAxis == null || m_zAxis == null) {
				UpdateAxesFromOwner();
			}
			if (!m_bVisible || m_aValues == null) {
				return;
			}
			
			View3D.View3D view3D		= m_owner as View3D.View3D;
            float fZSize				= 1;
			// Unit-diameter sphere (radius 0.5) with the detail level halved, e.g. 60 gives 30,
			// for both tessellation arguments.
			if (m_shape == BarShape3D.Ellipsoid) {
				m_mesh					= m_chart.m_rd.CreateSphere(fZSize / 2, m_iDetailLevel / 2, m_iDetailLevel / 2); 
			}
			double dXRange				= m_xAxis.m_dMaximum - m_xAxis.m_dMinimum;
			float fXSize				= (float)m_dBarWidth;
			float fZSize2				= (float)m_dBarDepth;
			double dSeriesCount			= view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
			double dGroupCount			= view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
			// Splits the z range into one slot per visible series; Manhattan placement of bars and
			// titles uses these slots.
			double dZCoeff				= (m_zAxis.m_dMaximum - m_zAxis.m_dMinimum) / dSeriesCount;
			// Converts view dimension units to x-axis values: x from 0 to 50 on a view 100 wide
			// gives 0.5 per unit.
			double dDVCoeff				= dXRange / view3D.m_dimensions.m_dWidth;
			double dBarGapD				= view3D.m_barViewOptions.m_dBarSpacing;
			// Series-level titles: one per series, for the Manhattan and stacked modes only. The
			// box's minimum equals its maximum, so it is just an anchor point shifted by the
			// title's world offset.
			if (m_title.m_bVisible) {
				switch (view3D.m_barViewOptions.m_enumViewGrouping) {
					case BarViewGrouping3D.Manhattan: {
						BarItemDrawData data		= new BarItemDrawData(this, BarDrawItemType3D.Title);
						// Manhattan title sits at the far X end, at the base level, in the middle
						// of this series' z slot.
						SharpDX.Vector3 pos			= view3D.Point3DToCoordW(m_xAxis.m_dMaximum, m_dBaseLevel, m_zAxis.m_dMinimum + (dZCoeff / 2) + (m_iDrawIndex * (double)dZCoeff), this);
						SharpDX.Vector3 v			= new SharpDX.Vector3((float)(pos.X + m_title.m_worldOffset.X), (float)(pos.Y + m_title.m_worldOffset.Y), (float)(pos.Z + m_title.m_worldOffset.Z));
						data.m_boundingBox.Minimum	= v;
						data.m_boundingBox.Maximum	= v;
						data.m_title				= m_title;
						m_listBarItemDrawData.Add(data);
						break;
					}
					case BarViewGrouping3D.StackedIndexed:
					case BarViewGrouping3D.StackedByXValue: {
						BarItemDrawData data		= new BarItemDrawData(this, BarDrawItemType3D.Title);
						// Stacked titles sit at the minimum X, halfway up the first value's
						// segment: base + stack start + Y / 2.
						SharpDX.Vector3 pos			= view3D.Point3DToCoordW(m_xAxis.m_dMinimum, m_dBaseLevel + m_aValues[0].m_dDrawStartY + (0 + m_aValues[0].Y / 2), m_zAxis.m_dMinimum, this);
						SharpDX.Vector3 v			= new SharpDX.Vector3((float)(pos.X + m_title.m_worldOffset.X), (float)(pos.Y + m_title.m_worldOffset.Y), (float)(pos.Z + m_title.m_worldOffset.Z));
						data.m_boundingBox.Minimum	= v;
						data.m_boundingBox.Maximum	= v;
						data.m_title				= m_title;
						m_listBarItemDrawData.Add(data);
						break;
					}
					case BarViewGrouping3D.StackedStretchedToSum: {
						BarItemDrawData data		= new BarItemDrawData(this, BarDrawItemType3D.Title);
						// Applies the same stretch as UpdateValuesAndStartLocations to the first
						// value: base 0, start 10, Y 20, stack sum 100 and absolute sum 40 give 25
						// + 25 = 50.
						double dPos					= (m_dBaseLevel + m_aValues[0].m_dDrawStartY * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].m_barGroupData.m_dYAbsValuesSum);
						dPos						+= m_aValues[0].Y * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].m_barGroupData.m_dYAbsValuesSum / 2;
						SharpDX.Vector3 pos			= view3D.Point3DToCoordW(m_xAxis.m_dMinimum, dPos, m_zAxis.m_dMinimum, this);
						SharpDX.Vector3 v			= new SharpDX.Vector3((float)(pos.X + m_title.m_worldOffset.X), (float)(pos.Y + m_title.m_worldOffset.Y), (float)(pos.Z + m_title.m_worldOffset.Z));
						data.m_boundingBox.Minimum	= v;
						data.m_boundingBox.Maximum	= v;
						data.m_title				= m_title;
						m_listBarItemDrawData.Add(data);
						break;
					}
				}
			}	
			
			// These carry the group gap and step sizes out of each call; each mode writes them
			// before reading them, so values left from the previous value have no effect.
			double dXValueNext	= 0;
			double dXBarWidthGapV			= 0;
			double dXGroupWidthGapV			= 0;
			double dStartV					= 0;			
			
			// Iterates up to the count captured in ValuesChanged and skips null entries.
			for (int i = 0; i < m_iActualPointCount; i++) {                
				if (m_aValues[i] == null)
                    continue;

				#region data structured to b setted in measure pass

				double dXValue, dYValue, dZValue, dYDrawStart;
				// fXSize is updated only by the grouped modes; in the others it keeps the BarWidth
				// value set before the loop.
				UpdateValuesAndStartLocations(i, view3D, dSeriesCount, dGroupCount, dZCoeff, dDVCoeff, dBarGapD, 
					ref fXSize, ref dXValueNext, ref dXBarWidthGapV, ref dXGroupWidthGapV, ref dStartV,
					out dXValue, out dYValue, out dZValue, out dYDrawStart);

				#endregion

				#region Title

				// Grouped modes get one title per bar, placed at the bar's X on the floor of the y
				// and z axes.
				if (m_title.m_bVisible) {
					switch (view3D.m_barViewOptions.m_enumViewGrouping) {
						case BarViewGrouping3D.GroupedIndexedFitWidth:
						case BarViewGrouping3D.GroupedIndexed:
						case BarViewGrouping3D.GroupedByXValue: {
							BarItemDrawData data		= new BarItemDrawData(this, BarDrawItemType3D.Title, i);
							SharpDX.Vector3 pos			= view3D.Point3DToCoordW(dXValue, m_yAxis.m_dMinimum, m_zAxis.m_dMinimum, this);
							SharpDX.Vector3 v			= new SharpDX.Vector3((float)(pos.X + m_title.m_worldOffset.X), (float)(pos.Y + m_title.m_worldOffset.Y), (float)(pos.Z + m_title.m_worldOffset.Z));
							data.m_boundingBox.Minimum	= v;
							data.m_boundingBox.Maximum	= v;
							data.m_title				= m_title;
							m_listBarItemDrawData.Add(data);
							break;
						}
					}
				
				}

				#endregion

				// Each shape builder makes a mesh centred at the origin whose height is the
				// world-space distance between the bar's start and end; the translation applied
				// later moves it into place.
				BarItemDrawData barItemDrawData	= new BarItemDrawData(this, BarDrawItemType3D.Bar, i);
				switch (m_shape) {
					case BarShape3D.Simple: {
						barItemDrawData.m_ddDrawData			= CreateSimpleBar(dYValue, dYDrawStart, fXSize, fZSize2);
						break;
					}
					case BarShape3D.Cone: {
						barItemDrawData.m_ddDrawData			= CreateCone(dYValue, dYDrawStart, fXSize, fZSize2, m_iDetailLevel, false);
						break;
					}
					case BarShape3D.ReversedCone: {
						barItemDrawData.m_ddDrawData			= CreateCone(dYValue, dYDrawStart, fXSize, fZSize2, m_iDetailLevel, true);
						break;
					}
					case BarShape3D.Cylinder: {
						barItemDrawData.m_ddDrawData			= CreateCylinder(dYValue, dYDrawStart, fXSize, fZSize2, m_iDetailLevel);
						break;
					}
					case BarShape3D.Beveled: {
						barItemDrawData.m_ddDrawData			= CreateBeveledBar(dYValue, dYDrawStart, fXSize, fZSize2);
						break;
					}
					case BarShape3D.Pyramid: {
						barItemDrawData.m_ddDrawData			= CreatePyramid(dYValue, dYDrawStart, fXSize, fZSize2, false);
						break;
					}
					case BarShape3D.ReversedPyramid: {
						barItemDrawData.m_ddDrawData			= CreatePyramid(dYValue, dYDrawStart, fXSize, fZSize2, true);
						break;
					}
					case BarShape3D.RoundedCylinder: {
						// Rounded cylinder uses a quarter of the detail level for the rounding,
						// e.g. 60 gives 15.
						barItemDrawData.m_ddDrawData			= CreateRoundedCylinder(dYValue, dYDrawStart, fXSize, fZSize2, m_iDetailLevel, m_iDetailLevel / 4);
						break;
					}
					// The ellipsoid starts as a unit sphere coloured with the material's diffuse
					// colour and is stretched to bar width, bar height and bar depth.
					case BarShape3D.Ellipsoid: {
						double dYCoordStart						= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
						double dYCoordEnd						= m_yAxis.ValueToCoordW(dYValue + dYDrawStart, view3D.m_dimensions.m_dHeight);
						float fYCoord							= (float)(dYCoordStart + (dYCoordEnd - dYCoordStart) / 2);
						float fXCoord							= m_xAxis.ValueToCoordW(dXValue, view3D.m_dimensions.m_dWidth);
						float fZCoord							= m_zAxis.ValueToCoordW(dZValue, view3D.m_dimensions.m_dDepth);
						SharpDX.Vector3 v3DCoord				= new SharpDX.Vector3(fXCoord, fYCoord, fZCoord);
						barItemDrawData.m_boundingBox.Minimum	= view3D.Point3DToCoordW(dXValue, dYDrawStart, dZValue, this) - new SharpDX.Vector3(fXSize / 2, 0, fZSize2 / 2);
						barItemDrawData.m_boundingBox.Maximum	= view3D.Point3DToCoordW(dXValue, dYValue + dYDrawStart, dZValue, this) + new SharpDX.Vector3(fXSize / 2, 0, fZSize2 / 2);
						barItemDrawData.m_ddDrawData			= m_chart.m_rd.CreateSphere(fZSize / 2, m_iDetailLevel / 2, m_iDetailLevel / 2);
						m_chart.m_rd.ChangeVerticeColors3D(barItemDrawData.m_ddDrawData, m_material.DiffuseColor.ToColorRD());
						float fScale							= (float)Math.Abs(dYCoordStart - dYCoordEnd);
						barItemDrawData.m_scaleMatrix			= SharpDX.Matrix.Scaling(fXSize, fScale, fZSize2);
						// The scale is baked into the vertex positions and the scale matrix then
						// reset to identity, so only the translation is applied when drawing.
						m_chart.m_rd.Transform3DDrawDataPositions(barItemDrawData.m_ddDrawData, ref barItemDrawData.m_scaleMatrix);
						barItemDrawData.m_worldTransformMatrix	= SharpDX.Matrix.Translation(v3DCoord);
						barItemDrawData.m_scaleMatrix			= SharpDX.Matrix.Identity;
						break;
					}
				}

				#region Shapes with the worldmatrix
				// Box runs from the bar's start point to its top point and is widened by half the
				// width in X and half the depth in Z; this box is what hit testing uses.
				if (m_shape != BarShape3D.Ellipsoid) {
					barItemDrawData.m_boundingBox.Minimum		= view3D.Point3DToCoordW(dXValue, dYDrawStart, dZValue, this) - new SharpDX.Vector3(fXSize / 2, 0, fZSize2 / 2);
					barItemDrawData.m_boundingBox.Maximum		= view3D.Point3DToCoordW(dXValue, dYValue + dYDrawStart, dZValue, this) + new SharpDX.Vector3(fXSize / 2, 0, fZSize2 / 2);
					// The translation target is the midpoint between start and end in world Y,
					// which matches the origin-centred meshes.
					double dYCoordStart							= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
					double dYCoordEnd							= m_yAxis.ValueToCoordW(dYValue + dYDrawStart, view3D.m_dimensions.m_dHeight);
					float fYCoord								= (float)(dYCoordStart + (dYCoordEnd - dYCoordStart) / 2);
					float fXCoord								= m_xAxis.ValueToCoordW(dXValue, view3D.m_dimensions.m_dWidth);
					float fZCoord								= m_zAxis.ValueToCoordW(dZValue, view3D.m_dimensions.m_dDepth);
					SharpDX.Vector3 v3DCoord					= new SharpDX.Vector3(fXCoord, fYCoord, fZCoord);					
					barItemDrawData.m_worldTransformMatrix		= SharpDX.Matrix.Translation(v3DCoord);			
					barItemDrawData.m_scaleMatrix				= SharpDX.Matrix.Identity; 						
				}
				#endregion
				m_listBarItemDrawData.Add(barItemDrawData);

				#region Value text

				// Value labels are anchored at the bar top plus the label's world offset; the text
				// comes from the Y value through ValueToString.
				if (m_valueLabelStyle.m_bVisible) {
					BarItemDrawData barItemDrawData2			= new BarItemDrawData(this, BarDrawItemType3D.Value, i);
					SharpDX.Vector3 pos							= view3D.Point3DToCoordW(dXValue, dYValue + dYDrawStart, dZValue, this);
					SharpDX.Vector3 v							= new SharpDX.Vector3((float)(pos.X + m_valueLabelStyle.m_worldOffset.X), (float)(pos.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(pos.Z + m_valueLabelStyle.m_worldOffset.Z));
					barItemDrawData2.m_boundingBox.Minimum		= v;
					barItemDrawData2.m_boundingBox.Maximum		= v;
					barItemDrawData2.m_bValueStringHasShadow	= m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off;
					// The measured text rectangle is reset to empty on each label.
					m_valueLabelStyle.m_rectTextMeasured		= RectangleRD.Empty;
					SupplyCustomValueStringEventArgs args		= new SupplyCustomValueStringEventArgs();
					args.Series									= this;
					args.Value									= m_aValues[i].Y;
					ValueToString(this, args);
					barItemDrawData2.m_valueAsString			= args.ValueAsString;
					m_listBarItemDrawData.Add(barItemDrawData2);
				}
				#endregion
			}
			// Clearing the dirty flag marks this data as current until a property change or
			// FreeDrawData sets it again.
			m_bIsDrawDataDirty	= false;
			// Triangle ordering is required only when the transparency mode is OrderingTriangles.
			m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
		}

		/// <summary>
		/// Height is the absolute world distance between the axis coordinates of start and start +
		/// size, so negative values still give a positive height: start maps to -10 and top to -5,
		/// giving 5.
		/// </summary>
		private DrawData CreateSimpleBar(double dYSize, double dYDrawStart, float fXSize, float fZSize) {
			View3D.View3D view3D		= m_owner as View3D.View3D;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
            DrawData dd					= m_chart.m_rd.MakeBoxDrawData3D(fXSize, fYSize, fZSize, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor);
			return dd;
		}

		/// <summary>
		/// Bevel size is the corner percentage of the bar width: 25 % of width 2 is 0.5.
		/// </summary>
		private DrawData CreateBeveledBar(double dYSize, double dYDrawStart, float fXSize, float fZSize) {
            float fRoundErDimens		= (float)m_dCornerPercentage * fXSize / 100;
			View3D.View3D view3D		= m_owner as View3D.View3D;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
            DrawData dd					= m_chart.m_rd.MakeBeveledBoxDrawData3D(fXSize, fYSize, fZSize, fRoundErDimens, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor);
			return dd;
        }

        /// <summary>
        /// Radius is half the bar width, e.g. width 2 gives radius 1; the sector count is the
        /// detail level.
        /// </summary>
        private DrawData CreateCylinder(double dYSize, double dYDrawStart, float fXSize, float fZSize, int iSectorCount) {
			View3D.View3D view3D		= m_owner as View3D.View3D;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
            DrawData dd = m_chart.m_rd.MakeCylinderDrawData3D(fXSize / 2, fYSize, iSectorCount, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor);
			return dd;
		}

		/// <summary>
		/// Same radius and height rules as the cylinder; the reversed flag is passed through to the
		/// renderer.
		/// </summary>
		private DrawData CreateCone(double dYSize, double dYDrawStart, float fXSize, float fZSize, int iSectorCount, bool reversed) {
			View3D.View3D view3D		= m_owner as View3D.View3D;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
			DrawData dd					= m_chart.m_rd.MakeConeDrawData3D(fXSize / 2, fYSize, iSectorCount, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor, reversed);
			return dd;
		}

		/// <summary>
		/// Radius is half the bar width and the rounding size is the corner percentage of the
		/// width, e.g. 25 % of 2 gives 0.5.
		/// </summary>
		private DrawData CreateRoundedCylinder(double dYSize, double dYDrawStart, float fXSize, float fZSize, int iSectorCount, int iRoundCount) {
			View3D.View3D view3D		= m_owner as View3D.View3D;
            float fRoundErDimens		= (float)m_dCornerPercentage * fXSize / 100;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
            DrawData dd = m_chart.m_rd.MakeRoundedCylinderDrawData3D(fXSize / 2, fYSize, fRoundErDimens, iSectorCount, iRoundCount, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor);
            return dd;
        }

		/// <summary>
		/// The base uses both the bar width and the bar depth; the reversed flag is passed to the
		/// renderer.
		/// </summary>
		private DrawData CreatePyramid(double dYSize, double dYDrawStart, float fXSize, float fZSize, bool reversed) {
			View3D.View3D view3D		= m_owner as View3D.View3D;
			double dYCoordStart			= m_yAxis.ValueToCoordW(dYDrawStart, view3D.m_dimensions.m_dHeight);
			float fYSize				= (float)Math.Abs(m_yAxis.ValueToCoordW(dYSize + dYDrawStart, view3D.m_dimensions.m_dHeight) - dYCoordStart);
			DrawData dd					= m_chart.m_rd.MakePyramidDrawData3D(fXSize, fYSize, fZSize, new SharpDX.Vector3(0, 0, 0), this.m_material.m_material.m_diffuseColor, reversed);
			return dd;
		}

		#endregion

		#region QUERY

		/// <summary>
		/// Constructors and field initialisers do not run for formatter deserialization, so the
		/// non-serialized list and lock are rebuilt here, and the moused index is set to -1, since
		/// otherwise it would read as 0, i.e. bar 0.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context) {
        	m_listBarItemDrawData	= new List<BarItemDrawData>();
        	m_lockValues			= new object();
			m_iMousedBarIndex		= -1;
		}

		#endregion

		#region MODIFIERS

		/// <summary>
		/// Under the lock it drops the values and counters and sets Values to null, whose callback
		/// unsubscribes the old collection. ChildPropertyChanged then frees the draw data and
		/// passes the change up.
		/// </summary>
		public override void Clear() {
			lock (m_lockValues) {
				m_bIsDrawDataDirty		= true;
				m_aValues				= null;
				m_iActualPointCount		= 0;
				m_iMousedBarIndex		= -1;
				m_dYValueAbsSum			= 0;
				m_bMinMaxCalculated		= false;
				SetCurrentValue(ValuesProperty, m_aValues);
			}
			ChildPropertyChanged(this, this, 0U, "");
		}

		/// <summary>
		/// Disposes each item's mesh but keeps the list entries, so hit testing still sees the
		/// previous bounding boxes until RebuildDrawData clears and refills the list. It also frees
		/// the title and label draw data and the shared sphere.
		/// </summary>
		internal override void FreeDrawData() {
			m_bIsDrawDataDirty		= true;
			m_dYValueAbsSum			= 0;
			m_bMinMaxCalculated		= false;

			foreach (BarItemDrawData data in m_listBarItemDrawData) {
				DrawData.DisposeAndNull(ref data.m_ddDrawData);
			}
			if (m_title != null) {
				m_title.FreeDrawData();
			}
			if (m_valueLabelStyle != null) {
				m_valueLabelStyle.FreeDrawData();
			}
			InternalExtensions.NullSafeDispose(m_mesh as IDisposable);
			m_mesh = null;
		}

		/// <summary>
		/// After the base cleanup, the series' own legend icon draw data is disposed and nulled.
		/// </summary>
		internal override void FreeLegendBoxIconData() {
			base.FreeLegendBoxIconData();
			DrawData.DisposeAndNull(ref m_ddLegendIcon);
		}

		/// <summary>
		/// Managed resources are released only when disposing; the references are nulled in either
		/// case and the base runs last.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				foreach (BarItemDrawData data in m_listBarItemDrawData) {
					DrawData.DisposeAndNull(ref data.m_ddDrawData);
				}
				m_listBarItemDrawData.Clear();
				InternalExtensions.NullSafeDispose(m_mesh as IDisposable); 

				if (m_title != null) {
					m_title.Dispose();
				}
				if (m_valueLabelStyle != null) {
					m_valueLabelStyle.Dispose();
				}
			}
			m_title				= null;
			m_valueLabelStyle	= null;
			m_mesh				= null;

			base.Dispose(disposing);
		}
		#endregion

		#region Pick point

	    /// <summary>
	    /// Returns the count captured in ValuesChanged, not a fresh count from the collection.
	    /// </summary>
	    internal override int GetPointCount() {
			return m_iActualPointCount;
		}

		/// <summary>
		/// When no values are set or the index is at or beyond the captured count, it returns a
		/// point with all three coordinates at double.MinValue.
		/// </summary>
		internal override PointDouble3D GetPoint(int index) {
			if (m_aValues != null && index < m_iActualPointCount) {
				BarSeriesValue3D point		= m_aValues[index];
				return new PointDouble3D(point.X, point.Y, point.Z);
			}
			return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
		}
		#endregion

		/// <summary>
		/// Returns null when there is no title object.
		/// </summary>
		internal override string GetTitleText() {
			if (m_title == null) {
				return null;
			}
			return m_title.m_strTitleText;
		}

		#region DataCursor
		/// <summary>
		/// Transparent until GetNearestDataPoint has found a bar; after that it is the material's
		/// diffuse UI colour.
		/// </summary>
		internal override ColorRD GetDataCursorLabelColor() {
			if (0 > m_iDataCursorBarIndex) {
				return ColorRD.Transparent;
			}
			return m_material.m_diffuseColorUI.ToColorRD();
		}

		/// <summary>
		/// Uses the overload with an out index, so m_iMousedBarIndex is untouched. User interaction
		/// is forced on for the test and restored on both the hit and miss paths.
		/// </summary>
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat pos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance) {
			screenCoordinates	= PointFloat.NaN;
			closestDistance		= float.MaxValue;
			m_iDataCursorBarIndex	= -1;
			if (!m_bVisible || !m_bEnableCursorTracking)
				return PointDouble3D.NaN;

			SharpDX.Ray pickRay	= m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(pos.X, pos.Y));
			bool bUserInteractionOld	= m_bUserInteraction;
			m_bUserInteraction = true;
			float fDist;
			int iBarIndex;
			if (IsPositionOver((int)pos.X, (int)pos.Y, pickRay, out fDist, out iBarIndex)) {
				m_iDataCursorBarIndex	= iBarIndex;
				m_bUserInteraction		= bUserInteractionOld;
				screenCoordinates		= pos;
				// The distance is reported squared: a hit 3 units along the ray gives 9.
				closestDistance			= fDist * fDist;
				View3D.View3D view3D	= m_owner as View3D.View3D;
				// The same placement inputs as RebuildDrawData are rebuilt here, so the returned
				// point matches the drawn bar; this value is the visible series count, passed as
				// the series-count argument.
				double dZCoeff2			= view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
				double dGroupCount2		= view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
				float fXSize2			= (float)m_dBarWidth;
				double dZCoeff2D		= (m_zAxis.m_dMaximum - m_zAxis.m_dMinimum) / dZCoeff2;
				double dXRange2			= m_xAxis.m_dMaximum - m_xAxis.m_dMinimum;
				double dDVCoeff2		= dXRange2 / view3D.m_dimensions.m_dWidth;
				double dBarGapD2		= view3D.m_barViewOptions.m_dBarSpacing;
				double dGroupGapV2		= 0;
				double dXBarWidthGapV2	= 0;
				double dXGroupWidthGapV2= 0;
				double dStartV2			= 0;

				double dXValue, dYValue, dZValue, dYDrawStart;
				UpdateValuesAndStartLocations(iBarIndex, view3D, dZCoeff2, dGroupCount2, dZCoeff2D, dDVCoeff2, dBarGapD2,
					ref fXSize2, ref dGroupGapV2, ref dXBarWidthGapV2, ref dXGroupWidthGapV2, ref dStartV2,
					out dXValue, out dYValue, out dZValue, out dYDrawStart);

				// Y is the bar top, start + value, so for stacked modes it is the cumulative
				// height and not the raw Y.
				return new PointDouble3D(dXValue, dYDrawStart + dYValue, dZValue);
			}
			m_bUserInteraction		= bUserInteractionOld;
			return PointDouble3D.NaN;
		}
		#endregion

		#region Forwarding

		/// <summary>
		/// Any child change discards the bar draw data and legend icon before passing the
		/// notification up with this series as relayer.
		/// </summary>
		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param) {
			FreeDrawData();
			FreeLegendBoxIconData();
			base.ChildPropertyChanged(this, source, flags, param);
		}

        /// <summary>
        /// Points every non-null value back at this series and re-owns the material; the result is
        /// true if either the base or the material reported an update.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode) {
	        bool bValueUpdated	= base.SetSubNodeOwners(ownerNode);
			
			if (m_aValues != null) {
				for (int i = 0, iPointCount = m_aValues.Count; i < iPointCount; i++) {
					if (m_aValues[i] != null) {
						m_aValues[i].m_series	= this;
					}
				}
			}
			if (m_material != null) {
				bValueUpdated |= m_material.SetSubNodeOwners(this);
			}
	        return bValueUpdated;
        }
		#endregion

		#region IO

		/// <summary>
		/// Each line must split into exactly four fields, X, Y and Z parsed as numbers and the rest
		/// as Text; any other field count makes the line handler return false. Values is replaced
		/// only when the helper reports success, through Clear and AddRange on the existing
		/// collection.
		/// </summary>
		public override bool LoadFromCSV(string file, SeparatorCSV separator) {
			if (!ChartTools.FileReadyForAccess(file)) {
				return false;
			}
			char cValueSepar;
			char cDecimalSepar;
			ChartTools.GetCSVSeparatorChars(separator, out cValueSepar, out cDecimalSepar);

			List<BarSeriesValue3D> listValues = new List<BarSeriesValue3D>();
			ChartTools.CSVLoadHelperMethod helperMethod = delegate (string line) {
				string[] asSubStrings = line.Split(cValueSepar);
				if (asSubStrings.Length != 4) {
					return false;
				}
				BarSeriesValue3D barValue = new BarSeriesValue3D();
				barValue.X			= ParseDouble(asSubStrings[0]);
				barValue.Y			= ParseDouble(asSubStrings[1]);
				barValue.Z			= ParseDouble(asSubStrings[2]);
				barValue.Text		= asSubStrings[3];
				listValues.Add(barValue);
				return true;
			};

			if (ChartTools.LoadFromCSVHelper(file, separator, helperMethod).Item1) {
				Values.Clear();
				Values.AddRange(listValues);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes any existing file, writes a header X, Y, Z, Text with the chosen separator and
		/// then one line per value, formatting numbers with the chosen decimal separator. It
		/// returns true once the file is written, even when there are no values and the file stays
		/// empty.
		/// </summary>
		public override bool SaveToCSV(string file, SeparatorCSV separator) {
			bool bRet		= false;
			ChartTools.DeleteFile(file);

			using (StreamWriter streamW = File.CreateText(file)) {
				if (m_aValues != null) {
					char cValueSepar;
					char cDecimalSepar;
					ChartTools.GetCSVSeparatorChars(separator, out cValueSepar, out cDecimalSepar);

					streamW.WriteLine("X" + cValueSepar.ToString() + "Y" + cValueSepar.ToString() + "Z" + cValueSepar.ToString() + "Text");
					for (int i = 0, iPointCount = m_aValues.Count; i < iPointCount; i++) {
						BarSeriesValue3D point	= m_aValues[i];
						string sLine			= string.Format("{0}" + cValueSepar.ToString() + "{1}" + cValueSepar.ToString() + "{2}" + cValueSepar.ToString() + "{3}", ChartTools.FormatValueForCSV(point.X, cDecimalSepar), ChartTools.FormatValueForCSV(point.Y, cDecimalSepar), ChartTools.FormatValueForCSV(point.Z, cDecimalSepar), point.Text);
		                streamW.WriteLine(sLine);
					}
				}
				bRet				= true;
			}
			return bRet;
		}
		#endregion

		#region Object

        /// <summary>
        /// Returns an empty string instead of the type name that object.ToString would give.
        /// </summary>
        public override string ToString() {
			string sRet	= "";
            return sRet;
        }
        #endregion

		#region STATIC

		/// <summary>
		/// When the same collection instance is reported, it only redraws if the count equals the
		/// collection's previous count and the ignore flag is clear; the captured point count is
		/// not updated on this path.
		/// </summary>
		internal static void ValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries			= d as BarSeries3D;
			BarSeriesValue3DCollection newValues	= e.NewValue as BarSeriesValue3DCollection;
			BarSeriesValue3DCollection oldValues	= e.OldValue as BarSeriesValue3DCollection;
			if (newValues == oldValues) {
				if (newValues.m_iPreviousCount == newValues.Count && !newValues.m_bIgnoreChangedCallback) {
					barSeries.FreeDrawData();
					barSeries.InvalidateChart();
					return;
				}
			}
			else {
				// For a new instance, ownership and collection-changed subscription move from the
				// old collection to the new one, so the old one no longer notifies this series;
				// the point count becomes the new count, or 0 for null.
				barSeries.m_aValues	= newValues;
				if (oldValues != null) {
					oldValues.m_ownerWeakReference.Target	= null;
					oldValues.UnsubscribeFromCollectionChanged();
				}
				if (newValues != null) {
					newValues.m_ownerWeakReference.Target	= barSeries;
					newValues.SubscribeToCollectionChanged();
					barSeries.m_iActualPointCount			= newValues.Count;
				}
				else {
					barSeries.m_iActualPointCount			= 0;
				}
				barSeries.FreeDrawData();
				barSeries.InvalidateChart();
			}
		}

		internal static void ValueCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
		}

		/// <summary>
		/// The identity check stops re-entry when CreateValueLabelStyle sets the property to an
		/// object it has already stored. This path invalidates the chart but does not free draw
		/// data.
		/// </summary>
		internal static void ValueLabelSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries		= (BarSeries3D)d;
			ValueTitle3DBar newValue	= (ValueTitle3DBar)e.NewValue;
			if (barSeries.m_valueLabelStyle == newValue) {
				return;
			}
			
			barSeries.SetValueLabelSettings(newValue);
			barSeries.InvalidateChart();
		}

		/// <summary>
		/// Same identity check and replacement as the label settings, applied to the title.
		/// </summary>
		internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries		= (BarSeries3D)d;
			SeriesTitle3DBar newValue	= (SeriesTitle3DBar)e.NewValue;
			if (barSeries.m_title == newValue) {
				return;
			}
			
			barSeries.SetTitle(newValue);
			barSeries.InvalidateChart();
		}

		/// <summary>
		/// Skips equal values; otherwise it stores the value in the field that RebuildDrawData
		/// reads, frees the draw data so the next draw rebuilds it, and invalidates the chart. The
		/// shape, width, depth, corner and detail callbacks below follow the same steps.
		/// </summary>
		internal static void BaseLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			double dNewValue		= (double)e.NewValue;
			if (barSeries.m_dBaseLevel == dNewValue) {
				return;
			}
			barSeries.m_dBaseLevel	= dNewValue;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}

		internal static void ShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			BarShape3D barShapeNew	= (BarShape3D)e.NewValue;
			if (barSeries.m_shape == barShapeNew) {
				return;
			}
			barSeries.m_shape		= barShapeNew;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}

		internal static void BarWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			double dNewValue		= (double)e.NewValue;
			if (barSeries.m_dBarWidth == dNewValue) {
				return;
			}
			barSeries.m_dBarWidth	= dNewValue;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}

		internal static void BarDepthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			double dNewValue		= (double)e.NewValue;
			if (barSeries.m_dBarDepth == dNewValue) {
				return;
			}
			barSeries.m_dBarDepth	= dNewValue;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}

		/// <summary>
		/// The value arriving here has already passed validation and coercion.
		/// </summary>
		internal static void CornerPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			double dNewValue	= (double)e.NewValue;
			if (barSeries.m_dCornerPercentage == dNewValue) {
				return;
			}
			barSeries.m_dCornerPercentage = dNewValue;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}

		/// <summary>
		/// Changes the tessellation of cones, cylinders and ellipsoids and the rounding steps of
		/// rounded cylinders after the next rebuild.
		/// </summary>
		internal static void DetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BarSeries3D barSeries	= (BarSeries3D)d;
			int iNewValue			= (int)e.NewValue;
			if (barSeries.m_iDetailLevel == iNewValue) {
				return;
			}
			barSeries.m_iDetailLevel		= iNewValue;
			barSeries.FreeDrawData();
			barSeries.InvalidateChart();
		}
		#endregion

		/// <summary>
		/// Freezable uses this to make the instance it then fills when cloning; the constructor
		/// runs first, so the new series starts with default title, labels and an empty Values
		/// collection.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new BarSeries3D();
		}
	}
	// end of class BarSeries3D.
}// end of namespace. ElvaRo.WPF.BindableCharting.Series3D.
