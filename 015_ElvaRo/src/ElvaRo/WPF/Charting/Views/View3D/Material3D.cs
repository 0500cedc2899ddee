// Material3D: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/Material3D.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using TextSource = ElvaRo.WPF.Charting.Views.ViewBarChart.TextSource;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.TypeConverters;


namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Represents a view material properties.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Material for 3D objects.")]
    public class Material3D : ChartNode
    {

        [Description("Gets or sets ambient color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color AmbientColor
        {
            get { return (Color)GetValue(AmbientColorProperty); }
            set { SetValue(AmbientColorProperty, value); }
        }

        public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.Black, (target, e) =>
         {
             Material3D t = (target as Material3D);
             // The incoming colour is converted to ColorRD and back, so both the comparison and
             // the stored value use the colour in its rendering form. An equal result returns
             // without a redraw.
             ColorRD v = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((Color)e.NewValue);
             if (t.m_ambientColorUI == ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v)) return;                          
             t.SetAmbientColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v));
             //          Setter call of the property does not invalidate needed object => manual invalidate required
             t.InvalidateInt(InvalidateChartFlags.Default, null);
         }));
        
        /// <summary>
        /// Holds the rendering copy of every material value. It is not serialized and is rebuilt in
        /// OnDeserialized from the UI fields below.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.MaterialColors colors;
        [Description("Gets or sets material main color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color DiffuseColor
        {
            get { return (Color)GetValue(DiffuseColorProperty); }
            set { SetValue(DiffuseColorProperty, value); }
        }

        public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register("DiffuseColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.LightGray, (target, e) =>
              {
                  Material3D t = (target as Material3D);
                  ColorRD v = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((Color)e.NewValue);
                  if (t.m_diffuseColorUI == ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v)) return;                                   
                  t.SetDiffuseColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v));
                  t.InvalidateInt(InvalidateChartFlags.Default, null);
              }));
        

        [Description("Gets or sets emissive color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color EmissiveColor
        {
            get { return (Color)GetValue(EmissiveColorProperty); }
            set { SetValue(EmissiveColorProperty, value); }
        }

        public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register("EmissiveColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.Black, (target, e) =>
              {
                  Material3D t = (target as Material3D);
                  ColorRD v = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((Color)e.NewValue);
                  if (t.m_emissiveColorUI == ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v)) return;                  
                  t.SetEmissiveColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v));
                  t.InvalidateInt(InvalidateChartFlags.Default, null);
              }));

        [Description("Gets or sets specular color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get { return (Color)GetValue(SpecularColorProperty); }
            set { SetValue(SpecularColorProperty, value); }
        }

        public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof(Color), typeof(Material3D), new PropertyMetadata(Colors.Gray, (target, e) =>
              {
                  Material3D t = (target as Material3D);
                  ColorRD v = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((Color)e.NewValue);
                  if (t.m_specularColorUI == ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v)) return;
                  t.SetSpecularColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v));
                  t.InvalidateInt(InvalidateChartFlags.Default, null);
              }));

        [Description("Gets or sets specular power. This is a dependency property.")]
        [DefaultValue(typeof(double), "5")]
        public double SpecularPower
        {
            get { return (double)GetValue(SpecularPowerProperty); }
            set { SetValue(SpecularPowerProperty, value); }
        }

        public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register("SpecularPower", typeof(double), typeof(Material3D), new PropertyMetadata(5.0, (target, e) => 
              {
                  Material3D t = (target as Material3D);
                  double v = (double)e.NewValue;
                  if (t.m_dSpecularPowerUI == v) return;
                  t.m_dSpecularPowerUI = v;
                  // Specular power is kept twice: as a double for the property and as a float in
                  // colors for rendering.
                  t.colors.fSpecularPower = (float)t.m_dSpecularPowerUI;
                  t.InvalidateInt(InvalidateChartFlags.Default, null);
              }));

        internal Color m_ambientColorUI;
        internal Color m_diffuseColorUI;
        internal Color m_emissiveColorUI;
        internal Color m_specularColorUI;
        internal double m_dSpecularPowerUI;

        public Material3D(IChartNode owner) : base(owner)
        {
            InitElements();
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose
            base.Dispose(disposing);
        }

        public Material3D()
        {
            InitElements();
        }

        /// <summary>
        /// Each UI field is derived from the ColorRD value just set, so both start equal. Starting
        /// values are black ambient, light gray diffuse, black emissive, gray specular and power 5.
        /// </summary>
        private void InitElements()
        {
            colors.m_ARGBamb = ColorRD.Black;
            m_ambientColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors.m_ARGBamb);
            colors.m_ARGBdiff = ColorRD.LightGray;
            m_diffuseColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors.m_ARGBdiff);
            colors.m_ARGBemis = ColorRD.Black;
            m_emissiveColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors.m_ARGBemis);
            colors.m_ARGBspec = ColorRD.Gray;
            m_specularColorUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors.m_ARGBspec);
            colors.fSpecularPower = 5;
            m_dSpecularPowerUI = colors.fSpecularPower;            
        }

        /// <summary>
        /// These setters keep a UI field and its colors member in step. They are called only from
        /// the change callbacks, which invalidate afterwards.
        /// </summary>
        private void SetAmbientColor(Color v)
        {
            m_ambientColorUI = v;                        
            colors.m_ARGBamb = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ambientColorUI);            
        }
        private void SetDiffuseColor(Color v)
        {
            m_diffuseColorUI = v;
            colors.m_ARGBdiff = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_diffuseColorUI);
        }
        private void SetEmissiveColor(Color v)
        {
            m_emissiveColorUI = v;            
            colors.m_ARGBemis = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_emissiveColorUI);
        }
        private void SetSpecularColor(Color v)
        {
            m_specularColorUI = v;            
            colors.m_ARGBspec = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_specularColorUI);
        }

        #region SmartUI "dirty handlers"
        /// <summary>
        /// The field is set before SetCurrentValue, so the change callback finds the value
        /// unchanged and returns without requesting a redraw.
        /// </summary>
        internal void SetSpecularPowerUI(double d)
        {
            m_dSpecularPowerUI = d;
            colors.fSpecularPower = (float)m_dSpecularPowerUI;
            SetCurrentValue(SpecularPowerProperty, m_dSpecularPowerUI);
        }

        /// <summary>
        /// The UI field is updated before SetCurrentValue, so the change callback compares against
        /// the new colour. The colors member is then written directly.
        /// </summary>
        internal void SetEmissiveColorUI(Color v)
        {
            m_emissiveColorUI = v;
            SetCurrentValue(EmissiveColorProperty, m_emissiveColorUI);
            colors.m_ARGBemis = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v);
        }
        internal void SetDiffuseColorUI(Color v)
        {
            m_diffuseColorUI = v;
            SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
            colors.m_ARGBdiff = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v);
        }
        internal void SetSpecularColorUI(Color v)
        {
            m_specularColorUI = v;
            SetCurrentValue(SpecularColorProperty, m_specularColorUI);
            colors.m_ARGBspec = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(v);
        }
        #endregion


        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The colors value is created again here because serialization skipped it. Every
            // member is rebuilt from the serialized UI fields.
            colors = new RenderingEngineBase.MaterialColors();
            colors.m_ARGBamb = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ambientColorUI);
            colors.m_ARGBdiff = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_diffuseColorUI);
            colors.m_ARGBemis = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_emissiveColorUI);
            colors.m_ARGBspec = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_specularColorUI);
            colors.fSpecularPower = (float)m_dSpecularPowerUI;
        }
        
        #region Utils
        /// <summary>
        /// Returns a string that represents this Material3D instance.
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
            // The clone starts from the parameterless constructor's defaults. ClonePrivates then
            // takes the rendering values from the source.
            return new Material3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            Material3D src = sourceFreezable as Material3D;

            // This member is NonSerialized and not a dependency property, so Freezable cloning
            // does not carry it over. It is assigned here from the source.
            colors = src.colors;
        }
        #endregion
    }
}
