using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Windows.Controls;
using System.Security.Policy;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.Common;
using Colors = System.Windows.Media.Colors;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Material = ElvaRo.RenderingEngine.RenderingEngineBase.Material;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using Size = System.Drawing.Size;
using System.ComponentModel.Design;
using System.Windows.Media;


namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{
  /// <summary>
  /// Lighting material for the pie, with ambient, emissive and specular colours plus specular
  /// power; each change is copied into m_material and the chart is redrawn.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Material for 3D pie objects.")]
  public class MaterialPie3D : ChartNode
  {
    #region Private fields

    /// <summary>
    /// Specular power default is 5, the same value as the SpecularPower metadata default.
    /// </summary>
    private double m_power = 5;
    /// <summary>
    /// Not serialized; OnDeserialized rebuilds it from the stored colour fields and power.
    /// </summary>
    [NonSerialized]
    internal Material m_material;
    private ColorRD m_ambientColor;
    private ColorRD m_emissiveColor;
    private ColorRD m_specularColor;
    #endregion

    #region Construction and destruction

    /// <summary>
    /// Initializes a new instance of the MaterialPie3D class.
    /// </summary>
    public MaterialPie3D(IChartNode owner) : base(owner)
    {
      Construct();
    }

    /// <summary>
    /// Initializes a new instance of the MaterialPie3D class.
    /// </summary>
    public MaterialPie3D()
    {
      Construct();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
    #endregion

    #region public methods

    /// <summary>
    /// Constructs MaterialPie3D.
    /// </summary>
    private void Construct()
    {
      // Diffuse is always white here and no property exposes it.
      m_material.m_diffuseColor = ColorRD.White;
      m_ambientColor = ColorRD.Black;
      m_material.m_ambientColor = m_ambientColor;
      m_emissiveColor = ColorRD.Black;
      m_material.m_emissiveColor = m_emissiveColor;
      m_specularColor = ColorRD.LightGray;
      m_material.m_specularColor = m_specularColor;
      // The power is stored as double but the material takes a float, so a very large value loses
      // precision when cast.
      m_power = 5.0;
      m_material.m_fSpecularPower = (float)m_power;
      
      // These SetCurrentValue calls may trigger the changed callbacks; the fields are already set,
      // so the equality checks there return early.
      base.SetCurrentValue(AmbientColorProperty, m_ambientColor.ToPlatColor());
      base.SetCurrentValue(EmissiveColorProperty, m_emissiveColor.ToPlatColor());
      base.SetCurrentValue(SpecularColorProperty, m_specularColor.ToPlatColor());
      
      base.SetCurrentValue(SpecularPowerProperty, m_power);
    }

    private void SetAmbientColor(ColorRD value)
    {
      m_ambientColor = value;
      m_material.m_ambientColor = m_ambientColor;            
    }

    private void SetEmissiveColor(ColorRD value)
    {
      m_emissiveColor = value;
      m_material.m_emissiveColor = m_emissiveColor;             
    }

    private void SetSpecularColor(ColorRD value)
    {
      m_specularColor = value;
      m_material.m_specularColor = m_specularColor;            
    }

    /// <summary>
    /// After deserialization, the material is rebuilt from the stored colour fields and power, with
    /// diffuse set to white.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)  
    {
      m_material.m_diffuseColor = ColorRD.White;
      // Each material entry is copied from its stored field.
      m_material.m_ambientColor = m_ambientColor;
      m_material.m_emissiveColor = m_emissiveColor;
      m_material.m_specularColor = m_specularColor;
      m_material.m_fSpecularPower = (float)m_power;
    }

    #endregion

    public override string ToString()
    {
      return "";
    }
    #region Event Handlers

    /// <summary>
    /// Called when ambient color has been changed
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void AmbientColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MaterialPie3D source = (MaterialPie3D)d;
      ColorRD value = ((Color)e.NewValue).ToColorRD();
      // Returns early when the value is unchanged, so setting the same colour does not redraw the
      // chart.
      if (source.m_ambientColor == value)
      {
        return;
      }
      source.SetAmbientColor(value);
      // The chart is only redrawn after the material has been updated, so the next draw uses the
      // new colour.
      source.InvalidateChart();
    }

    /// <summary>
    /// Called when emissive color has been changed
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void EmissiveColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MaterialPie3D source = (MaterialPie3D)d;
      ColorRD value = ((Color)e.NewValue).ToColorRD();
      if (source.m_emissiveColor == value)
      {
        return;
      }
      source.SetEmissiveColor(value);
      source.InvalidateChart();
    }

    /// <summary>
    /// Called when specular color has been changed
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void SpecularColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MaterialPie3D source = (MaterialPie3D)d;
      ColorRD value = ((Color)e.NewValue).ToColorRD();
      if (source.m_specularColor == value)
      {
        return;
      }
      source.SetSpecularColor(value);
      source.InvalidateChart();
    }

    /// <summary>
    /// Called when specular power has been changed.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void SpecularPowerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MaterialPie3D source = (MaterialPie3D)d;
      double value = (double)e.NewValue;
      // Exact double comparison; any different value, however small the change, updates the
      // material and redraws.
      if (source.m_power == value)
      {
        return;
      }
      source.m_power = value;
      source.m_material.m_fSpecularPower = (float)source.m_power;
      source.InvalidateChart();
    }

    #endregion

    #region Public proerties

    #region AmbientColor
    /// <summary>
    /// The metadata default is LightGray, but Construct sets the current value to black, so a new
    /// instance reads black.
    /// </summary>
    public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof(Color), typeof(MaterialPie3D), new PropertyMetadata(Colors.LightGray, AmbientColorChanged));
    /// <summary>
    /// Gets or sets ambient color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets ambient color. This is a dependency property.")]
    public Color AmbientColor
    {
      get
      {
        return (Color)GetValue(AmbientColorProperty);
      }
      set
      {
        SetValue(AmbientColorProperty, value);
      }
    }

    #endregion

    #region EmissiveColor
    public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register("EmissiveColor", typeof(Color), typeof(MaterialPie3D), new PropertyMetadata(Colors.Black, EmissiveColorChanged));
    /// <summary>
    /// Gets or sets emissive color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets emissive color. This is a dependency property.")]
    public Color EmissiveColor
    {
      get
      {
        return (Color)GetValue(EmissiveColorProperty);
      }
      set
      {
        SetValue(EmissiveColorProperty, value);
      }
    }
    #endregion

    #region SpecularColor
    /// <summary>
    /// The metadata default is Gray, while Construct sets LightGray as the current value.
    /// </summary>
    public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof(Color), typeof(MaterialPie3D), new PropertyMetadata(Colors.Gray, SpecularColorChanged));
    /// <summary>
    /// Gets or sets specular color. This is a dependency property.
    /// </summary>
    [Description("Gets or sets specular color. This is a dependency property.")]
    public Color SpecularColor
    {
      get
      {
        return (Color)GetValue(SpecularColorProperty);
      }
      set
      {
        SetValue(SpecularColorProperty, value);
      }
    }
    #endregion

    #region SpecularPower
    public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register("SpecularPower", typeof(double), typeof(MaterialPie3D), new PropertyMetadata(5.0, SpecularPowerChanged));
    /// <summary>
    /// Gets or sets specular power. This is a dependency property.
    /// </summary>
    [Description("Gets or sets specular power. This is a dependency property.")]
    public double SpecularPower
    {
      get
      {
        return (double)GetValue(SpecularPowerProperty);
      }
      set
      {
        SetValue(SpecularPowerProperty, value);
      }
    }
    #endregion

    #region Freezable
    /// <summary>
    /// Freezable cloning needs a new instance of this exact type; the parameterless constructor
    /// gives it the default material.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {      
      return new MaterialPie3D();
    }

    protected override void ClonePrivates(Freezable sourceFreezable)
    {
      base.ClonePrivates(sourceFreezable);
      // Copies the source's material into the clone after base cloning, so the clone starts with
      // the source's lighting values.
      m_material = (sourceFreezable as MaterialPie3D).m_material;

    }
    #endregion
    #endregion
  }
}
