/*
 * Describes a material for 3D objects. Its ambient, diffuse, emissive and specular colors and its
 * specular power are kept in three forms: dependency properties, serialized Color and double
 * fields, and a non-serialized RenderingEngineBase.xwbyz value with ColorRD members and a float
 * power. Property change handlers convert the new color and compare it with the stored one. If it
 * differs, an Apply method updates both copies and calls muegl, and the handler then calls mtvhe.
 * The internal Set methods update the fields and the property value without reaching muegl or
 * mtvhe, and OnDeserialized rebuilds m_material from the serialized fields.
 */
using ElvaRo.RenderingEngine;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	[Description("Material for 3D objects.")]
	[Serializable]
	public class Material3D : ChartNode
	{
		/// <summary>
		/// mtsqk holds ambient, mtsql diffuse, mttyy emissive, mtsqm specular and mttyz the
		/// specular power as a float.
		/// </summary>
		[NonSerialized]
		internal RenderingEngineBase.xwbyz m_material;

		/// <summary>
		/// These serialized fields are the source OnDeserialized uses to rebuild m_material.
		/// </summary>
		internal Color m_ambientColorUI;
		internal Color m_diffuseColorUI;
		internal Color m_emissiveColorUI;
		internal Color m_specularColorUI;
		internal double m_dSpecularPowerUI;

        // Dependency properties.

		public static readonly DependencyProperty AmbientColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(68571), typeof(Color), typeof(Material3D),
                new PropertyMetadata(Colors.Black, (d, e) => OnAmbientColorChanged((Material3D)d, e)));

        public static readonly DependencyProperty DiffuseColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(68141), typeof(Color), typeof(Material3D),
                new PropertyMetadata(Colors.LightGray, (d, e) => OnDiffuseColorChanged((Material3D)d, e)));

        public static readonly DependencyProperty EmissiveColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(68154), typeof(Color), typeof(Material3D),
                new PropertyMetadata(Colors.Black, (d, e) => OnEmissiveColorChanged((Material3D)d, e)));

        public static readonly DependencyProperty SpecularColorProperty =
                DependencyProperty.Register(jjkxj.mudtt(68098), typeof(Color), typeof(Material3D),
                new PropertyMetadata(Colors.Gray, (d, e) => OnSpecularColorChanged((Material3D)d, e)));

        public static readonly DependencyProperty SpecularPowerProperty =
                DependencyProperty.Register(jjkxj.mudtt(68112), typeof(double), typeof(Material3D),
                new PropertyMetadata(5.0, (d, e) => OnSpecularPowerChanged((Material3D)d, e)));

        /// <summary>
        /// Both constructors call InitializeMaterial; the parameterless one uses the base
        /// constructor without an owner.
        /// </summary>
        public Material3D(IChartNode owner) : base(owner) {
            InitializeMaterial();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public Material3D() {
            InitializeMaterial();
        }

		/// <summary>
		/// Sets the same defaults the properties register (Black, LightGray, Black, Gray and 5.0).
		/// Because they match, no SetCurrentValue is needed here.
		/// </summary>
		private void InitializeMaterial()
		{
			m_material.mtsqk = ColorRD.Black;
			m_ambientColorUI = jjkrh.mttmc(m_material.mtsqk);
            m_material.mtsql = ColorRD.LightGray;
            m_diffuseColorUI = jjkrh.mttmc(m_material.mtsql);

            m_material.mttyy = ColorRD.Black;
			m_emissiveColorUI = jjkrh.mttmc(m_material.mttyy);
            m_material.mtsqm = ColorRD.Gray;
            m_specularColorUI = jjkrh.mttmc(m_material.mtsqm);

            // Stored as a float in m_material and as a double in m_dSpecularPowerUI.
            m_material.mttyz = 5.0f;
			m_dSpecularPowerUI = m_material.mttyz;
		}

		/// <summary>
		/// Each Apply method stores the Color, converts it with jjkrh.mttis into the matching
		/// m_material member, then calls muegl with this as both node arguments.
		/// </summary>
		private void ApplyAmbientColor(Color val)
		{
			m_ambientColorUI = val;
			m_material.mtsqk = jjkrh.mttis(m_ambientColorUI);

			muegl(this, this, 0, String.Empty);
		}
        private void ApplyDiffuseColor(Color val)
        {
            m_diffuseColorUI = val;
            m_material.mtsql = jjkrh.mttis(m_diffuseColorUI);

            muegl(this, this, 0, String.Empty);
        }
        private void ApplyEmissiveColor(Color val)
		{
			m_emissiveColorUI = val;
			m_material.mttyy = jjkrh.mttis(m_emissiveColorUI);

			muegl(this, this, 0, String.Empty);
		}
        private void ApplySpecularColor(Color val)
        {
            m_specularColorUI = val;
            m_material.mtsqm = jjkrh.mttis(m_specularColorUI);

            muegl(this, this, 0, String.Empty);
        }

		/// <summary>
		/// The fields are set before SetCurrentValue, so OnSpecularPowerChanged finds the value
		/// equal and returns without mtvhe. The float copy can differ slightly from the double, for
		/// example 0.1.
		/// </summary>
		internal void SetSpecularPower(double value)
		{
			m_dSpecularPowerUI = value;
			m_material.mttyz = (float)m_dSpecularPowerUI;

            this.SetCurrentValue(SpecularPowerProperty, m_dSpecularPowerUI);
		}
		/// <summary>
		/// m_emissiveColorUI already holds the value when SetCurrentValue runs, so the handler
		/// returns early if the mttis and mttmc conversions give back the same Color.
		/// SetDiffuseColor and SetSpecularColor below work the same way.
		/// </summary>
		internal void SetEmissiveColor(Color value)
		{
			m_emissiveColorUI = value;
            this.SetCurrentValue(EmissiveColorProperty, m_emissiveColorUI);
			m_material.mttyy = jjkrh.mttis(value);
		}
        internal void SetDiffuseColor(Color value)
        {
            m_diffuseColorUI = value;
            this.SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
            m_material.mtsql = jjkrh.mttis(value);
        }
        internal void SetSpecularColor(Color value)
		{
			m_specularColorUI = value;
            this.SetCurrentValue(SpecularColorProperty, m_specularColorUI);
            m_material.mtsqm = jjkrh.mttis(value);
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			m_material = new RenderingEngineBase.xwbyz();
            m_material.mtsqk = jjkrh.mttis(m_ambientColorUI);
            m_material.mtsql = jjkrh.mttis(m_diffuseColorUI);
            m_material.mttyy = jjkrh.mttis(m_emissiveColorUI);
            m_material.mtsqm = jjkrh.mttis(m_specularColorUI);
            m_material.mttyz = (float)m_dSpecularPowerUI;
		}

		public override string ToString()
		{
			return "";
		}

        // Property Events handler METHODS.
        internal static void OnAmbientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Material3D value = (Material3D)d;
            // The comparison uses the Color rebuilt from ColorRD. A new value that converts to the
            // stored one is ignored, and the stored value is the converted one, not e.NewValue
            // itself.
            ColorRD val = jjkrh.mttis((Color)e.NewValue);
            if (value.m_ambientColorUI == jjkrh.mttmc(val)) { return; }
            value.ApplyAmbientColor((Color)val);
            value.mtvhe(0, null);
        }
        internal static void OnDiffuseColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Material3D value = (Material3D)d;
            ColorRD val = jjkrh.mttis((Color)e.NewValue);
            if (value.m_diffuseColorUI == jjkrh.mttmc(val)) { return; }
            value.ApplyDiffuseColor((Color)val);
            value.mtvhe(0, null);
        }
        internal static void OnEmissiveColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Material3D value = (Material3D)d; 
			ColorRD val = jjkrh.mttis((Color)e.NewValue);
            if (value.m_emissiveColorUI == jjkrh.mttmc(val)) { return; }
            value.ApplyEmissiveColor((Color)val);
            value.mtvhe(0, null);
        }
        internal static void OnSpecularColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Material3D value = (Material3D)d;
            ColorRD val = jjkrh.mttis((Color)e.NewValue);
            if (value.m_specularColorUI == jjkrh.mttmc(val)) { return; }
            value.ApplySpecularColor((Color)val);
            value.mtvhe(0, null);
        }

        /// <summary>
        /// Unlike the color handlers, this updates the fields directly and does not call muegl;
        /// only mtvhe runs.
        /// </summary>
        internal static void OnSpecularPowerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Material3D value = (Material3D)d; 
			double valueNew = (double)e.NewValue;

			if (value.m_dSpecularPowerUI == valueNew) { return; }
			value.m_dSpecularPowerUI = valueNew;
			value.m_material.mttyz = (float)value.m_dSpecularPowerUI;
			value.mtvhe(0, null);
		}
    
        #region Public API

        // Use dependency properties for all properties that need to contain references to other DependencyObject.
        // This ensures that such references become disconnected properly.

        /// <summary>
        /// Gets or sets ambient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets ambient color. This is a dependency property.")]
        public Color AmbientColor
        {
            get { return (Color)GetValue(AmbientColorProperty); }
            set { SetValue(AmbientColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets material main color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets material main color. This is a dependency property.")]
        public Color DiffuseColor
        {
            get { return (Color)GetValue(DiffuseColorProperty); }
            set { SetValue(DiffuseColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets emissive color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets emissive color. This is a dependency property.")]
        public Color EmissiveColor
        {
            get { return (Color)GetValue(EmissiveColorProperty); }
            set { SetValue(EmissiveColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets specular color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular color. This is a dependency property.")]
        public Color SpecularColor
        {
            get { return (Color)GetValue(SpecularColorProperty); }
            set { SetValue(SpecularColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets specular power. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular power. This is a dependency property.")]
        public double SpecularPower
        {
            get { return (double)GetValue(SpecularPowerProperty); }
            set { SetValue(SpecularPowerProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The new instance starts with InitializeMaterial defaults; ClonePrivates then takes
        /// m_material from the source.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Material3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            Material3D source = sourceFreezable as Material3D;
            m_material = source.m_material;
        }

        #endregion
    }
}
