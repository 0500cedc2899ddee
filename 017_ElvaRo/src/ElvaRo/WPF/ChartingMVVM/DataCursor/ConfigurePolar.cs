/*
 * Holds fourteen display settings (six bool flags, two LineStyle objects and six colours), each
 * stored twice: as a WPF dependency property that the public properties read and write, and as an
 * internal field. The constructor fills the fields with defaults and then pushes them into the
 * dependency properties. Each property change goes the other way: a static change callback writes
 * the new value back into the matching field and then calls mtvhe(0u, null). Colours are WPF Color
 * values on the property side and ColorRD values on the field side. After deserialization and on
 * Dispose, the fields are pushed again or released.
 */
namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;
	using ElvaRo.WPF.ChartingMVVM;
	using System.ComponentModel;
	using System.Dynamic;
	using Newtonsoft.Json;
	using ElvaRo.RenderingDefinitions;
	using System.Runtime.Serialization;

	/// <summary>
	/// Result table showing information about the closest data value.
	/// </summary>
	[Serializable]
	[Description("Result table showing information about the closest data value.")]
	public class ConfigurePolar : ChartNode
	{
		#region Constructors

		/// <summary>
		/// Creates an instance of <see cref="ConfigurePolar" />.
		/// </summary>
		public ConfigurePolar() : this(null)
        {}
		/// <summary>
		/// Creates an instance of <see cref="ConfigurePolar" />.
		/// </summary>
		/// <param name="owner">Owner <see cref="IChartNode" />.</param>
		public ConfigurePolar(IChartNode owner) : base(owner)
		{
		    // Defaults must be set here, after the base constructor has run, because the sync step
		    // calls SetCurrentValue on this object.
		    InitializeDefaults();
        }

		#endregion

        /// <summary>
        /// Fields are filled first and pushed into the dependency properties last, because
        /// SyncPropertiesFromFields reads the fields and would otherwise publish unset values.
        /// </summary>
        private void InitializeDefaults()
		{
			// Colour defaults are ColorRD values on the field side; the matching registered
			// dependency property defaults are the WPF Colors of the same names.
			this.m_AmplitudeLabelBackground=ElvaRo.RenderingDefinitions.ColorRD.Black;
			this.m_AngleLabelBackground=ElvaRo.RenderingDefinitions.ColorRD.Black;
			this.m_AmplitudeLabelForeground=ElvaRo.RenderingDefinitions.ColorRD.Yellow;
			this.m_AngleLabelForeground=ElvaRo.RenderingDefinitions.ColorRD.Yellow;
			this.m_AmplitudeLabelBorderColor=ElvaRo.RenderingDefinitions.ColorRD.White;
			this.m_AngleLabelBorderColor=ElvaRo.RenderingDefinitions.ColorRD.White;
			// Each LineStyle is created with this node passed to its constructor, and only its
			// Pattern is changed from what that constructor sets. The amplitude and angle lines
			// get separate instances, so changing one never alters the other.
			this.m_AmplitudeLineStyle=new LineStyle(this)
			{
				Pattern=LinePattern.Dot,
			};
			this.m_AngleLineStyle=new LineStyle(this)
			{
				Pattern=LinePattern.Dot,
			};
			// All six flags start true. The registered default for
			// AmplitudeLabelUseSeriesColorProperty is false, so the sync step pushes a value that
			// differs from that registration.
			this.m_bAngleLabelUseSeriesColor=true;
			this.m_bAmplitudeLabelUseSeriesColor=true;
			this.m_bAngleLabelVisible=true;
			this.m_bAmplitudeLabelVisible=true;
			this.m_bAmplitudeLineVisible=true;
			this.m_bAngleLineVisible=true;
			// The sync must come after every field assignment above.
			this.SyncPropertiesFromFields();
        }
		/// <summary>
		/// Copies every field into its dependency property with SetCurrentValue. Change callbacks
		/// still run when a pushed value differs from the current one. For example, the LineStyle
		/// properties are registered with a null default, so pushing the new LineStyle instance
		/// fires OnAmplitudeLineStyleChanged, which stores the same reference back into
		/// m_AmplitudeLineStyle and calls mtvhe(0u, null).
		/// </summary>
		private void SyncPropertiesFromFields()
		{
			// ColorRD fields are turned into WPF Color values with jjkrh.mttmc. The change
			// callbacks convert in the opposite direction with jjkrh.mttis, or with a cast for
			// AngleLabelBackground.
			this.SetCurrentValue(ConfigurePolar.AmplitudeLabelBackgroundProperty,global::jjkrh.mttmc(this.m_AmplitudeLabelBackground));
			this.SetCurrentValue(ConfigurePolar.AngleLabelBackgroundProperty,global::jjkrh.mttmc(this.m_AngleLabelBackground));
			this.SetCurrentValue(ConfigurePolar.AmplitudeLabelForegroundProperty,global::jjkrh.mttmc(this.m_AmplitudeLabelForeground));
			this.SetCurrentValue(ConfigurePolar.AngleLabelForegroundProperty,global::jjkrh.mttmc(this.m_AngleLabelForeground));
			this.SetCurrentValue(ConfigurePolar.AmplitudeLabelBorderColorProperty,global::jjkrh.mttmc(this.m_AmplitudeLabelBorderColor));
			this.SetCurrentValue(ConfigurePolar.AngleLabelBorderColorProperty,global::jjkrh.mttmc(this.m_AngleLabelBorderColor));
			// The same LineStyle references are stored in the properties, so the field and the
			// property point at one shared object.
			this.SetCurrentValue(ConfigurePolar.AmplitudeLineStyleProperty,this.m_AmplitudeLineStyle);
			this.SetCurrentValue(ConfigurePolar.AngleLineStyleProperty,this.m_AngleLineStyle);
			// Bool fields are pushed as they are. Where a value equals the registered default
			// (true for five of the six flags), the value does not change and no callback runs.
			this.SetCurrentValue(ConfigurePolar.AngleLabelUseSeriesColorProperty,this.m_bAngleLabelUseSeriesColor);
			this.SetCurrentValue(ConfigurePolar.AmplitudeLabelUseSeriesColorProperty,this.m_bAmplitudeLabelUseSeriesColor);
			this.SetCurrentValue(ConfigurePolar.AngleLabelVisibleProperty,this.m_bAngleLabelVisible);
			this.SetCurrentValue(ConfigurePolar.AmplitudeLabelVisibleProperty,this.m_bAmplitudeLabelVisible);
			this.SetCurrentValue(ConfigurePolar.AmplitudeLineVisibleProperty,this.m_bAmplitudeLineVisible);
			this.SetCurrentValue(ConfigurePolar.AngleLineVisibleProperty,this.m_bAngleLineVisible);
        }

		internal void mtuov(global::jjkru value)
		{
        }

		/// <summary>
		/// Releases the line styles held by this instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The LineStyle objects are disposed only on the explicit-dispose path. The references
			// are cleared on both paths.
			if(disposing)
			{
				if(this.m_AmplitudeLineStyle!=null){this.m_AmplitudeLineStyle.Dispose();}
				if(this.m_AngleLineStyle!=null){this.m_AngleLineStyle.Dispose();}
			}
			// Nulling the fields means a repeated Dispose call passes the null checks above and
			// does not dispose the styles a second time.
			this.m_AmplitudeLineStyle=null;
			this.m_AngleLineStyle=null;
			// The base class is disposed last, after this class has released its own line styles.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when the object finished being deserialized.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			// Field values restored during deserialization do not pass through the property
			// setters or change callbacks. This call pushes them into the dependency properties so
			// that the getters report them.
			this.SyncPropertiesFromFields();
        }

		#region ToString

		/// <summary>
		/// Returns an empty <see cref="string" />.
		/// </summary>
		/// <returns>An empty <see cref="string" />.</returns>
		public override string ToString()
		{
			return "";
        }

        #endregion

		#region CLR properties

		/// <summary>
		/// Angle label visible.
		/// This is a dependency property.
		/// </summary>
		[Description("Angle label visible. This is a dependency property.")]
		public bool AngleLabelVisible
		{
			// Getters read the dependency property store, not the internal fields. The change
			// callbacks are what keep the two in step.
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AngleLabelVisibleProperty);
			}
			// SetValue stores a local value. Any change to the effective value then runs
			// OnAngleLabelVisibleChanged.
			set
			{
				this.SetValue(ConfigurePolar.AngleLabelVisibleProperty,value);
			}
		}
        /// <summary>
        /// Worked example: setting AngleLabelVisible = false stores false, and this callback
        /// receives NewValue false. UpdateValue writes false into m_bAngleLabelVisible.
        /// </summary>
        internal static void OnAngleLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            // The field is updated by reference through ChartNode.UpdateValue. mtvhe(0u, null) runs only
            // when mtudc returns true, so a value equal to the field triggers nothing further.
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAngleLabelVisible, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AmplitudeLabelVisible.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLabelVisible. This is a dependency property.")]
		public bool AmplitudeLabelVisible
		{
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AmplitudeLabelVisibleProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLabelVisibleProperty,value);
			}
		}
        /// <summary>
        /// Same pattern as the angle-label flag: the new bool goes through UpdateValue into
        /// m_bAmplitudeLabelVisible. mtvhe(0u, null) is called only when UpdateValue returns true.
        /// </summary>
        internal static void OnAmplitudeLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAmplitudeLabelVisible, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AngleLineVisible.
		/// This is a dependency property.
		/// </summary>
		[Description("AngleLineVisible. This is a dependency property.")]
		public bool AngleLineVisible
		{
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AngleLineVisibleProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLineVisibleProperty,value);
			}
		}
        /// <summary>
        /// Mirrors AngleLineVisible into m_bAngleLineVisible by the UpdateValue-then-mtvhe pattern.
        /// </summary>
        internal static void OnAngleLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAngleLineVisible, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AmplitudeLineVisible.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLineVisible. This is a dependency property.")]
		public bool AmplitudeLineVisible
		{
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AmplitudeLineVisibleProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLineVisibleProperty,value);
			}
		}
        /// <summary>
        /// Mirrors AmplitudeLineVisible into m_bAmplitudeLineVisible by the UpdateValue-then-mtvhe
        /// pattern.
        /// </summary>
        internal static void OnAmplitudeLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAmplitudeLineVisible, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AngleLabelUseSeriesColor.
		/// This is a dependency property.
		/// </summary>
		[Description("AngleLabelUseSeriesColor. This is a dependency property.")]
		public bool AngleLabelUseSeriesColor
		{
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AngleLabelUseSeriesColorProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLabelUseSeriesColorProperty,value);
			}
		}
        /// <summary>
        /// Mirrors AngleLabelUseSeriesColor into m_bAngleLabelUseSeriesColor by the
        /// UpdateValue-then-mtvhe pattern.
        /// </summary>
        internal static void OnAngleLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAngleLabelUseSeriesColor, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AmplitudeLabelUseSeriesColor.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLabelUseSeriesColor. This is a dependency property.")]
		public bool AmplitudeLabelUseSeriesColor
		{
			get
			{
				return (bool)this.GetValue(ConfigurePolar.AmplitudeLabelUseSeriesColorProperty);
			}
			set
			{
				// SetCurrentValue changes the effective value without replacing an existing
				// binding or local value source. The change callback below still runs when the
				// value changes.
				this.SetCurrentValue(ConfigurePolar.AmplitudeLabelUseSeriesColorProperty,value);
			}
		}
        /// <summary>
        /// Mirrors AmplitudeLabelUseSeriesColor into m_bAmplitudeLabelUseSeriesColor by the
        /// UpdateValue-then-mtvhe pattern.
        /// </summary>
        internal static void OnAmplitudeLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (ChartNode.UpdateValue<bool>(ref polar.m_bAmplitudeLabelUseSeriesColor, (bool)e.NewValue)) { polar.mtvhe(0u, null); }
        }

		/// <summary>
		/// AmplitudeLineStyle.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLineStyle. This is a dependency property.")]
		public LineStyle AmplitudeLineStyle
		{
			get
			{
				return (LineStyle)this.GetValue(ConfigurePolar.AmplitudeLineStyleProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLineStyleProperty,value);
			}
		}
        /// <summary>
        /// LineStyle is a reference type, so the field takes the very object held by the property,
        /// including null if null is assigned.
        /// </summary>
        internal static void OnAmplitudeLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            // The comparison is by reference. Assigning the same LineStyle instance again does
            // nothing, while a different instance with identical settings still replaces the field
            // and calls mtvhe.
            if (e.NewValue != e.OldValue)
            {
                // The replaced LineStyle is not disposed here. Only the one held in the field at
                // Dispose time is released by this class.
                polar.m_AmplitudeLineStyle = (LineStyle)e.NewValue;
                polar.mtvhe(0u, null);
            }
        }

		/// <summary>
		/// AngleLineStyle.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLineStyle. This is a dependency property.")]
		public LineStyle AngleLineStyle
		{
			get
			{
				return (LineStyle)this.GetValue(ConfigurePolar.AngleLineStyleProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLineStyleProperty,value);
			}
		}
        /// <summary>
        /// Same reference-compare-and-store steps as OnAmplitudeLineStyleChanged, applied to
        /// m_AngleLineStyle.
        /// </summary>
        internal static void OnAngleLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                polar.m_AngleLineStyle = (LineStyle)e.NewValue;
                polar.mtvhe(0u, null);
            }
        }

		/// <summary>
		/// AmplitudeLabelBackground.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLabelBackground. This is a dependency property.")]
		public Color AmplitudeLabelBackground
		{
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AmplitudeLabelBackgroundProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLabelBackgroundProperty,value);
			}
		}
        /// <summary>
        /// Worked example: setting AmplitudeLabelBackground = Colors.Red stores Red in the
        /// property. This callback then converts it with jjkrh.mttis into
        /// m_AmplitudeLabelBackground and calls mtvhe(0u, null).
        /// </summary>
        internal static void OnAmplitudeLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The early return applies when the boxed NewValue and OldValue objects compare equal
            // with the object == operator. In that case neither the field write nor mtvhe happens.
            if (e.NewValue == e.OldValue) { return; }
            ConfigurePolar polar = (ConfigurePolar)d;
            Color color = (Color)e.NewValue;
            // The field keeps the ColorRD form produced by jjkrh.mttis, not the WPF Color.
            polar.m_AmplitudeLabelBackground = global::jjkrh.mttis(color);
            polar.mtvhe(0u, null);
        }

		/// <summary>
		/// AmplitudeLabelForeground.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLabelForeground. This is a dependency property.")]
		public Color AmplitudeLabelForeground
		{
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AmplitudeLabelForegroundProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLabelForegroundProperty,value);
			}
		}
        /// <summary>
        /// Same compare, convert with jjkrh.mttis, store and mtvhe steps, writing
        /// m_AmplitudeLabelForeground.
        /// </summary>
        internal static void OnAmplitudeLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) { return; }
            ConfigurePolar polar = (ConfigurePolar)d;
            Color color = (Color)e.NewValue;
            polar.m_AmplitudeLabelForeground = global::jjkrh.mttis(color);
            polar.mtvhe(0u, null);
        }

		/// <summary>
		/// AngleLabelBackground.
		/// This is a dependency property.
		/// </summary>
		[Description("AngleLabelBackground. This is a dependency property.")]
		public Color AngleLabelBackground
		{
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AngleLabelBackgroundProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLabelBackgroundProperty,value);
			}
		}
        /// <summary>
        /// Same steps as the other colour callbacks, except the conversion to ColorRD is an
        /// explicit cast instead of jjkrh.mttis.
        /// </summary>
        internal static void OnAngleLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) { return; }
            ConfigurePolar polar = (ConfigurePolar)d;
            // The unbox to Color must come first. The resulting Color is then cast to ColorRD.
            polar.m_AngleLabelBackground = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            polar.mtvhe(0u, null);
        }

		/// <summary>
		/// AngleLabelForeground.
		/// This is a dependency property.
		/// </summary>
		[Description("AngleLabelForeground. This is a dependency property.")]
		public Color AngleLabelForegroundVisible
		{
			// This property reads and writes AngleLabelForegroundProperty, so it is the public
			// accessor for the angle label foreground colour.
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AngleLabelForegroundProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLabelForegroundProperty,value);
			}
		}
        /// <summary>
        /// Converts the new colour with jjkrh.mttis into m_AngleLabelForeground, then calls
        /// mtvhe(0u, null).
        /// </summary>
        internal static void OnAngleLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) { return; }
            ConfigurePolar polar = (ConfigurePolar)d;
            Color color = (Color)e.NewValue;
            polar.m_AngleLabelForeground = global::jjkrh.mttis(color);
            polar.mtvhe(0u, null);
        }

		/// <summary>
		/// AngleLabelBorderColor.
		/// This is a dependency property.
		/// </summary>
		[Description("AngleLabelBorderColor. This is a dependency property.")]
		public Color AngleLabelBorderColor
		{
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AngleLabelBorderColorProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AngleLabelBorderColorProperty,value);
			}
		}
        /// <summary>
        /// Converts the new colour with jjkrh.mttis into m_AngleLabelBorderColor, then calls
        /// mtvhe(0u, null).
        /// </summary>
        internal static void OnAngleLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) { return; }
            ConfigurePolar polar = (ConfigurePolar)d;
            Color color = (Color)e.NewValue;
            polar.m_AngleLabelBorderColor = global::jjkrh.mttis(color);
            polar.mtvhe(0u, null);
        }

		/// <summary>
		/// AmplitudeLabelBorderColor.
		/// This is a dependency property.
		/// </summary>
		[Description("AmplitudeLabelBorderColor. This is a dependency property.")]
		public Color AmplitudeLabelBorderColor
		{
			get
			{
				return (Color)this.GetValue(ConfigurePolar.AmplitudeLabelBorderColorProperty);
			}
			set
			{
				this.SetValue(ConfigurePolar.AmplitudeLabelBorderColorProperty,value);
			}
		}
        /// <summary>
        /// Unlike the other colour callbacks, this one has no equality check. Every callback run
        /// writes m_AmplitudeLabelBorderColor and calls mtvhe(0u, null).
        /// </summary>
        internal static void OnAmplitudeLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar polar = (ConfigurePolar)d;
            // The unbox assumes NewValue is a Color, which holds because the property is
            // registered with the Color type.
            Color color = (Color)e.NewValue;
            polar.m_AmplitudeLabelBorderColor = global::jjkrh.mttis(color);
            polar.mtvhe(0u, null);
        }

        #endregion

        #region DependencyProperties

        /// <summary>AngleLabelVisible. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLabelVisible", true, new PropertyChangedCallback(ConfigurePolar.OnAngleLabelVisibleChanged), null, null);
        /// <summary>AmplitudeLabelVisible. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLabelVisible", true, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLabelVisibleChanged), null, null);
        /// <summary>AngleLineVisible. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLineVisible", true, new PropertyChangedCallback(ConfigurePolar.OnAngleLineVisibleChanged), null, null);
        /// <summary>AmplitudeLineVisible. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLineVisible", true, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLineVisibleChanged), null, null);
        /// <summary>AngleLabelUseSeriesColor. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLabelUseSeriesColor", true, new PropertyChangedCallback(ConfigurePolar.OnAngleLabelUseSeriesColorChanged), null, null);
        /// <summary>AmplitudeLabelUseSeriesColor. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLabelUseSeriesColor", false, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLabelUseSeriesColorChanged), null, null);
        /// <summary>AmplitudeLineStyle. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigurePolar>("AmplitudeLineStyle", null, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLineStyleChanged), null, null);
        /// <summary>AngleLineStyle. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigurePolar>("AngleLineStyle", null, new PropertyChangedCallback(ConfigurePolar.OnAngleLineStyleChanged), null, null);
        /// <summary>AmplitudeLabelBackground. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelBackground", Colors.Black, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLabelBackgroundChanged), null, null);
        /// <summary>AmplitudeLabelForeground. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelForeground", Colors.Yellow, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLabelForegroundChanged), null, null);
        /// <summary>AngleLabelBackground. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelBackground", Colors.Black, new PropertyChangedCallback(ConfigurePolar.OnAngleLabelBackgroundChanged), null, null);
        /// <summary>AngleLabelForeground. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelForeground", Colors.Yellow, new PropertyChangedCallback(ConfigurePolar.OnAngleLabelForegroundChanged), null, null);
        /// <summary>AngleLabelBorderColor. This is a dependency property.</summary>
        public static readonly DependencyProperty AngleLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelBorderColor", Colors.White, new PropertyChangedCallback(ConfigurePolar.OnAngleLabelBorderColorChanged), null, null);
        /// <summary>AmplitudeLabelBorderColor. This is a dependency property.</summary>
        public static readonly DependencyProperty AmplitudeLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelBorderColor", Colors.White, new PropertyChangedCallback(ConfigurePolar.OnAmplitudeLabelBorderColorChanged), null, null);

        #endregion

        /// <summary>
        /// The bool fields are internal mirrors of the six flag properties. They are written by
        /// InitializeDefaults and by the change callbacks, and read back only in
        /// SyncPropertiesFromFields.
        /// </summary>
        internal bool m_bAngleLabelVisible;
        internal bool m_bAmplitudeLabelVisible;
        internal bool m_bAngleLineVisible;
        internal bool m_bAmplitudeLineVisible;
        internal bool m_bAngleLabelUseSeriesColor;
        internal bool m_bAmplitudeLabelUseSeriesColor;

        /// <summary>
        /// These hold the same LineStyle references as the two style properties. Dispose disposes
        /// and nulls them, so they may be null afterwards.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;
        /// <summary>
        /// These hold ColorRD copies of the six colour properties, in the form produced by
        /// jjkrh.mttis or by a cast. SyncPropertiesFromFields turns them back into Color with
        /// jjkrh.mttmc.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.ColorRD m_AmplitudeLabelBackground;
        internal ElvaRo.RenderingDefinitions.ColorRD m_AmplitudeLabelForeground;
        internal ElvaRo.RenderingDefinitions.ColorRD m_AngleLabelBackground;
        internal ElvaRo.RenderingDefinitions.ColorRD m_AngleLabelForeground;
        internal ElvaRo.RenderingDefinitions.ColorRD m_AngleLabelBorderColor;
        internal ElvaRo.RenderingDefinitions.ColorRD m_AmplitudeLabelBorderColor;
    }
}
