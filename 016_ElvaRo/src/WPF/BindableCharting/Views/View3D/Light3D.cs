using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	/// <summary>
	/// Light in 3D.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter)), Description("Light in 3D."), Serializable]
	public class Light3D : ChartNode
	{	
		/// <summary>
		/// Constructor.
		/// </summary>
		public Light3D() : this(null)
		{			
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public Light3D(IChartNode owner) : base(owner)
		{
			m_bIsCreatedByUserCode = true;
			Construct();
		}

		internal Light3D(IChartNode owner, bool constructorCreated) : base(owner)
		{			
			m_bIsCreatedByContructor = constructorCreated;
			Construct();
		}

		/// <summary>
		/// Builds the default target and location points and mirrors the engine colours into the UI
		/// fields before pushing them to the properties. Each field already holds the value being
		/// pushed, so the changed callbacks return early and construction never redraws the chart.
		/// </summary>
		private void Construct()
		{
			CreateTarget();
			CreateLocation();
			m_ambientColorUI = m_ambientColor.ToPlatColor();
			m_diffuseColorUI = m_diffuseColor.ToPlatColor();
			m_specularColorUI = m_specularColor.ToPlatColor();

			// SetCurrentValue replaces the registered defaults with the colours derived from the
			// engine fields and leaves any binding in place. Afterwards the properties and the
			// fields agree, which the callbacks' equality checks rely on.
			SetCurrentValue(AmbientColorProperty, m_ambientColorUI);
			SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
			SetCurrentValue(SpecularColorProperty, m_specularColorUI);
		}

		/// <summary>
		/// Set only by the internal constructor, from its argument. m_bIsCreatedByUserCode is set
		/// only by the public constructors, and ClonePrivates copies both flags.
		/// </summary>
		internal bool m_bIsCreatedByContructor = false;
		internal bool m_bIsCreatedByUserCode = false;

		/// <summary>
		/// Disposes object resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned points are disposed only on an explicit dispose. The references are cleared on
			// both paths before the base class runs.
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
		/// Replaces the target with a new point at the origin, owned by this light. The field is
		/// set before the property, so TargetChanged sees the same point and returns without
		/// redrawing.
		/// </summary>
		private void CreateTarget()
		{
			if (m_target != null)
			{				
				m_target.Dispose();
			}
			m_target = new PointDoubleXYZ(this, 0, 0, 0);
			SetCurrentValue(TargetProperty, m_target);
		}
		/// <summary>
		/// Same as CreateTarget, using the default location (-30, 50, -100).
		/// </summary>
		private void CreateLocation()
		{
			if (m_location != null)
			{				
				m_location.Dispose();
			}
			m_location = new PointDoubleXYZ(this, -30, 50, -100);
			SetCurrentValue(LocationProperty, m_location);
		}

		// ACCESSORS
		private void SetTarget(PointDoubleXYZ value)
		{
			// This light owns its point, so the previous one is disposed unless the same point is
			// set again.
			if (m_target != null && m_target != value)
			{
				m_target.Dispose();
			}
			m_target = value;
			// A point with any NaN coordinate is refused with an ArgumentException. Infinite
			// coordinates are not checked.
			if(value != null && (Double.IsNaN(value.X) || Double.IsNaN(value.Y) || Double.IsNaN(value.Z)))
			{
				throw new ArgumentException("Invalid point defined as light target.");
			}
			// A null target is never kept: a fresh origin point replaces it and is pushed back
			// into the Target property. Otherwise the given point is re-owned by this light.
			if (m_target != null)
			{
				m_target.SetSubNodeOwners(this);
			}
			else
			{
				CreateTarget();
			}
		}

		private void SetLocation(PointDoubleXYZ value)
		{
			// Works like SetTarget, except that there is no NaN check. A null location becomes the
			// default point.
			if (m_location != null && m_location != value)
			{
				m_location.Dispose();
			}
			m_location = value;
            if (m_location != null)
            {
                m_location.SetSubNodeOwners(this);
            }
            else
            {
                CreateLocation();
            }
		}

		/// <summary>
		/// Reports whether the base or either point changed owner. The non-short-circuit |= makes
		/// every point get re-owned even after an earlier call has already reported a change.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
		 	bool subNodesUpdated = base.SetSubNodeOwners(ownerNode);
            if (m_target != null)
            {
                subNodesUpdated |= m_target.SetSubNodeOwners(this);
            }
            if (m_location != null)
            {
                subNodesUpdated |= m_location.SetSubNodeOwners(this);
            }
		    return subNodesUpdated;
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The engine colours are not serialized, so they are rebuilt here from the serialized
			// UI colours. The UI fields are the saved state.
			m_ambientColor = m_ambientColorUI.ToColorRD();
			m_diffuseColor = m_diffuseColorUI.ToColorRD();
			m_specularColor = m_specularColorUI.ToColorRD();
		}

		/// <summary>
		/// For serialization.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region DEPENDENCY PROPERTIES
		//DEPENDENCY PROPERTIES

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void EnabledChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			bool val = ((bool)e.NewValue);
			// Every callback returns early when its field already holds the new value. Values
			// pushed by Construct, values pushed by CreateTarget, and re-sets to the same value
			// therefore cause no redraw.
			if (((Light3D)d).m_bEnabled == val)
			{
				return;
			}
			((Light3D)d).m_bEnabled = val;
			((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void TypeChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			LightType val = (LightType)e.NewValue;
			if (((Light3D)d).m_type == val)
			{
				return;
			}
			((Light3D)d).m_type = val;
			((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void AmbientColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			Color val = (Color)e.NewValue;
            if (((Light3D)d).m_ambientColorUI == val)
            {
                return;
            }
            ChartTools.SetColor(ref ((Light3D)d).m_ambientColorUI, val, ref ((Light3D)d).m_ambientColor);
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void DiffuseColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			Color val = (Color)e.NewValue;
            if (((Light3D)d).m_diffuseColorUI == val)
            {
                return;
            }
            ChartTools.SetColor(ref ((Light3D)d).m_diffuseColorUI, val, ref ((Light3D)d).m_diffuseColor);
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void SpecularColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			Color val = (Color)e.NewValue;
            if (((Light3D)d).m_specularColorUI == val)
            {
                return;
            }
            ChartTools.SetColor(ref ((Light3D)d).m_specularColorUI, val, ref ((Light3D)d).m_specularColor);
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void TargetChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var val = (PointDoubleXYZ)e.NewValue;
			// This guard stops the re-entry from CreateTarget: when a null target is replaced,
			// SetCurrentValue calls back here with the new point already stored.
			if (((Light3D)d).m_target == val)
			{
				return;
			}
            ((Light3D)d).SetTarget(val);
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void LocationChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var val = (PointDoubleXYZ)e.NewValue;
			// Stops the re-entry from CreateLocation when a null location is replaced.
			if (((Light3D)d).m_location == val)
			{
				return;
			}
            ((Light3D)d).SetLocation(val);
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void LocationFromCameraChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			bool val = (bool)e.NewValue;
			if (((Light3D)d).m_bLocationFromCamera == val)
			{
				return;
			}
			((Light3D)d).m_bLocationFromCamera = val;
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void AttenuationConstantChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			double val = (double)e.NewValue;
			if (((Light3D)d).m_dAttn0 == val)
			{
				return;
			}
			((Light3D)d).m_dAttn0 = val;
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void AttenuationLinearChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			double val = (double)e.NewValue;
			if (((Light3D)d).m_dAttn1 == val)
			{
				return;
			}
			((Light3D)d).m_dAttn1 = val;
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void AttenuationQuadraticChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			double val = (double)e.NewValue;
			if (((Light3D)d).m_dAttn2 == val)
			{
				return;
			}
			((Light3D)d).m_dAttn2 = val;
            ((Light3D)d).InvalidateChart();
		}

		/// <summary>
		/// Coerce attenuation value.
		/// </summary>
		internal static object CoerceAttenuation(DependencyObject d, object value)
		{
			// Clamps each attenuation factor to 0..1; for example -0.2 becomes 0 and 1.5 becomes
			// 1. NaN fails both comparisons and passes through unchanged.
			var val = (double)value;
			if (val < 0)
			{
				val = 0;
			}
			else if (val > 1)
			{
				val = 1;
			}
			return val;
		}
		#endregion

		#region Declarations

		/// <summary>
		/// DEPENDENCY PROPERTY: Switch the light on/off.
		/// </summary>
	    public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof (bool), typeof (Light3D), new PropertyMetadata(true, EnabledChanged));

		/// <summary>
		/// DEPENDENCY PROPERTY: Type of light.
		/// </summary>
	    public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof (LightType), typeof (Light3D), new PropertyMetadata(LightType.PointOfLight, TypeChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Ambient color of light.
		/// </summary>
	    public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof (Color), typeof (Light3D), new PropertyMetadata(Colors.Black, AmbientColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Diffuse color of light.
		/// </summary>
	    public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register("DiffuseColor", typeof (Color), typeof (Light3D), new PropertyMetadata(Colors.LightGray, DiffuseColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Specular color of light.
		/// </summary>
	    public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof (Color), typeof (Light3D), new PropertyMetadata(Colors.Gray, SpecularColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Target of light.
		/// </summary>
	    public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof (PointDoubleXYZ), typeof (Light3D), new PropertyMetadata(null, TargetChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Location of light.
		/// </summary>
	    public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof (PointDoubleXYZ), typeof (Light3D), new PropertyMetadata(null, LocationChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: The location of the light is equal to the location of the camera.
		/// </summary>
	    public static readonly DependencyProperty LocationFromCameraProperty = DependencyProperty.Register("LocationFromCamera", typeof (bool), typeof (Light3D), new PropertyMetadata(true, LocationFromCameraChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Attenuation constant factor.
		/// </summary>
	    public static readonly DependencyProperty AttenuationConstantProperty = RegisterDependencyProperty<double, Light3D>("AttenuationConstant", 0.5, AttenuationConstantChanged, CoerceAttenuation);
		/// <summary>
		/// DEPENDENCY PROPERTY: Attenuation linear factor.
		/// </summary>
	    public static readonly DependencyProperty AttenuationLinearProperty = RegisterDependencyProperty<double, Light3D>("AttenuationLinear", 0.1, AttenuationLinearChanged, CoerceAttenuation);
		/// <summary>
		/// DEPENDENCY PROPERTY: Attenuation quadratic factor.
		/// </summary>
	    public static readonly DependencyProperty AttenuationQuadraticProperty = RegisterDependencyProperty<double, Light3D>("AttenuationQuadratic", 0.05, AttenuationQuadraticChanged, CoerceAttenuation);
		#endregion

		#region Variables

		/// <summary>
		/// Is light enabled? Default is true.
		/// </summary>
	    internal bool m_bEnabled = true;
		
		/// <summary>
		/// Type of the light. Default is PointOfLight.
		/// </summary>
	    internal LightType m_type = LightType.PointOfLight;
        /// <summary>
        /// The engine colours are not serialized, and OnDeserialized rebuilds them from the UI
        /// colours. Their defaults differ from the registered property defaults (white against
        /// light grey and grey), and Construct reconciles the two.
        /// </summary>
        [NonSerialized]
		internal ColorRD m_ambientColor = ColorRD.Black;
		internal System.Windows.Media.Color m_ambientColorUI;
		[NonSerialized]
		internal ColorRD m_diffuseColor = ColorRD.White;
		internal System.Windows.Media.Color m_diffuseColorUI;
		[NonSerialized]
		internal ColorRD m_specularColor = ColorRD.White;
		internal System.Windows.Media.Color m_specularColorUI;

		/// <summary>
		/// Angle of spot light cone.
		/// </summary>
	    internal double m_dSpotlightConeAngle = 45;

		/// <summary>
		/// Inner cone distribution.
		/// </summary>
	    internal double m_dSpotlightDistribution = 50;

		/// <summary>
		/// Is location from source (camera) such as 3D uniform or custom.
		/// </summary>
	    internal bool m_bLocationFromCamera = true;

		/// <summary>
		/// Target point of light. Default is 0.0f, 0.0f, 0.0f.
		/// </summary>
	    internal PointDoubleXYZ m_target;
		
		/// <summary>
		/// Location point of light. Default is -30, 50, -100.
		/// </summary>
	    internal PointDoubleXYZ m_location;

		/// <summary>
		/// Attenuation factors: constant, linear and quadratic.
		/// </summary>
	    internal double m_dAttn0 = 0.5;
	    /// <summary>
	    /// These defaults match the registered property defaults. A changed callback runs only when
	    /// the property value changes, so a field that differed from its property default would
	    /// stay out of step until the property was set to another value.
	    /// </summary>
	    internal double m_dAttn1 = 0.1;
	    internal double m_dAttn2 = 0.05;

	    #endregion

		#region PROPERTIES
		//PROPERTIES

		/// <summary>
		/// Switch light on or off.
		/// </summary>
        [Description("Gets or sets if the light is switched on. This is a dependency property.")]
	    public bool Enabled
	    {
		    set { SetValue(EnabledProperty, value); }
		    get { return (bool)GetValue(EnabledProperty); }
	    }

		/// <summary>
		/// Type of light.
		/// </summary>
        [Description("Gets or sets palette coloring type. This is a dependency property.")]
		public LightType Type
	    {
		    set { SetValue(TypeProperty, value); }
		    get { return (LightType)GetValue(TypeProperty); }
	    }

		/// <summary>
		/// Ambient color.
		/// </summary>
        [Description("Gets or sets ambient color of the light. This is a dependency property.")]
		public Color AmbientColor
	    {
		    set { SetValue(AmbientColorProperty, value); }
		    get { return (Color)GetValue(AmbientColorProperty); }
	    }

		/// <summary>
		/// Diffuse color.
		/// </summary>
        [Description("Gets or sets diffuse color of the light. This is a dependency property.")]
		public Color DiffuseColor
	    {
		    set { SetValue(DiffuseColorProperty, value); }
		    get { return (Color)GetValue(DiffuseColorProperty); }
	    }

		/// <summary>
		/// Specular color.
		/// </summary>
        [Description("Gets or sets specular color of the light. This is a dependency property.")]
		public Color SpecularColor
	    {
		    set { SetValue(SpecularColorProperty, value); }
		    get { return (Color)GetValue(SpecularColorProperty); }
	    }

		/// <summary>
		/// Target coordinates.
		/// </summary>
        [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
		public PointDoubleXYZ Target
	    {
		    // Setting null makes the getter return a new origin point. A point with a NaN
		    // coordinate throws.
		    set { SetValue(TargetProperty, value); }
		    get { return (PointDoubleXYZ)GetValue(TargetProperty); }
	    }

		/// <summary>
		/// Location of light.
		/// </summary>
        [Description("Light location.")]
		public PointDoubleXYZ Location
	    {
		    set { SetValue(LocationProperty, value); }
		    get { return (PointDoubleXYZ)GetValue(LocationProperty); }
	    }

		/// <summary>
		/// Is ligh atached to view camera so that the light is as seen as from the camera.
		/// </summary>
        [Description("Use the view camera location as the location of the light.")]
		public bool LocationFromCamera
	    {
		    set { SetValue(LocationFromCameraProperty, value); }
		    get { return (bool)GetValue(LocationFromCameraProperty); }
	    }

		/// <summary>
		/// Attenuation constinal factor.
		/// </summary>
        [Description("Lighting attenuation, constant.")]
		public double AttenuationConstant
	    {
		    // Values outside 0..1 are clamped by CoerceAttenuation, as are the linear and
		    // quadratic factors.
		    set { SetValue(AttenuationConstantProperty, value); }
		    get { return (double)GetValue(AttenuationConstantProperty); }
	    }

		/// <summary>
		/// Attenuation linear factor.
		/// </summary>
        [Description("Lighting attenuation, linear factor.")]
		public double AttenuationLinear
	    {
		    set { SetValue(AttenuationLinearProperty, value); }
		    get { return (double)GetValue(AttenuationLinearProperty); }
	    }

		/// <summary>
        /// Attenuation quadratic factor.
		/// </summary>
        [Description("Lighting attenuation, quadratic factor.")]
		public double AttenuationQuadratic
	    {
		    set { SetValue(AttenuationQuadraticProperty, value); }
		    get { return (double)GetValue(AttenuationQuadraticProperty); }
	    }
		#endregion

		#region Interface implementations

		/// <summary>
		/// Clone light.
		/// </summary>
		/// <returns>Light.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// The clone starts from the public constructor, which marks it as user-created.
			// ClonePrivates then overwrites both flags from the source.
			return new Light3D();
		}

		/// <summary>
		/// Clone light.
		/// </summary>
		/// <param name="sourceFreezable">Source light.</param>
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			m_bIsCreatedByContructor = ((Light3D)(sourceFreezable)).m_bIsCreatedByContructor;
			m_bIsCreatedByUserCode = ((Light3D)(sourceFreezable)).m_bIsCreatedByUserCode;
		}
		#endregion
	}

	/// <summary>
	/// Collection of Light3D
	/// </summary>
	public class Light3DCollection : ChildObjectCollection<Light3D>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Light3DCollection() : base()
		{			
		}
	}
}
