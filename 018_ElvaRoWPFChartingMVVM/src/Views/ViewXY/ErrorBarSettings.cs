/*
 * Holds the error bar drawing options of an XY view (visibility, color, thickness and end length
 * for X and Y) as WPF dependency properties and mirrors each into an internal field. Each change
 * callback compares the new value with its field and returns early when they are equal; otherwise
 * it updates the field and calls InvalidateChart. Colors are kept twice: as a WPF Color for the
 * property and as a ColorRD for rendering. The constructor fills the Color from the ColorRD
 * default, and deserialization rebuilds the ColorRD from the Color, because the ColorRD is not
 * serialized.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Error bar settings.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Error bar settings.")]	
	public class ErrorBarSettings : ChartNode
	{
		internal ColorRD m_colorX = DefaultColors.ErrorBars.ToColorRD();
		internal ColorRD m_colorY = DefaultColors.ErrorBars.ToColorRD();
		#region Constructor
		/// <summary>
		/// Create a new instance.
		/// </summary>
		public ErrorBarSettings() : this(null)
		{
		}

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public ErrorBarSettings(IChartNode owner) : base(owner)
		{
            // Field initializers have already set m_colorDisplayX and m_colorDisplayY from
            // DefaultColors.ErrorBars, so this converts those rendering colors back into the WPF
            // Color mirrors before the dependency properties are touched.
            m_colorXUI = ChartTools.CalcColor(m_colorDisplayX);
            m_colorYUI = ChartTools.CalcColor(m_colorDisplayY);
            // SetCurrentValue pushes the mirrored colors into XColor and YColor without turning
            // them into local values, so a style or binding can still supply the color later. If
            // the change callback runs here, it finds m_colorXUI already equal and returns before
            // calling InvalidateChart.
            SetCurrentValue(XColorProperty, m_colorXUI);
            SetCurrentValue(YColorProperty, m_colorYUI);
		}
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose all resources allocated by this instance.
        /// </summary>
        /// <param name="disposing">Should it dispose remanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs once deserialization has finished. The NonSerialized ColorRD fields are recomputed
        /// from the restored WPF colors, so rendering uses the saved colors.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            m_colorDisplayX = ChartTools.CalcColor(m_colorXUI);
            m_colorDisplayY = ChartTools.CalcColor(m_colorYUI);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Convert to string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Methods
        internal static void OnXErrorVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			bool value = (bool)e.NewValue;
			// Returning on an equal value avoids a redundant redraw, for example when ShowXError
			// is set to false while the field already holds false.
			if (settings.m_bShowXError == value)
				return;
			settings.m_bShowXError = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Mirror of ShowXError, kept in step by the callback above so the value can be read as a
		/// plain field.
		/// </summary>
		internal bool m_bShowXError;

		internal static void OnYErrorVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			bool value = (bool)e.NewValue;
			if (settings.m_bShowYError == value)
				return;
			settings.m_bShowYError = value;
			settings.InvalidateChart();
		}
		internal bool m_bShowYError;

		internal static void OnXColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			Color value = (Color)e.NewValue;
			if (settings.m_colorXUI == value)
				return;
			// Passes both the WPF Color field and its ColorRD counterpart by reference, so this
			// one call can update the pair together before the chart is invalidated.
			ChartTools.SetColorAndUpdateColorRD(ref settings.m_colorXUI, value, ref settings.m_colorDisplayX);
            settings.InvalidateChart();
		}
		internal Color m_colorXUI;
		/// <summary>
		/// Not serialized; after deserialization OnDeserializedMethod derives it from m_colorXUI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorDisplayX = ChartTools.CalcColor(DefaultColors.ErrorBars);

		internal static void OnYColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			Color value = (Color)e.NewValue;
			if (settings.m_colorYUI == value)
				return;
			ChartTools.SetColorAndUpdateColorRD(ref settings.m_colorYUI, value, ref settings.m_colorDisplayY);
            settings.InvalidateChart();
        }
		internal Color m_colorYUI;
		/// <summary>
		/// Not serialized; after deserialization OnDeserializedMethod derives it from m_colorYUI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorDisplayY = ChartTools.CalcColor(DefaultColors.ErrorBars);

		internal static void OnXThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			int value = (int)e.NewValue;
			if (settings.m_iXThickness == value)
				return;
			settings.m_iXThickness = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Starts at 2, the same value as the default registered for XThicknessProperty, so the
		/// field agrees with the property before any change callback has run.
		/// </summary>
		internal int m_iXThickness = 2;

		internal static void OnYThicknessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			int value = (int)e.NewValue;
			if (settings.m_iYThickness == value)
				return;
			settings.m_iYThickness = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Starts at 2, the same value as the default registered for YThicknessProperty.
		/// </summary>
		internal int m_iYThickness = 2;

		internal static void OnEndLengthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ErrorBarSettings settings = (ErrorBarSettings)o;
			int value = (int)e.NewValue;
			if (settings.m_iEndLength == value)
				return;
			settings.m_iEndLength = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Starts at 10, the same value as the default registered for EndLengthProperty.
		/// </summary>
		internal int m_iEndLength = 10;

		/// <summary>
		/// WPF calls coercion before the change callback, so the callback only ever sees the
		/// clamped value. For example, 0 or -3 becomes 1, while 5 passes unchanged.
		/// EndLengthProperty also registers this method, so EndLength is clamped to at least 1 as
		/// well.
		/// </summary>
		internal static object CoerceXThicknessValue(DependencyObject d, object value)
		{
			int val = (int)value;
			if (val < 1)
				val = 1;
			return val;
		}

		/// <summary>
		/// Applies the same minimum of 1 to YThickness, for example turning -2 into 1.
		/// </summary>
		internal static object CoerceYThicknessValue(DependencyObject d, object value)
		{
			int val = (int)value;
			if (val < 1)
				val = 1;
			return val;
		}
		#endregion

		#region Properties

		#region ShowXError
		/// <summary>
		/// Show X error.
		/// </summary>
		[Description("Show X error.")]
		[DefaultValue(false)]
		public bool ShowXError
		{
			get { return (bool)GetValue(ShowXErrorProperty); }
			// The setter goes through the dependency property system, which calls
			// OnXErrorVisibilityChanged and updates m_bShowXError.
			set { SetValue(ShowXErrorProperty, value); }
		}
		/// <summary>
		/// Show X error dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowXErrorProperty = DependencyProperty.Register("ShowXError", typeof(bool), typeof(ErrorBarSettings), new PropertyMetadata(false, OnXErrorVisibilityChanged));
		#endregion

		#region ShowYError
		/// <summary>
		/// Show Y error.
		/// </summary>
		[Description("Show Y error.")]
		[DefaultValue(false)]
		public bool ShowYError
		{
			get { return (bool)GetValue(ShowYErrorProperty); }
			set { SetValue(ShowYErrorProperty, value); }
		}
		/// <summary>
		/// Show Y error dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowYErrorProperty = DependencyProperty.Register("ShowYError", typeof(bool), typeof(ErrorBarSettings), new PropertyMetadata(false, OnYErrorVisibilityChanged));
		#endregion

		#region XColor
		/// <summary>
		/// X color
		/// </summary>
		[Description("X color")]
		[DefaultValue(typeof(Color), "Silver")]
		public Color XColor
		{
			get { return (Color)GetValue(XColorProperty); }
			set { SetValue(XColorProperty, value); }
		}
		/// <summary>
		/// X color dependency property.
		/// </summary>
		public static readonly DependencyProperty XColorProperty = DependencyProperty.Register("XColor", typeof(Color), typeof(ErrorBarSettings), new PropertyMetadata(DefaultColors.ErrorBars, OnXColorChanged));
		#endregion

		#region YColor
		/// <summary>
		/// Y color.
		/// </summary>
		[Description("Y color")]
		[DefaultValue(typeof(Color), "Silver")]
		public Color YColor
		{
			get { return (Color)GetValue(YColorProperty); }
			set { SetValue(YColorProperty, value); }
		}
		/// <summary>
		/// Y color dependency property.
		/// </summary>
		public static readonly DependencyProperty YColorProperty = DependencyProperty.Register("YColor", typeof(Color), typeof(ErrorBarSettings), new PropertyMetadata(DefaultColors.ErrorBars, OnYColorChanged));
		#endregion

		#region XThickness
		/// <summary>
		/// X thickness
		/// </summary>
		[Description("X thickness")]
		[DefaultValue(2)]
		public int XThickness
		{
			get { return (int)GetValue(XThicknessProperty); }
			// Assigning 0 here is first coerced to 1 by CoerceXThicknessValue, so
			// OnXThicknessChanged stores 1 in m_iXThickness.
			set { SetValue(XThicknessProperty, value); }
		}
		/// <summary>
		/// X thickness dependency property.
		/// </summary>
		public static readonly DependencyProperty XThicknessProperty = DependencyProperty.Register("XThickness", typeof(int), typeof(ErrorBarSettings), new PropertyMetadata(2, OnXThicknessChanged, CoerceXThicknessValue));
		#endregion

		#region YThickness
		/// <summary>
		/// Y thickness
		/// </summary>
		[Description("Y thickness")]
		[DefaultValue(2)]
		public int YThickness
		{
			get { return (int)GetValue(YThicknessProperty); }
			// Values below 1 become 1 through CoerceYThicknessValue before OnYThicknessChanged
			// copies them into m_iYThickness.
			set { SetValue(YThicknessProperty, value); }
		}
		/// <summary>
		/// Y thickness dependency property.
		/// </summary>
		public static readonly DependencyProperty YThicknessProperty = DependencyProperty.Register("YThickness", typeof(int), typeof(ErrorBarSettings), new PropertyMetadata(2, OnYThicknessChanged, CoerceYThicknessValue));
		#endregion

		#region EndLength
		/// <summary>
		/// End length
		/// </summary>
		[Description("End length")]
		[DefaultValue(10)]
		public int EndLength
		{
			get { return (int)GetValue(EndLengthProperty); }
			// A value of 0 or below is raised to 1 by CoerceXThicknessValue before
			// OnEndLengthChanged stores it in m_iEndLength.
			set { SetValue(EndLengthProperty, value); }
		}
		/// <summary>
		/// End length dependency property.
		/// </summary>
		public static readonly DependencyProperty EndLengthProperty = DependencyProperty.Register("EndLength", typeof(int), typeof(ErrorBarSettings), new PropertyMetadata(10, OnEndLengthChanged, CoerceXThicknessValue));
		#endregion

		#endregion

        #region Freezable

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"></see> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a blank instance before it copies property
            // values. Because it uses the parameterless constructor, the new instance starts with
            // a null owner.
            return new ErrorBarSettings();
        }

        #endregion
    }
}
