using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	// The WinForms tick colour is a System.Drawing.Color, as in AxisTickStyle and the other styles.
	using Color = System.Drawing.Color;
	/// <summary>
	/// Custom axis tick
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[System.ComponentModel.Description("Custom axis tick")]
	public class CustomAxisTick : ChartNode
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		[NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD natja; // m_color
		internal double m_dValue;
        internal CustomTickStyle m_style;
		private Color m_colorUI;
		/// <summary>
		/// No owner, axis value 0 and label "- - -".
		/// </summary>
		public CustomAxisTick()
			: this(null)
		{
		}

		public CustomAxisTick(AxisBase owner)
			: this(owner, 0, "- - -")
		{
		}
		/// <summary>
		/// Label text.
		/// </summary>
		internal string m_strText = "- - -";

		/// <summary>
		/// Visible.
		/// </summary>
		internal bool m_bVisible = true;

		/// <summary>
		/// Tick length.
		/// </summary>
		internal int m_iLength = 10;
        #region LightningChart objects

        /// <summary>
		/// Color of tick.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorTextGL = ElvaRo.RenderingDefinitions.ColorRD.White;

        #endregion
        #region Constructor

        /// <summary>
        /// The text color starts as the white rendering color converted to a UI color. SetColor
        /// keeps both color fields in step.
        /// </summary>
        public CustomAxisTick(AxisBase owner, double axisValue, string labelText)
			: base(owner)
		{
			m_strText = labelText;
			m_dValue = axisValue;
			SetColor(m_colorUI = ChartExtensions.ToColor(m_colorTextGL));

            # region Dependency Property

            // The fields are assigned first, so each change callback finds an equal value and
            // returns without raising a chart change. SetCurrentValue leaves bindings and local
            // values in place.
            SetCurrentValue(LabelTextProperty, m_strText);
            SetCurrentValue(AxisValueProperty, m_dValue);

            // UI
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(LineLengthProperty, m_iLength);

            #endregion
        }

		// The form the trading chart constructs: the style stays at its default, as the three-argument form leaves it. The trading
		// chart passes the axis' tick colour and its own System.Drawing colours.
		public CustomAxisTick(AxisBase owner, double axisValue, string labelText, int tickLength, bool visible, Color color)
			: this(owner, axisValue, labelText, tickLength, visible, color, default(CustomTickStyle))
		{
		}

		/// <summary>
		/// Fields are first reset to their initializer defaults and then overwritten by the
		/// arguments.
		/// </summary>
		public CustomAxisTick(AxisBase owner, double axisValue, string labelText,
			int tickLength, bool visible, Color color, CustomTickStyle style)
			: base(owner)
		{
			m_strText = "- - -";
			m_bVisible = true;
			m_iLength = 10;
			m_colorTextGL = ElvaRo.RenderingDefinitions.ColorRD.White;
			m_dValue = axisValue;
			m_strText = labelText;
			m_iLength = tickLength;
			m_bVisible = visible;
			SetColor(color);
			m_style = style;

            #region Dependency Property

            // The fields already hold these values, so the callbacks return early. A tickLength
            // outside 0 to 20 fails LineLength validation here.
            SetCurrentValue(LabelTextProperty, m_strText);
            SetCurrentValue(AxisValueProperty, m_dValue);

            // UI
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(LineLengthProperty, m_iLength);
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(StyleProperty, m_style);
            #endregion
        }

		/// <summary>
		/// The only place that writes both colors. m_colorTextGL is always derived from m_colorUI,
		/// so set colors through here.
		/// </summary>
		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_colorTextGL = ChartExtensions.ColorToRD(m_colorUI);
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Dispose object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region OnDeserialized
		/// <summary>
		/// m_colorTextGL is not serialized. It is rebuilt from the serialized m_colorUI after load.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			SetColor(m_colorUI);
		}
		#endregion

        #region ToString

        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(
            "Style", typeof(CustomTickStyle), typeof(CustomAxisTick), new PropertyMetadata(CustomTickStyle.TickAndGrid, OnStyleChanged));

        /// <summary>
        /// m_style mirrors Style. A change is raised only when the style differs.
        /// </summary>
        private static void OnStyleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            CustomAxisTick customTick = (CustomAxisTick)dependencyObject;
            var newStyle = (CustomTickStyle)e.NewValue;
            if (customTick.m_style == newStyle)
            {
                return;
            }
            customTick.m_style = newStyle;          
            customTick.ExecPropertyChanged(customTick, customTick, 0, null);
        }
		
	/// <summary>
	/// Default 5, valid range 0 to 20 inclusive. WPF runs validation before coercion, so a value
	/// such as 25 makes SetValue throw rather than being clamped to 20.
	/// </summary>
	public static readonly DependencyProperty LineLengthProperty =
            DependencyProperty.Register("LineLength", typeof(int), typeof(CustomAxisTick),
                new PropertyMetadata(5, OnLineLengthChanged, CoerceLineLength), ValidateLineLength); // WindowsBase metadata (no PresentationCore under Mono)

        /// <summary>
        /// m_iLength mirrors LineLength. The chart is notified only when the length differs.
        /// </summary>
        internal static void OnLineLengthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            CustomAxisTick customtick = (CustomAxisTick)dependencyObject;
            int newLineLength = (int)e.NewValue;
            if (customtick.m_iLength == newLineLength)
            {
                return;
            }
            customtick.m_iLength = newLineLength;

            customtick.ExecPropertyChanged(customtick, customtick, 0, null);
        }

        /// <summary>
        /// Clamps to 0 to 20. For example, -3 becomes 0 and 30 becomes 20.
        /// </summary>
        internal static object CoerceLineLength(DependencyObject dependencyObject, object value)
        {
            CustomAxisTick customtick = (CustomAxisTick)dependencyObject;
            int length = (int)value;
            if (length < 0)
            {
                length = 0;
            }
            else if (length > 20)
            {
                length = 20;
            }
            return length;
        }

        /// <summary>
        /// Validation method to ensure the validity of assigned values.
        /// </summary>
        private static bool ValidateLineLength(object value)
        {
            // Both ends are allowed: 0 and 20 pass, -1 and 21 fail.
            int length = (int)value;
            return 0 <= length && length <= 20;
        }

        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(CustomAxisTick),
                new PropertyMetadata(true, OnVisibleChanged));

        internal static void OnVisibleChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            CustomAxisTick customTick = (CustomAxisTick)dependencyObject;
            var newVisible = (bool)e.NewValue;
            if (customTick.m_bVisible == newVisible)
            {
                return;
            }
            customTick.m_bVisible = newVisible;
            customTick.ExecPropertyChanged(customTick, customTick, 0, null);
        }

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(CustomAxisTick),
                new PropertyMetadata(Color.White, OnColorChanged));

        /// <summary>
        /// Goes through SetColor so the rendering color follows the UI color.
        /// </summary>
        internal static void OnColorChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            CustomAxisTick customTick = (CustomAxisTick)dependencyObject;
            var newColor = (Color)e.NewValue;
            if (customTick.m_colorUI == newColor)
            {
                return;
            }
            customTick.SetColor(newColor);
            customTick.ExecPropertyChanged(customTick, customTick, 0, null);
        }


        /// <summary>
        /// Value as double.
        /// </summary>
        public static readonly DependencyProperty AxisValueProperty =
            DependencyProperty.Register("AxisValue", typeof(double), typeof(CustomAxisTick),
                new PropertyMetadata(0.0, OnAxisValueChanged));

        /// <summary>
        /// m_dValue mirrors AxisValue. The chart is notified only when the value differs.
        /// </summary>
        internal static void OnAxisValueChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            CustomAxisTick customTick = (CustomAxisTick)dependencyObject;
            var newValue = (double)e.NewValue;
            if (customTick.m_dValue == newValue)
            {
                return;
            }
            customTick.m_dValue = newValue;
            customTick.ExecPropertyChanged(customTick, customTick, 0, null);
        }


		[System.ComponentModel.Description("Gets or sets value at axis. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(typeof(double), "0")]
		public double AxisValue
		{
			get
			{
				return (double)GetValue(AxisValueProperty);
			}
			set
			{
				SetValue(AxisValueProperty, value);
			}
		}

		/// <summary>
		/// Label text.
		/// </summary>
		public static readonly DependencyProperty LabelTextProperty =
			DependencyProperty.Register("LabelText", typeof(string), typeof(CustomAxisTick),
				new PropertyMetadata("- - -", OnLabelTextChanged));

		/// <summary>
		/// String equality compares content. A null label is stored as given.
		/// </summary>
		internal static void OnLabelTextChanged(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs e)
		{
			CustomAxisTick customTick = (CustomAxisTick)dependencyObject;
			var newLabelText = (string)e.NewValue;
			if (customTick.m_strText == newLabelText)
			{
				return;
			}
			customTick.m_strText = newLabelText;
			customTick.ExecPropertyChanged(customTick, customTick, 0, null);
		}

		[System.ComponentModel.Description("Gets or sets label text. This is a dependency property.")]
		[System.ComponentModel.DefaultValue("- - -")]
		public string LabelText
		{
			get
			{
				return (string)GetValue(LabelTextProperty);
			}
			set
			{
				SetValue(LabelTextProperty, value);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the line length.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the line length. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(5)]
		public int LineLength
		{
			get
			{
				return (int)GetValue(LineLengthProperty);
			}
			set
			{
				this.SetValue(LineLengthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the visible.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the visibility. This is a dependency property.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the color. This is a dependency property.")]
		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		#endregion
        #region Freezable

        [System.ComponentModel.Description("Gets or sets the color. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(CustomTickStyle.TickAndGrid)]
        public CustomTickStyle Style
        {
            get
            {
                return (CustomTickStyle)GetValue(StyleProperty);
            }
            set
            {
                this.SetValue(StyleProperty, value);
            }
        }

		#endregion
	}
}
