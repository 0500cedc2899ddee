using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>
	/// Material for 3D objects.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter)), Description("Material for 3D objects."), Serializable]
	public class Material3D : ChartNode
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner of the object.</param>
		public Material3D(IChartNode owner) : base(owner)
		{			
			Construct();
		}
		/// <summary>
		/// Disposes object resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Material3D()
		{
			Construct();
		}
		/// <summary>
		/// Sets the engine material and its UI mirrors directly, without touching the dependency
		/// properties, so no changed callback runs and nothing is redrawn.
		/// </summary>
		private void Construct()
		{			
			m_material.m_ambientColor = ColorRD.Black;
			m_ambientColorUI = m_material.m_ambientColor.ToPlatColor();
			m_material.m_diffuseColor = ColorRD.LightGray;
			m_diffuseColorUI = m_material.m_diffuseColor.ToPlatColor();
			m_material.m_emissiveColor = ColorRD.Black;
			m_emissiveColorUI = m_material.m_emissiveColor.ToPlatColor();
			m_material.m_specularColor = ColorRD.Gray;
			m_specularColorUI = m_material.m_specularColor.ToPlatColor();

			// avoid system refresh									
			m_material.m_fSpecularPower = 5;
			m_dSpecularPowerUI = m_material.m_fSpecularPower;
		}

		/// <summary>
		/// The UI colour is stored first and the engine colour is derived from it, so both come
		/// from the same value.
		/// </summary>
		private void SetAmbientColor(Color value)
		{
			m_ambientColorUI = value;
			m_material.m_ambientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ambientColorUI);
		}
		private void SetDiffuseColor(Color value)
		{
			m_diffuseColorUI = value;
			m_material.m_diffuseColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_diffuseColorUI);
		}
		private void SetEmissiveColor(Color value)
		{
			m_emissiveColorUI = value;
			m_material.m_emissiveColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_emissiveColorUI);
		}
		private void SetSpecularColor(Color value)
		{
			m_specularColorUI = value;
			m_material.m_specularColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_specularColorUI);
		}

		/// <summary>
		/// Each ...WithoutRefresh method updates the UI field before calling SetCurrentValue. The
		/// changed callback then finds the field already equal and returns before SetProperty;
		/// assigning the field afterwards would redraw the chart. Any binding on the property stays
		/// in place.
		/// </summary>
		internal void SetSpecularPowerWithoutRefresh(double power)
		{
			m_dSpecularPowerUI = power;
			// The engine keeps the power as float, so precision beyond single precision is lost
			// there, while the UI double keeps the value as set.
			m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;
			SetCurrentValue(SpecularPowerProperty, m_dSpecularPowerUI);
		}
		internal void SetEmissiveColorWithoutRefresh(Color color)
		{
			m_emissiveColorUI = color;
			SetCurrentValue(EmissiveColorProperty, m_emissiveColorUI);
			// Only the UI copy has to come before SetCurrentValue, because the callback compares
			// that field alone.
			m_material.m_emissiveColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color);
		}
		internal void SetDiffuseColorWithoutRefresh(Color color)
		{
			m_diffuseColorUI = color;
			SetCurrentValue(DiffuseColorProperty, m_diffuseColorUI);
			m_material.m_diffuseColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color);
		}
		internal void SetSpecularColorWithoutRefresh(Color color)
		{
			m_specularColorUI = color;
			SetCurrentValue(SpecularColorProperty, m_specularColorUI);
			m_material.m_specularColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color);
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The material is not serialized, so a fresh one is built from the serialized UI
			// fields, with the specular power narrowed to float.
			m_material = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
			m_material.m_ambientColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_ambientColorUI);
			m_material.m_diffuseColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_diffuseColorUI);
			m_material.m_emissiveColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_emissiveColorUI);
			m_material.m_specularColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_specularColorUI);
			m_material.m_fSpecularPower = (float)m_dSpecularPowerUI;
		}

		/// <summary>
		/// For serialization.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#region CHANGED CALLBACKS
		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void AmbientColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// The comparison uses the colour after conversion to ColorRD and back, and the stored
			// colour is converted from ColorRD as well. A colour that matches after this round
			// trip returns before any redraw.
			var val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));
			if (((Material3D)d).m_ambientColorUI == ((ColorRD)val).ToPlatColor())
			{
				return;
			}
			((Material3D)d).SetAmbientColor((Color)val);
			((Material3D)d).SetProperty(0);
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void DiffuseColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));
			if (((Material3D)d).m_diffuseColorUI == ((ColorRD)val).ToPlatColor())
			{
				return;
			}
			((Material3D)d).SetDiffuseColor((Color)val);
			((Material3D)d).SetProperty(0);
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void EmissiveColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));
			if (((Material3D)d).m_emissiveColorUI == ((ColorRD)val).ToPlatColor())
			{
				return;
			}
			((Material3D)d).SetEmissiveColor((Color)val);
			((Material3D)d).SetProperty(0);
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void SpecularColorChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));
			if (((Material3D)d).m_specularColorUI == ((ColorRD)val).ToPlatColor())
			{
				return;
			}
			((Material3D)d).SetSpecularColor((Color)val);
			((Material3D)d).SetProperty(0);
		}

		/// <summary>
		/// Property changed callback.
		/// </summary>
		internal static void SpecularPowerChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// No coercion is registered for the power, so any double, including negative values,
			// reaches the material after narrowing to float.
			var val = (double)e.NewValue;
			if (((Material3D)d).m_dSpecularPowerUI == val)
			{
				return;
			}
			((Material3D)d).m_dSpecularPowerUI = val;
			((Material3D)d).m_material.m_fSpecularPower = (float)((Material3D)d).m_dSpecularPowerUI;
			((Material3D)d).SetProperty(0);
		}
		#endregion

		#region DEPENDENCY PROPERTIES
		//DEPENDENCY PROPERTIES
		
		/// <summary>
		/// DEPENDENCY PROPERTY: Ambient color.
		/// </summary>
	    public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof (Color), typeof (Material3D), new PropertyMetadata(Colors.Black, AmbientColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Material color.
		/// </summary>
	    public static readonly DependencyProperty DiffuseColorProperty = DependencyProperty.Register("DiffuseColor", typeof (Color), typeof (Material3D), new PropertyMetadata(Colors.LightGray, DiffuseColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Emissive color.
		/// </summary>
	    public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register("EmissiveColor", typeof (Color), typeof (Material3D), new PropertyMetadata(Colors.Black, EmissiveColorChanged));
		/// <summary>
		/// DEPENDENCY PROPERTY: Specular color.
		/// </summary>
	    public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof (Color), typeof (Material3D), new PropertyMetadata(Colors.Gray, SpecularColorChanged));
		/// <summary>
        /// DEPENDENCY PROPERTY: Specular power.
		/// </summary>
	    public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register("SpecularPower", typeof (double), typeof (Material3D), new PropertyMetadata(5.0, SpecularPowerChanged));
		#endregion

		#region PROPERTIES
		//PROPERTIES

		/// <summary>
		/// Ambient color.
		/// </summary>
        [Description("Gets or sets ambient color. This is a dependency property.")]
		public Color AmbientColor
	    {
		    set { SetValue(AmbientColorProperty, value); }
		    get { return (Color)GetValue(AmbientColorProperty); }
	    }

		/// <summary>
		/// Material color.
		/// </summary>
        [Description("Gets or sets material main color. This is a dependency property.")]
		public Color DiffuseColor
	    {
		    set { SetValue(DiffuseColorProperty, value); }
		    get { return (Color)GetValue(DiffuseColorProperty); }
	    }

		/// <summary>
		/// Emissive color.
		/// </summary>
        [Description("Gets or sets emissive color. This is a dependency property.")]
		public Color EmissiveColor
	    {
		    set { SetValue(EmissiveColorProperty, value); }
		    get { return (Color)GetValue(EmissiveColorProperty); }
	    }

		/// <summary>
		/// Specular color.
		/// </summary>
        [Description("Gets or sets specular color. This is a dependency property.")]
		public Color SpecularColor
	    {
		    set { SetValue(SpecularColorProperty, value); }
		    get { return (Color)GetValue(SpecularColorProperty); }
	    }

		/// <summary>
		/// Specular power.
		/// </summary>
        [Description("Gets or sets specular power. This is a dependency property.")]
		public double SpecularPower
	    {
		    set { SetValue(SpecularPowerProperty, value); }
		    get { return (double)GetValue(SpecularPowerProperty); }
	    }
		#endregion

		#region interface implementations

		/// <summary>
		/// Creates a copy without copying the dependency properties's local values or data bindings.
		/// </summary>
		/// <returns>An object duplicate.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new Material3D();
		}

		/// <summary>
		/// Copies the other source object to this one. Used for transparency of chart and view classes.
		/// </summary>
		/// <param name="sourceFreezable">Source Freezable object.</param>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			// The clone takes the source's material in place of the defaults its constructor set.
			// The UI fields are not copied here.
			m_material = ((Material3D)(sourceFreezable)).m_material;
		}
		#endregion
		//variables
		[NonSerialized]
		internal ElvaRo.RenderingEngine.RenderingEngineBase.Material m_material;
		/// <summary>
		/// The UI fields are the serialized state, and m_material is rebuilt from them on load.
		/// </summary>
		internal System.Windows.Media.Color m_ambientColorUI;
		internal System.Windows.Media.Color m_diffuseColorUI;
		internal System.Windows.Media.Color m_emissiveColorUI;
		internal System.Windows.Media.Color m_specularColorUI;
		internal double m_dSpecularPowerUI;
	}
}
