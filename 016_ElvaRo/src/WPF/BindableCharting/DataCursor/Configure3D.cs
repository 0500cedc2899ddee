/*
 * Stores the display settings for the three-dimensional axis lines and arrows of a chart node. For
 * each axis there is a line visibility flag, an arrow visibility flag, a use-series-colour flag
 * and an arrow background colour. Each setting is held twice: once as a WPF dependency property
 * that can be bound, and once as an internal plain field. Change callbacks copy new property
 * values into the fields and call InvalidateChart so the chart redraws. The other direction, from
 * fields to properties, runs through UpdateBindableProperties at construction and after
 * deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.Windows;
 
namespace ElvaRo.WPF.BindableCharting.DataCursor
{
	[System.Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[System.ComponentModel.Description("Result table showing information about the closest data value.")]
	public class Configure3D : ElvaRo.WPF.BindableCharting.ChartNode
	{
		 
		#region INTERNAL
		/// <summary>
		/// These fields are internal copies of the dependency property values, and they are what
		/// serialization of this class stores. Within this class, only Construct and each
		/// property's change callback write them. Assigning one directly therefore neither updates
		/// the bound property nor redraws the chart.
		/// </summary>
		internal bool m_bXAxisLineVisible = true;
		internal bool m_bYAxisLineVisible = true;
		internal bool m_bZAxisLineVisible = true;
		internal bool m_bXAxisArrowVisible = true;
		internal bool m_bYAxisArrowVisible = true;
		internal bool m_bZAxisArrowVisible = true;
		internal bool m_bXAxisArrowUseSeriesColor = true;
		internal bool m_bYAxisArrowUseSeriesColor = true;
		internal bool m_bZAxisArrowUseSeriesColor = true;
		/// <summary>
		/// Colours are held here as the rendering type ColorRD, while the properties expose WPF
		/// Color. UpdateBindableProperties converts with ToPlatColor, and the callbacks convert
		/// back with an explicit cast.
		/// </summary>
		internal ColorRD m_XAxisArrowBackground = ColorRD.White;
		internal ColorRD m_ZAxisArrowBackground = ColorRD.White;
		internal ColorRD m_YAxisArrowBackground = ColorRD.White;
		#endregion
		 
		#region PUBLIC
		public Configure3D(): this(null)
		{
		}
		public Configure3D(ElvaRo.WPF.BindableCharting.IChartNode owner) : base(owner)
		{
			Construct();
		}
		/// <summary>
		/// Sets every field to its starting value: all flags true and all arrow backgrounds white.
		/// It then pushes those values into the properties. The fields must be assigned first
		/// because UpdateBindableProperties reads them.
		/// </summary>
		private void Construct()
		{
			 
			m_XAxisArrowBackground = ColorRD.White;
			m_YAxisArrowBackground = ColorRD.White;
			m_ZAxisArrowBackground = ColorRD.White;
			m_bXAxisLineVisible = true;
			m_bYAxisLineVisible = true;
			m_bZAxisLineVisible = true;
			m_bXAxisArrowVisible = true;
			m_bYAxisArrowVisible = true;
			m_bZAxisArrowVisible = true;
			m_bXAxisArrowUseSeriesColor = true;
			m_bZAxisArrowUseSeriesColor = true;
			m_bYAxisArrowUseSeriesColor = true;
			UpdateBindableProperties();
		} // Construct
		 
		/// <summary>
		/// Copies each field into its property with SetCurrentValue, which changes the effective
		/// value without replacing an existing binding or local value. Each write can run the
		/// matching change callback. That callback stores the same value back into the field and
		/// invalidates the chart, so the fields come out unchanged.
		/// </summary>
		private void UpdateBindableProperties()
		{
			this.SetCurrentValue(XAxisLineVisibleProperty, m_bXAxisLineVisible);
			this.SetCurrentValue(YAxisLineVisibleProperty, m_bYAxisLineVisible);
			this.SetCurrentValue(ZAxisLineVisibleProperty, m_bZAxisLineVisible);
			this.SetCurrentValue(XAxisArrowVisibleProperty, m_bXAxisArrowVisible);
			this.SetCurrentValue(YAxisArrowVisibleProperty, m_bYAxisArrowVisible);
			this.SetCurrentValue(ZAxisArrowVisibleProperty, m_bZAxisArrowVisible);
			this.SetCurrentValue(XAxisArrowUseSeriesColorProperty, m_bXAxisArrowUseSeriesColor);
			this.SetCurrentValue(YAxisArrowUseSeriesColorProperty, m_bYAxisArrowUseSeriesColor);
			this.SetCurrentValue(ZAxisArrowUseSeriesColorProperty, m_bZAxisArrowUseSeriesColor);
			// The property is registered as a WPF Color, so the ColorRD field must be converted
			// first; a ColorRD value would fail the property's type check.
			this.SetCurrentValue(XAxisArrowBackgroundProperty, m_XAxisArrowBackground.ToPlatColor());
			this.SetCurrentValue(YAxisArrowBackgroundProperty, m_YAxisArrowBackground.ToPlatColor());
			this.SetCurrentValue(ZAxisArrowBackgroundProperty, m_ZAxisArrowBackground.ToPlatColor());
		}
		 
		internal void FreeDrawData(FreeDrawDataReason reason)
		{
		}
		 
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		 
		/// <summary>
		/// Syncs the properties again from the deserialized fields, so bound values match the
		/// restored settings.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			UpdateBindableProperties();
		}
		 
		public override string ToString()
		{
			return "";
		}
		#endregion
		 
		#region Dependency Properties
		 
		/// <summary>
		/// This is a thin wrapper over the dependency property. Bindings and styles set the
		/// property through the property system and bypass this wrapper, so any reaction to a
		/// change belongs in the callback, not here.
		/// </summary>
		[System.ComponentModel.Description("XAxisArrowBackground Color. This is a dependency property.")]
		public Color XAxisArrowBackground {
			get {
				return (Color)GetValue(XAxisArrowBackgroundProperty);
			}
			set {
				SetValue(XAxisArrowBackgroundProperty, value);
			}
		} // XAxisArrowBackground
		public static readonly DependencyProperty XAxisArrowBackgroundProperty = RegisterDependencyProperty<Color, Configure3D>(nameof(XAxisArrowBackground), Colors.White, XAxisArrowBackgroundChanged);
		/// <summary>
		/// Runs on every change of the effective value, whether it comes from the wrapper, a
		/// binding or SetCurrentValue. It casts the boxed WPF Color to ColorRD for the field, then
		/// calls InvalidateChart so the new colour is drawn.
		/// </summary>
		internal static void XAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if(e.NewValue == e.OldValue) return;
			var inst = (Configure3D)d;
			inst.m_XAxisArrowBackground = (ColorRD)(Color)e.NewValue;
			inst.InvalidateChart(0);
		}
		 
		[System.ComponentModel.Description("YAxisArrowBackground. This is a dependency property.")]
		public Color YAxisArrowBackground {
			get {
				return (Color)GetValue(YAxisArrowBackgroundProperty);
			}
			set {
				SetValue(YAxisArrowBackgroundProperty, value);
			}
		} // YAxisArrowBackground
		/// <summary>
		/// The registered default here is Black, unlike the X arrow's White. Construct, however,
		/// sets the current value from the White field, so a newly constructed node reports White.
		/// </summary>
		public static readonly DependencyProperty YAxisArrowBackgroundProperty = RegisterDependencyProperty<Color, Configure3D>(nameof(YAxisArrowBackground), Colors.Black, YAxisArrowBackgroundChanged);
		internal static void YAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if(e.NewValue == e.OldValue) return;
			var inst = (Configure3D)d;
			inst.m_YAxisArrowBackground = (ColorRD)(Color)e.NewValue;
			inst.InvalidateChart(0);
		}
		 
		[System.ComponentModel.Description("ZAxisArrowBackground. This is a dependency property.")]
		public Color ZAxisArrowBackground {
			get {
				return (Color)GetValue(ZAxisArrowBackgroundProperty);
			}
			set {
				SetValue(ZAxisArrowBackgroundProperty, value);
			}
		} // ZAxisArrowBackground
		public static readonly DependencyProperty ZAxisArrowBackgroundProperty = RegisterDependencyProperty<Color, Configure3D>(nameof(ZAxisArrowBackground), Colors.Black, ZAxisArrowBackgroundChanged);
		internal static void ZAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if(e.NewValue == e.OldValue) return;
			var inst = (Configure3D)d;
			inst.m_ZAxisArrowBackground = (ColorRD)(Color)e.NewValue;
			inst.InvalidateChart(0);
		}
		 
		[System.ComponentModel.Description("XAxisArrowUseSeriesColor. This is a dependency property.")]
		public bool XAxisArrowUseSeriesColor {
			get {
				return (bool)GetValue(XAxisArrowUseSeriesColorProperty);
			}
			set {
				SetValue(XAxisArrowUseSeriesColorProperty, value);
			}
		} // XAxisArrowUseSeriesColor
		public static readonly DependencyProperty XAxisArrowUseSeriesColorProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(XAxisArrowUseSeriesColor), true, XAxisArrowUseSeriesColorChanged);
		/// <summary>
		/// All bool callbacks follow one pattern: cast the sender to the owner type the property
		/// was registered with, copy the new value into its field, then redraw.
		/// </summary>
		internal static void XAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bXAxisArrowUseSeriesColor = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("YAxisArrowUseSeriesColor. This is a dependency property.")]
		public bool YAxisArrowUseSeriesColor {
			get {
				return (bool)GetValue(YAxisArrowUseSeriesColorProperty);
			}
			set {
				SetValue(YAxisArrowUseSeriesColorProperty, value);
			}
		} // YAxisArrowUseSeriesColor
		public static readonly DependencyProperty YAxisArrowUseSeriesColorProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(YAxisArrowUseSeriesColor), true, YAxisArrowUseSeriesColorChanged);
		internal static void YAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bYAxisArrowUseSeriesColor = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("ZAxisArrowUseSeriesColor. This is a dependency property.")]
		public bool ZAxisArrowUseSeriesColor {
			get {
				return (bool)GetValue(ZAxisArrowUseSeriesColorProperty);
			}
			set {
				SetValue(ZAxisArrowUseSeriesColorProperty, value);
			}
		} // ZAxisArrowUseSeriesColor
		public static readonly DependencyProperty ZAxisArrowUseSeriesColorProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(ZAxisArrowUseSeriesColor), true, ZAxisArrowUseSeriesColorChanged);
		internal static void ZAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bZAxisArrowUseSeriesColor = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("XAxisArrowVisible. This is a dependency property.")]
		public bool XAxisArrowVisible {
			get {
				return (bool)GetValue(XAxisArrowVisibleProperty);
			}
			set {
				SetValue(XAxisArrowVisibleProperty, value);
			}
		} // XAxisArrowVisible
		/// <summary>
		/// The arrow visibility defaults are true, matching the field initializers, so the
		/// registered default and the constructed value agree.
		/// </summary>
		public static readonly DependencyProperty XAxisArrowVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(XAxisArrowVisible), true, XAxisArrowVisibleChanged);
		internal static void XAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bXAxisArrowVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("YAxisArrowVisible. This is a dependency property.")]
		public bool YAxisArrowVisible {
			get {
				return (bool)GetValue(YAxisArrowVisibleProperty);
			}
			set {
				SetValue(YAxisArrowVisibleProperty, value);
			}
		} // YAxisArrowVisible
		public static readonly DependencyProperty YAxisArrowVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(YAxisArrowVisible), true, YAxisArrowVisibleChanged);
		internal static void YAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bYAxisArrowVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("ZAxisArrowVisible. This is a dependency property.")]
		public bool ZAxisArrowVisible {
			get {
				return (bool)GetValue(ZAxisArrowVisibleProperty);
			}
			set {
				SetValue(ZAxisArrowVisibleProperty, value);
			}
		} // ZAxisArrowVisible
		public static readonly DependencyProperty ZAxisArrowVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(ZAxisArrowVisible), true, ZAxisArrowVisibleChanged);
		internal static void ZAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bZAxisArrowVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("YAxisLineVisible. This is a dependency property.")]
		public bool YAxisLineVisible {
			get {
				return (bool)GetValue(YAxisLineVisibleProperty);
			}
			set {
				SetValue(YAxisLineVisibleProperty, value);
			}
		} // YAxisLineVisible
		public static readonly DependencyProperty YAxisLineVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(YAxisLineVisible), true, YAxisLineVisibleChanged);
		internal static void YAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bYAxisLineVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("XAxisLineVisible. This is a dependency property.")]
		public bool XAxisLineVisible {
			get {
				return (bool)GetValue(XAxisLineVisibleProperty);
			}
			set {
				SetValue(XAxisLineVisibleProperty, value);
			}
		} // XAxisLineVisible
		/// <summary>
		/// Each changed flag makes its own InvalidateChart call, so setting all three line flags in
		/// a row makes up to three calls.
		/// </summary>
		public static readonly DependencyProperty XAxisLineVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(XAxisLineVisible), true, XAxisLineVisibleChanged);
		internal static void XAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bXAxisLineVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		 
		[System.ComponentModel.Description("ZAxisLineVisible. This is a dependency property.")]
		public bool ZAxisLineVisible {
			get {
				return (bool)GetValue(ZAxisLineVisibleProperty);
			}
			set {
				SetValue(ZAxisLineVisibleProperty, value);
			}
		} // ZAxisLineVisible
		/// <summary>
		/// This completes the twelve settings. Each one has the same four parts: field, wrapper,
		/// registration and callback. A new setting needs all four, plus lines in Construct and
		/// UpdateBindableProperties.
		/// </summary>
		public static readonly DependencyProperty ZAxisLineVisibleProperty = RegisterDependencyProperty<bool, Configure3D>(nameof(ZAxisLineVisible), true, ZAxisLineVisibleChanged);
		internal static void ZAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var inst = (Configure3D)d;
			if(e.NewValue != e.OldValue) {
				inst.m_bZAxisLineVisible = (bool)e.NewValue;
				inst.InvalidateChart(0);
			}
		}
		
		#endregion Dependency Properties
	}
}
