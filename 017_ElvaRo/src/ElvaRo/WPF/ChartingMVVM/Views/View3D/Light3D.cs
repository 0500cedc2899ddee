/*
 * Describes a 3D chart light. The light's settings are stored twice: once as dependency properties
 * and once as internal fields that are read directly. Each property change handler returns early
 * when the field already holds the new value. Otherwise it updates the field and calls mtvhe(0,
 * null). Colors are kept both as WPF Color, which is serialized, and as ColorRD, which is rebuilt
 * after deserialization. The target and location points are owned by the light: they are disposed
 * when replaced, and their owner is set through muegn.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    // 3D Light object. Has several predefined types.
	[Description("Light in 3D.")]
	[Serializable]
	public class Light3D : ChartNode
	{
		/// <summary>
		/// Set only by the internal constructor. ClonePrivates copies it, so a clone keeps the
		/// source's value.
		/// </summary>
		internal bool m_bIsCreatedByContructor;
		/// <summary>
		/// Set to true by both public constructors, including the one CreateInstanceCore uses.
		/// ClonePrivates then overwrites it with the source's value.
		/// </summary>
		internal bool m_bIsCreatedByUserCode;
		/// <summary>
		/// These two match the metadata defaults of EnabledProperty and TypeProperty, so a handler
		/// only fires once a value really differs.
		/// </summary>
		internal bool m_bEnabled = true;
		internal LightType m_type = LightType.PointOfLight;

		/// <summary>
		/// The ColorRD copies are not serialized; OnDeserialized rebuilds them from the matching
		/// Color fields below.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_ambientColor = ColorRD.Black;
		[NonSerialized]
		internal ColorRD m_diffuseColor = ColorRD.White;
		[NonSerialized]
		internal ColorRD m_specularColor = ColorRD.White;

		/// <summary>
		/// Serialized Color copies; each color change handler updates one of these together with
		/// its ColorRD twin.
		/// </summary>
		internal Color m_ambientColorUI;
		internal Color m_diffuseColorUI;
		internal Color m_specularColorUI;

		internal double m_dSpotlightConeAngle = 45;
		internal double m_dSpotlightDistribution = 50;
		/// <summary>
		/// Points owned by this light. SetTarget, SetLocation, the Reset methods and Dispose
		/// dispose the previous instance.
		/// </summary>
		internal PointDoubleXYZ m_target;
		internal PointDoubleXYZ m_location;
		internal bool m_bLocationFromCamera = true;

		/// <summary>
		/// Constant, linear and quadratic attenuation factors. Their defaults equal the registered
		/// property defaults, and values arriving through the properties are clamped to 0..1 by
		/// CoerceAttenuation.
		/// </summary>
		internal double m_dAttn0 = 0.5;
		internal double m_dAttn1 = 0.1;
		internal double m_dAttn2 = 0.05;

        // Dependency properties.

        public static readonly DependencyProperty EnabledProperty =
                DependencyProperty.Register(jjkxj.mudtt(41576), typeof(bool), typeof(Light3D),
                new PropertyMetadata(true, (d, e) => OnEnabledChanged((Light3D)d, e)));

        public static readonly DependencyProperty TypeProperty =
                DependencyProperty.Register(jjkxj.mudtt(41570), typeof(LightType), typeof(Light3D),
                new PropertyMetadata(LightType.PointOfLight, (d, e) => OnTypeChanged((Light3D)d, e)));

        public static readonly DependencyProperty AmbientColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(41575), typeof(Color), typeof(Light3D),
                new PropertyMetadata(Colors.Black, (d, e) => OnAmbientColorChanged((Light3D)d, e)));

        public static readonly DependencyProperty DiffuseColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(41588), typeof(Color), typeof(Light3D),
                new PropertyMetadata(Colors.LightGray, (d, e) => OnDiffuseColorChanged((Light3D)d, e)));

        public static readonly DependencyProperty SpecularColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(41537), typeof(Color), typeof(Light3D),
                new PropertyMetadata(Colors.Gray, (d, e) => OnSpecularColorChanged((Light3D)d, e)));

        /// <summary>
        /// The metadata default is null, but InitializeLight replaces it with a real point through
        /// ResetTarget; LocationProperty below works the same way through ResetLocation.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
                DependencyProperty.Register(jjkxj.mudtt(41567), typeof(PointDoubleXYZ), typeof(Light3D),
                new PropertyMetadata(null, (d, e) => OnTargetChanged((Light3D)d, e)));

        public static readonly DependencyProperty LocationProperty =
                DependencyProperty.Register(jjkxj.mudtt(41558), typeof(PointDoubleXYZ), typeof(Light3D),
                new PropertyMetadata(null, (d, e) => OnLocationChanged((Light3D)d, e)));

        public static readonly DependencyProperty LocationFromCameraProperty =
                DependencyProperty.Register(jjkxj.mudtt(41647), typeof(bool), typeof(Light3D),
                new PropertyMetadata(true, (d, e) => OnLocationFromCameraChanged((Light3D)d, e)));

        /// <summary>
        /// All three attenuation properties share CoerceAttenuation, so each value is clamped
        /// before its change handler sees it.
        /// </summary>
        public static readonly DependencyProperty AttenuationConstantProperty =
                ChartNode.RegisterDependencyProperty<double, Light3D>(jjkxj.mudtt(41650), 0.5, (d, e) => OnAttenuationConstantChanged(d, e), (d, dValue) => CoerceAttenuation(d, dValue), null);

        public static readonly DependencyProperty AttenuationLinearProperty =
                ChartNode.RegisterDependencyProperty<double, Light3D>(jjkxj.mudtt(41618), 0.1, (d, e) => OnAttenuationLinearChanged(d, e), (d, dValue) => CoerceAttenuation(d, dValue), null);

        public static readonly DependencyProperty AttenuationQuadraticProperty =
                ChartNode.RegisterDependencyProperty<double, Light3D>(jjkxj.mudtt(42273), 0.05, (d, e) => OnAttenuationQuadraticChanged(d, e), (d, dValue) => CoerceAttenuation(d, dValue), null);

        /// <summary>
        /// Passes a null owner to the owner constructor, so lights made by CreateInstanceCore also
        /// count as created by user code.
        /// </summary>
        public Light3D() : this(null) { }
        public Light3D(IChartNode owner) : base(owner)
		{
            m_bIsCreatedByUserCode = true;
			InitializeLight();
		}

		/// <summary>
		/// Leaves m_bIsCreatedByUserCode false and records the caller's flag instead.
		/// </summary>
		internal Light3D(IChartNode owner, bool isCreatedByContructor) : base(owner)
		{
			m_bIsCreatedByContructor = isCreatedByContructor;
			InitializeLight();
		}

		/// <summary>
		/// Removes the given node from the owner's m_listLights, but only when mtqxf is set and
		/// mtucu is a View3D or a ViewPie3D whose list exists. In any other case nothing happens.
		/// </summary>
		internal override void muegk(ChartNode node)
		{
			if (mtqxf && mtucu != null && mtucu is View3D && (mtucu as View3D).m_listLights != null)
			{
				(mtucu as View3D).m_listLights.Remove((Light3D)node);
			}
			if (mtqxf && mtucu != null && mtucu is ViewPie3D.ViewPie3D && (mtucu as ViewPie3D.ViewPie3D).m_listLights != null)
			{
				(mtucu as ViewPie3D.ViewPie3D).m_listLights.Remove((Light3D)node);
			}
		}

		/// <summary>
		/// Must run before any handler can fire. Each Color field is filled before its
		/// SetCurrentValue call, so the change handler finds the value equal and returns without
		/// calling mtvhe. The properties end up with the ColorRD initializer values converted by
		/// jjkrh.mttmc, not the metadata defaults.
		/// </summary>
		private void InitializeLight()
		{
			ResetTarget();
			ResetLocation();

			m_ambientColorUI = jjkrh.mttmc(m_ambientColor);
			m_diffuseColorUI = jjkrh.mttmc(m_diffuseColor);
			m_specularColorUI = jjkrh.mttmc(m_specularColor);

			this.SetCurrentValue(AmbientColorProperty, m_ambientColorUI);
			this.SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
			this.SetCurrentValue(SpecularColorProperty, m_specularColorUI);
		}

		/// <summary>
		/// The owned points are disposed only on the disposing path, but the fields are cleared on
		/// both paths before base.Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_target != null)
				{
					m_target.Dispose();
				}
				if (m_location != null)
				{
					m_location.Dispose();
				}
			}
			m_target = null;
			m_location = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// m_target is replaced before SetCurrentValue, so OnTargetChanged sees the same instance
		/// and returns at once. The new target is the origin (0, 0, 0).
		/// </summary>
		private void ResetTarget()
		{
			if (m_target != null)
			{
				m_target.Dispose();
			}
			m_target = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
			this.SetCurrentValue(TargetProperty, m_target);
		}

		/// <summary>
		/// Works like ResetTarget, with the default location (-30, 50, -100).
		/// </summary>
		private void ResetLocation()
		{
			if (m_location != null)
			{
				m_location.Dispose();
			}
			m_location = new PointDoubleXYZ(this, -30.0, 50.0, -100.0);
			this.SetCurrentValue(LocationProperty, m_location);
		}

		/// <summary>
		/// Disposes the old target unless the same instance is passed again. A point with a NaN in
		/// any coordinate raises ArgumentException. A null target falls back to ResetTarget. That
		/// pushes a new origin point into TargetProperty, and the nested OnTargetChanged then finds
		/// m_target equal and stops there.
		/// </summary>
		private void SetTarget(PointDoubleXYZ target)
		{
			if (m_target != null && m_target != target)
			{
				m_target.Dispose();
			}

			m_target = target;
			if (target != null && (double.IsNaN(target.X) || double.IsNaN(target.Y) || double.IsNaN(target.Z)))
			{
				throw new ArgumentException(jjkxj.mudtt(41865));
			}

			if (m_target != null)
			{
				m_target.muegn(this);
			}
			else
			{
				ResetTarget();
			}
		}

		/// <summary>
		/// Same replacement rules as SetTarget, without the NaN check. A null location is replaced
		/// by the default point through ResetLocation.
		/// </summary>
		private void SetLocation(PointDoubleXYZ location)
		{
			if (m_location != null && m_location != location)
			{
				m_location.Dispose();
			}

			m_location = location;
			if (m_location != null)
			{
				m_location.muegn(this);
			}
			else
			{
				ResetLocation();
			}
		}

		/// <summary>
		/// Calls the base first, then hands this light to both owned points as their owner. The
		/// results are ORed, so true comes back if any of the up to three calls returned true.
		/// </summary>
		internal override bool muegn(IChartNodeInt owner)
		{
			bool result = base.muegn(owner);

			if (m_target != null)
			{
				result |= m_target.muegn(this);
			}
			if (m_location != null)
			{
				result |= m_location.muegn(this);
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the non-serialized ColorRD fields from the serialized Color fields with
		/// jjkrh.mttis.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			m_ambientColor = jjkrh.mttis(m_ambientColorUI);
			m_diffuseColor = jjkrh.mttis(m_diffuseColorUI);
			m_specularColor = jjkrh.mttis(m_specularColorUI);
		}

		public override string ToString()
		{
			return "";
		}

		// Property Events handler METHODS.
		internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Like every handler below, this compares with the stored field first, so setting an
			// unchanged value does not call mtvhe.
			Light3D lightXX = (Light3D)d; 
			bool valueNew = (bool)e.NewValue;

			if (lightXX.m_bEnabled == valueNew) { return; }
			lightXX.m_bEnabled = valueNew;
			lightXX.mtvhe(0, null);
		}
		internal static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			LightType valueNew = (LightType)e.NewValue;

			if (lightXX.m_type == valueNew) { return; }
			lightXX.m_type = valueNew;
			lightXX.mtvhe(0, null);
		}
		internal static void OnAmbientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			Color valueNew = (Color)e.NewValue;

			if (lightXX.m_ambientColorUI == valueNew) { return; }
			// ChartTools.mtufp receives both the Color field and its ColorRD twin by reference, so
			// the two are updated in one call.
			ChartTools.mtufp(ref lightXX.m_ambientColorUI, valueNew, ref lightXX.m_ambientColor);
			lightXX.mtvhe(0, null);
		}
		internal static void OnDiffuseColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			Color valueNew = (Color)e.NewValue;

			if (lightXX.m_diffuseColorUI == valueNew) { return; }
			ChartTools.mtufp(ref lightXX.m_diffuseColorUI, valueNew, ref lightXX.m_diffuseColor);
			lightXX.mtvhe(0, null);
		}
		internal static void OnSpecularColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			Color valueNew = (Color)e.NewValue;

			if (lightXX.m_specularColorUI == valueNew) { return; }
			ChartTools.mtufp(ref lightXX.m_specularColorUI, valueNew, ref lightXX.m_specularColor);
			lightXX.mtvhe(0, null);
		}
		internal static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			PointDoubleXYZ valueNew = (PointDoubleXYZ)e.NewValue;

			// The value is compared by reference. Assigning the instance already held does
			// nothing.
			if (lightXX.m_target == valueNew) { return; }
			// SetTarget may throw on a NaN coordinate, in which case mtvhe is not called.
			lightXX.SetTarget(valueNew);
			lightXX.mtvhe(0, null);
		}
		internal static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			PointDoubleXYZ valueNew = (PointDoubleXYZ)e.NewValue;

			// A null new value ends in ResetLocation, whose nested change notification returns
			// early; this outer call then still runs mtvhe.
			if (lightXX.m_location == valueNew) { return; }
			lightXX.SetLocation(valueNew);
			lightXX.mtvhe(0, null);
		}
		internal static void OnLocationFromCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			bool valueNew = (bool)e.NewValue;

			if (lightXX.m_bLocationFromCamera == valueNew) { return; }
			lightXX.m_bLocationFromCamera = valueNew;
			lightXX.mtvhe(0, null);
		}
		internal static void OnAttenuationConstantChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			double valueNew = (double)e.NewValue;

			if (lightXX.m_dAttn0 == valueNew) { return; }
			lightXX.m_dAttn0 = valueNew;
			lightXX.mtvhe(0, null);
		}
		internal static void OnAttenuationLinearChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			double valueNew = (double)e.NewValue;

			if (lightXX.m_dAttn1 == valueNew) { return; }
			lightXX.m_dAttn1 = valueNew;
			lightXX.mtvhe(0, null);
		}
		internal static void OnAttenuationQuadraticChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Light3D lightXX = (Light3D)d; 
			double valueNew = (double)e.NewValue;

			if (lightXX.m_dAttn2 == valueNew) { return; }
			lightXX.m_dAttn2 = valueNew;
			lightXX.mtvhe(0, null);
		}
		/// <summary>
		/// Clamps to the range 0..1, for example -0.2 becomes 0 and 1.7 becomes 1. NaN fails both
		/// comparisons and is returned unchanged.
		/// </summary>
		internal static object CoerceAttenuation(DependencyObject d, object baseValue)
		{
			double val = (double)baseValue;
			if (val < 0) { val = 0; }
			else
			if (val > 1) { val = 1; }
			return val;
		}

        #region Public API

        // Use dependency properties for all properties that need to contain references to other DependencyObject.
        // This ensures that such references become disconnected properly.

        /// <summary>
        /// Gets or sets if the light is switched on. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the light is switched on. This is a dependency property.")]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets palette coloring type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets palette coloring type. This is a dependency property.")]
        public LightType Type
        {
            get { return (LightType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets ambient color of the light. This is a dependency property.
        /// </summary>
        [Description("Gets or sets ambient color of the light. This is a dependency property.")]
        public Color AmbientColor
        {
            get { return (Color)GetValue(AmbientColorProperty); }
            set { SetValue(AmbientColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets diffuse color of the light. This is a dependency property.
        /// </summary>
        [Description("Gets or sets diffuse color of the light. This is a dependency property.")]
        public Color DiffuseColor
        {
            get { return (Color)GetValue(DiffuseColorProperty); }
            set { SetValue(DiffuseColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets specular color of the light. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular color of the light. This is a dependency property.")]
        public Color SpecularColor
        {
            get { return (Color)GetValue(SpecularColorProperty); }
            set { SetValue(SpecularColorProperty, value); }
        }

        /// <summary>
        /// Target coordinates. Applies to Directional light and Spotlight types.
        /// </summary>
        [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
        public PointDoubleXYZ Target
        {
            // Returns the instance held in the property, which SetTarget has also stored in
            // m_target.
            get { return (PointDoubleXYZ)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Light location.
        /// </summary>
        [Description("Light location.")]
        public PointDoubleXYZ Location
        {
            get { return (PointDoubleXYZ)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// Use the view camera location as the location of the light.
        /// </summary>
        [Description("Use the view camera location as the location of the light.")]
        public bool LocationFromCamera
        {
            get { return (bool)GetValue(LocationFromCameraProperty); }
            set { SetValue(LocationFromCameraProperty, value); }
        }

        /// <summary>
        /// Lighting attenuation, constant.
        /// </summary>
        [Description("Lighting attenuation, constant.")]
        public double AttenuationConstant
        {
            // Reads the coerced value, so assigning 2.0 reads back as 1.0.
            get { return (double)GetValue(AttenuationConstantProperty); }
            set { SetValue(AttenuationConstantProperty, value); }
        }

        /// <summary>
        /// Lighting attenuation, linear factor.
        /// </summary>
        [Description("Lighting attenuation, linear factor.")]
        public double AttenuationLinear
        {
            get { return (double)GetValue(AttenuationLinearProperty); }
            set { SetValue(AttenuationLinearProperty, value); }
        }

        /// <summary>
        /// Lighting attenuation, quadratic factor.
        /// </summary>
        [Description("Lighting attenuation, quadratic factor.")]
        public double AttenuationQuadratic
        {
            get { return (double)GetValue(AttenuationQuadraticProperty); }
            set { SetValue(AttenuationQuadraticProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Produces a fresh light with default target, location and colors; ClonePrivates then
        /// copies the creation flags over it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Light3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            // Only the two creation flags are copied here; everything else comes from the base
            // clone.
            Light3D source = sourceFreezable as Light3D;
            m_bIsCreatedByContructor = source.m_bIsCreatedByContructor;
            m_bIsCreatedByUserCode = source.m_bIsCreatedByUserCode;
        }

        #endregion
    }

	/// <summary>
	/// Collection type for lights, adding nothing to ChildObjectCollection&lt;Light3D&gt;.
	/// </summary>
	public class Light3DCollection : ChildObjectCollection<Light3D>
	{
        public Light3DCollection() : base() { }
    }
}
