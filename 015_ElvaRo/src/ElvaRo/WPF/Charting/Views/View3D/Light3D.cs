using ElvaRo;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.TypeConverters;
using System.Drawing.Design;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Represents a light in 3D.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Light in 3D.")]
    public class Light3D : ChartNode
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.RenderingDefinitions.ColorRD m_colAmbientColor;
        internal global::ElvaRo.RenderingDefinitions.ColorRD m_colDiffuseColor;
        internal global::ElvaRo.RenderingDefinitions.ColorRD m_colSpecularColor;

        // light enabled true/false
        [Description("Gets or sets if the light is switched on. This is a dependency property.")]
        [DefaultValue( true )]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }
        
        /// <summary>
        /// Each change callback in this class copies the new value into its internal field and then
        /// asks the chart to redraw. If the field already holds that value, it returns first, so
        /// repeating a value or syncing from the constructor triggers no redraw.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(Light3D), new PropertyMetadata(true, (target,e) => 
              {
                Light3D t = (target as Light3D);
                bool v = (bool)e.NewValue;            
                if (t.m_bEnabled == v) return;
                t.m_bEnabled = v;
                t.SetProperty(0u, null);
              }));

        // light type directional/spot
        [Description("Gets or sets palette coloring type. This is a dependency property.")]
        [DefaultValue(LightType.PointOfLight)]
        public LightType Type
        {
            get { return (LightType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(LightType), typeof(Light3D), new PropertyMetadata(LightType.PointOfLight, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  LightType v = (LightType)e.NewValue;
                  if (t.m_type == v) return;
                  t.m_type = v;
                  t.SetProperty(0u, null);
              }));

        // amb color
        [Description("Gets or sets ambient color of the light. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color AmbientColor
        {
            get { return (Color)GetValue(AmbientColorProperty); }
            set { SetValue(AmbientColorProperty, value); }
        }

        public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.Black, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  Color v = (Color)e.NewValue;
                  if (t.m_ambientColorUI == v) return;
                  // SetColorUI takes both fields by reference, so the WPF colour and the ColorRD
                  // colour change together. The early-return test above only looks at the WPF
                  // colour.
                  ChartTools.SetColor(ref t.m_ambientColorUI,v,ref t.m_ARGBamb);            
                  t.SetProperty(0u, null); ;
              }));

        // diffuse color
        [Description("Gets or sets diffuse color of the light. This is a dependency property.")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color DiffuseColor
        {
            get { return (Color)GetValue(DiffuseColorProperty); }
            set { SetValue(DiffuseColorProperty, value); }
        }

        public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register("DiffuseColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.LightGray, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  Color v = (Color)e.NewValue;
                  if (t.m_diffuseColorUI == v) return;
                  ChartTools.SetColor(ref t.m_diffuseColorUI, v, ref t.m_ARGBdiff);            
                  t.SetProperty(0u, null);
              }));

        // specular color
        [Description("Gets or sets specular color of the light. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get { return (Color)GetValue(SpecularColorProperty); }
            set { SetValue(SpecularColorProperty, value); }
        }

        public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof(Color), typeof(Light3D), new PropertyMetadata(Colors.Gray, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  Color v = (Color)e.NewValue;
                  if (t.m_specularColorUI == v) return;
                  ChartTools.SetColor(ref t.m_specularColorUI, v, ref t.m_ARGBspec);
                  t.SetProperty(0u, null);
              }));

        // dir light target
        [Description("Target coordinates. Applies to Directional light and Spotlight types.")]
        public PointDoubleXYZ Target
        {
            get { return (PointDoubleXYZ)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(PointDoubleXYZ), typeof(Light3D), new PropertyMetadata(null, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  PointDoubleXYZ v = (PointDoubleXYZ)e.NewValue;
                  // InitTarget assigns m_target before calling SetCurrentValue. The callback it
                  // raises therefore sees the same instance and stops here, so the new point is
                  // neither disposed nor created again.
                  if (t.m_target == v) return;                  
                  t.TargetInt(v);
                  t.SetProperty(0u, null);
              }));

        // light location
        [Description("Light location.")]
        public PointDoubleXYZ Location
        {
            get { return (PointDoubleXYZ)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(PointDoubleXYZ), typeof(Light3D), new PropertyMetadata(null, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  PointDoubleXYZ v = (PointDoubleXYZ)e.NewValue;
                  // Same guard as Target. InitLocation assigns m_location first, so its own
                  // SetCurrentValue ends here.
                  if (t.m_location == v) return;                  
                  t.LocationInt(v);
                  t.SetProperty(0u, null);
              }));

        // location from camera
        [Description("Use the view camera location as the location of the light.")]
        [DefaultValue(true)]
        public bool LocationFromCamera
        {
            get { return (bool)GetValue(LocationFromCameraProperty); }
            set { SetValue(LocationFromCameraProperty, value); }
        }

        public static readonly DependencyProperty LocationFromCameraProperty = DependencyProperty.Register("LocationFromCamera", typeof(bool), typeof(Light3D), new PropertyMetadata(true, (target, e) =>
              {
                  Light3D t = (target as Light3D);
                  bool v = (bool)e.NewValue;
                  if (t.m_bLocationFromCamera == v) return;
                  t.m_bLocationFromCamera = v;
                  t.SetProperty(0u, null);
              }));

        
        // point light attn0
        [Description("Lighting attenuation, constant.")]
        [DefaultValue(typeof(double), "0.5")]
        public double AttenuationConstant
        {
            get { return (double)GetValue(AttenuationConstantProperty); }
            set { SetValue(AttenuationConstantProperty, value); }
        }

        public static readonly DependencyProperty AttenuationConstantProperty = ChartNode.RegisterDependencyProperty<double,Light3D>("AttenuationConstant",
            0.5,
            (target, e) =>
            {
                Light3D t = (target as Light3D);
                double v = (double)e.NewValue;
                if (t.m_dAttn0 == v) return;                
                t.m_dAttn0 = v;
                t.SetProperty(0u, null);
            },
            ( (t, v) =>
                {
                    // Keeps the value within 0..1. For example, 1.7 becomes 1.0, -0.2 becomes 0.0
                    // and 0.35 passes unchanged. The linear and quadratic lambdas apply the same
                    // rule.
                    double vv = (double)v;
                    if (vv < 0.0)
                        vv = 0.0;
                    else if (vv > 1.0)
                        vv = 1.0;
                    return vv;
                }), null
          );

        // point light attn1
        [Description("Lighting attenuation, linear factor.")]
        [DefaultValue(typeof(double), "0.1")]
        public double AttenuationLinear
        {
            get { return (double)GetValue(AttenuationLinearProperty); }
            set { SetValue(AttenuationLinearProperty, value); }
        }

        public static readonly DependencyProperty AttenuationLinearProperty = ChartNode.RegisterDependencyProperty<double, Light3D>("AttenuationLinear",
            0.1,
            (target, e) =>
            {
                Light3D t = (target as Light3D);
                double v = (double)e.NewValue;
                if (t.m_dAttn1 == v) return;
                t.m_dAttn1 = v;
                t.SetProperty(0u, null);
            },
            ((t, v) =>
               {
                   double vv = (double)v;
                   if (vv < 0.0)
                       vv = 0.0;
                   else if (vv > 1.0)
                       vv = 1.0;
                   return vv;
               }), null
          );

        // point light attn2
        [Description("Lighting attenuation, quadratic factor.")]
        [DefaultValue(typeof(double), "0.05")]
        public double AttenuationQuadratic
        {
            get { return (double)GetValue(AttenuationQuadraticProperty); }
            set { SetValue(AttenuationQuadraticProperty, value); }
        }

        public static readonly DependencyProperty AttenuationQuadraticProperty = ChartNode.RegisterDependencyProperty<double, Light3D>("AttenuationQuadratic",
            0.05,
            (target, e) =>
            {
                Light3D t = (target as Light3D);
                double v = (double)e.NewValue;
                if (t.m_dAttn2 == v) return;                                
                t.m_dAttn2 = v;
                t.SetProperty(0u, null);
            },
            ((t, v) =>
               {
                   double vv = (double)v;
                   if (vv < 0.0)
                       vv = 0.0;
                   else if (vv > 1.0)
                       vv = 1.0;
                   return vv;
               }), null);

        /// <summary>
        /// Each constructor path sets one of these. The public constructors set the user-code flag,
        /// and the internal one takes the constructor flag from its argument. ClonePrivates copies
        /// both.
        /// </summary>
        internal bool m_bIsCreatedByContructor = false;
        internal bool m_bIsCreatedByUserCode = false;

        internal bool m_bEnabled = true;
        internal LightType m_type = LightType.PointOfLight;

        /// <summary>
        /// The ColorRD copies are not serialized. OnDeserialized rebuilds them from the serialized
        /// WPF colours below.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_ARGBamb = ColorRD.Black;
        [NonSerialized]
        internal ColorRD m_ARGBdiff = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_ARGBspec = ColorRD.White;
        internal Color m_ambientColorUI;
        internal Color m_diffuseColorUI;
        internal Color m_specularColorUI;

        internal double m_dSpotlightConeAngle = 45;
        internal double m_dSpotlightDistribution = 50;
        internal PointDoubleXYZ m_target;
        internal PointDoubleXYZ m_location;
        internal bool m_bLocationFromCamera = true;

        /// <summary>
        /// These start at the same numbers as the attenuation properties' metadata defaults, so the
        /// fields and the properties agree before any change.
        /// </summary>
        internal double m_dAttn0 = 0.5;
        internal double m_dAttn1 = 0.1;
        internal double m_dAttn2 = 0.05;

        /// <summary>
        /// Delegates to the owner overload with null, so a node created this way is also flagged as
        /// created by user code.
        /// </summary>
        public Light3D() : this(null) { }
        public Light3D(IChartNode owner) : base(owner)
        {
            m_bIsCreatedByUserCode = true;

            InitElements();
        }
        internal Light3D(IChartNode owner, bool bIsCreatedByConstructor) : base(owner)
        {
            m_bIsCreatedByContructor = bIsCreatedByConstructor;
            InitElements();
        }

        /// <summary>
        /// Target and Location are created before the colours. Each SetCurrentValue here writes a
        /// value the matching field already holds, so its change callback returns before requesting
        /// a redraw. The colour properties take the values derived from the ColorRD fields, not the
        /// metadata defaults.
        /// </summary>
        private void InitElements()
        {
            InitTarget();
            InitLocation();

            m_ambientColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ARGBamb);
            m_diffuseColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ARGBdiff);
            m_specularColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ARGBspec);
            SetCurrentValue(AmbientColorProperty, m_ambientColorUI);
            SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
            SetCurrentValue(SpecularColorProperty, m_specularColorUI);
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose
            if (disposing)
            {
                // The points are disposed only on the disposing path. The block below clears both
                // references on either path, so a later call finds null and disposes nothing a
                // second time.
                if (m_target != null)
                    m_target.Dispose();
                if (m_location != null)
                    m_location.Dispose();                
            }
            {
                m_target = null;
                m_location = null;
            }
            base.Dispose(disposing);
        }

        private void InitTarget()
        {
            if (m_target != null)
                m_target.Dispose();
            // The default target is the origin. This node is passed as the point's owner.
            m_target = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(TargetProperty, m_target);
        }

        private void InitLocation()
        {
            if (m_location != null)
                m_location.Dispose();
            // Default light position (-30, 50, -100), with the same owner as the target.
            m_location = new PointDoubleXYZ(this, -30, 50, -100);
            SetCurrentValue(LocationProperty, m_location);
        }
        /// <summary>
        /// The previous point is disposed only if it is a different instance, so assigning the same
        /// point again leaves it usable. A point with any NaN coordinate raises ArgumentException.
        /// A null value falls back to a new origin point through InitTarget.
        /// </summary>
        private void TargetInt(PointDoubleXYZ newValue)
        {
            if (m_target != null && m_target != newValue)
                m_target.Dispose();
            m_target = newValue;
            if (newValue != null && (Double.IsNaN(newValue.X) || Double.IsNaN(newValue.Y) || Double.IsNaN(newValue.Z)))
            {
                throw new ArgumentException(SR.GetString(SR.VALUE_SHOULD_BE_DOUBLE));
            }

            if (m_target != null)
            {
                m_target.SetNewParent(this);
            }
            else InitTarget();
        }
        /// <summary>
        /// Replaces the point by the same rule as TargetInt. A null value restores the default
        /// location through InitLocation.
        /// </summary>
        private void LocationInt(PointDoubleXYZ newValue)
        {
            if (m_location != null && m_location != newValue)
                m_location.Dispose();
            m_location = newValue;
            if (m_location != null)
            {
                m_location.SetNewParent(this);
            }
            else InitLocation();
        }
        

        /// <summary>
        /// Provides ChartNode update from parent nodes.
        /// </summary>        
        internal override bool SetNewParent(IChartNodeInt parentNode)
        {
            // Uses |= rather than || so both child points are always updated, even after an
            // earlier step has reported a change. The result is true if the base or either point
            // changed.
            bool updated = base.SetNewParent(parentNode);
            if (m_target != null)
                updated |= m_target.SetNewParent(this);
            if (m_location != null)
                updated |= m_location.SetNewParent(this);
            return updated;
        }


        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Runs after the serialized fields are restored. Without it, the NonSerialized ColorRD
            // fields would not reflect the saved colours.
            m_ARGBamb = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ambientColorUI);
            m_ARGBdiff = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_diffuseColorUI);
            m_ARGBspec = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_specularColorUI);
        }



        #region Utils
        /// <summary>
        /// Returns a string that represents this Light3D instance.
        /// </summary>
        /// <returns>Empty string</returns>
        public override string ToString()
        {
            string str = "";
            return str;
        }
        #endregion

        #region ClonePrivates

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"/> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // The clone is built with the public constructor, so it starts with the user-code flag
            // set. ClonePrivates then overwrites both flags from the source.
            return new Light3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Freezable cloning copies dependency property values only. Plain fields such as the
            // creation flags have to be copied here.
            base.ClonePrivates(sourceFreezable);
            Light3D src = sourceFreezable as Light3D;
            m_bIsCreatedByContructor = src.m_bIsCreatedByContructor;
            m_bIsCreatedByUserCode = src.m_bIsCreatedByUserCode;
        }
        #endregion
    }

    public class Light3DCollection : ChildObjectCollection<Light3D>
    {
        
     }
}
