/*
 * Defines pieces of the 3D pie view: a typed annotation collection, a legend box that raises hover
 * events for slice titles, a material node, and draw data for each slice. LegendBoxPie3D and
 * MaterialPie3D each keep private fields beside their WPF dependency properties. Their
 * constructors set the fields first and then push the same values into the properties with
 * SetCurrentValue. Property-changed callbacks copy new values back into the fields. MaterialPie3D
 * also mirrors its colours and power into a rendering-engine material block, which is not
 * serialized and is rebuilt after deserialization. PieSliceDrawData holds one slice's geometry,
 * its reference points and a squared distance to the camera.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Typed collection of Annotation3DPie children; it adds no members beyond its
    /// ChildObjectCollection base.
    /// </summary>
    public class Annotation3DPieCollection : ChildObjectCollection<Annotation3DPie>
    {
        public Annotation3DPieCollection() { }
    }
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Event data for the legend hover events; Series carries the slice whose title the pointer
    /// moved over or off.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        public PieSlice Series;
    }
}
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Legend box for the pie view; it reports pointer movement over slice titles through two
    /// events carrying SeriesTitleDeviceMovedEventArgs.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        public LegendBoxPie3D()
        {
            InternalConstructorCode();
        }
        public LegendBoxPie3D(IChartNode owner) : base(owner)
        {
            InternalConstructorCode();
        }
        /// <summary>
        /// Both constructors use this. It sets visibility on, a vertical column span layout and a
        /// right-centre position in the fields. It then writes the same values into the dependency
        /// properties so that property reads agree with the fields. SetCurrentValue changes the
        /// effective value without replacing the property's value source.
        /// </summary>
        private void InternalConstructorCode()
        {
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(LayoutProperty, m_layout);
            SetCurrentValue(PositionProperty, m_position);
        }
        /// <summary>
        /// The field: NonSerialized target keeps subscriber delegates out of the serialized state
        /// of the legend box, for this event and the next.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        [Category("Chart")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
        [field: NonSerialized]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        [Category("Chart")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        /// <summary>
        /// With over true this raises SeriesTitleMouseMoveOverOn, and with false
        /// SeriesTitleMouseMoveOverOff. In each case the slice is placed in a new event args
        /// object, which is only allocated when that event has at least one subscriber.
        /// </summary>
        internal void OnSeriesTitleMouseMove(bool over, PieSlice slice)
        {
            if (over)
            {
                if (this.SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
                    e.Series = slice;
                    this.SeriesTitleMouseMoveOverOn(this, e);
                }
            }
            else
            {
                if (this.SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
                    e.Series = slice;
                    this.SeriesTitleMouseMoveOverOff(this, e);
                }
            }
        }

        public override string ToString()
        {
            return "";
        }
    }
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Material node for pie slices: ambient, emissive and specular colours plus specular power,
    /// exposed as dependency properties and mirrored into a rendering-engine material block.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        public MaterialPie3D(IChartNode owner) : base(owner)
        {
            InternalConstructorCode();
        }
        public MaterialPie3D() : base()
        {
            InternalConstructorCode();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Material block handed to the rendering engine. Each setter and callback below writes the
        /// matching field and this block together, so the two hold the same colour and power
        /// values.
        /// </summary>
        [NonSerialized]
        internal RenderingEngine.RenderingEngineBase.Material m_materialData;
        private void InternalConstructorCode()
        {
            // Diffuse colour has no dependency property; it is fixed at white here and again in
            // OnDeserialized.
            this.m_materialData.m_diffuseColor = RenderingDefinitions.ColorRD.White;
            this.m_ambientColor = RenderingDefinitions.ColorRD.Black;
            this.m_materialData.m_ambientColor = this.m_ambientColor;
            this.m_emissiveColor = RenderingDefinitions.ColorRD.Black;
            this.m_materialData.m_emissiveColor = this.m_emissiveColor;
            this.m_specularColor = RenderingDefinitions.ColorRD.LightGray;
            this.m_materialData.m_specularColor = this.m_specularColor;
            this.m_power = 5;
            this.m_materialData.m_fSpecularPower = (float)this.m_power;
            // The fields are assigned before SetCurrentValue runs. When the change callbacks fire,
            // they find each field already equal to the converted value and return early, so
            // construction does not call InvalidateChart.
            this.SetCurrentValue(AmbientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_ambientColor));
            this.SetCurrentValue(EmissiveColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_emissiveColor));
            this.SetCurrentValue(SpecularColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_specularColor));
            this.SetCurrentValue(SpecularPowerProperty, this.m_power);
        }
        /// <summary>
        /// Each colour property is registered with a change callback that converts the WPF Color to
        /// ColorRD and updates the field and the material block.
        /// </summary>
        public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register(global::tastd.anfys(59700), typeof(global::System.Windows.Media.Color), typeof(MaterialPie3D), new PropertyMetadata(global::System.Windows.Media.Colors.LightGray, new PropertyChangedCallback(OnAmbientColorChanged)));
        private RenderingDefinitions.ColorRD m_ambientColor;
        [Description("Gets or sets ambient color. This is a dependency property.")]
        [global::System.ComponentModel.DefaultValue(typeof(global::System.Windows.Media.Color), "LightGray")]
        public global::System.Windows.Media.Color AmbientColor
        {
            get
            {
                return (global::System.Windows.Media.Color)this.GetValue(AmbientColorProperty);
            }
            set
            {
                this.SetValue(AmbientColorProperty, value);
            }
        }

        public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register(global::tastd.anfys(59749), typeof(global::System.Windows.Media.Color), typeof(MaterialPie3D), new PropertyMetadata(global::System.Windows.Media.Colors.Black, new PropertyChangedCallback(OnEmissiveColorChanged)));
        private RenderingDefinitions.ColorRD m_emissiveColor;
        [Description("Gets or sets emissive color. This is a dependency property.")]
        [global::System.ComponentModel.DefaultValue(typeof(global::System.Windows.Media.Color), "Black")]
        public global::System.Windows.Media.Color EmissiveColor
        {
            get
            {
                return (global::System.Windows.Media.Color)this.GetValue(EmissiveColorProperty);
            }
            set
            {
                this.SetValue(EmissiveColorProperty, value);
            }
        }

        public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register(global::tastd.anfys(59755), typeof(global::System.Windows.Media.Color), typeof(MaterialPie3D), new PropertyMetadata(global::System.Windows.Media.Colors.Gray, new PropertyChangedCallback(OnSpecularColorChanged)));
        private RenderingDefinitions.ColorRD m_specularColor;
        [Description("Gets or sets specular color. This is a dependency property.")]
        [global::System.ComponentModel.DefaultValue(typeof(global::System.Windows.Media.Color), "Gray")]
        public global::System.Windows.Media.Color SpecularColor
        {
            get
            {
                return (global::System.Windows.Media.Color)this.GetValue(SpecularColorProperty);
            }
            set
            {
                this.SetValue(SpecularColorProperty, value);
            }
        }
        public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register(global::tastd.anfys(59128), typeof(double), typeof(MaterialPie3D), new PropertyMetadata((double)5, new PropertyChangedCallback(OnSpecularPowerChanged)));
        /// <summary>
        /// Initialized to 5 so the field matches the registered default of SpecularPowerProperty
        /// before any callback runs.
        /// </summary>
        private double m_power = 5;
        [Description("Gets or sets specular power. This is a dependency property.")]
        [global::System.ComponentModel.DefaultValue(typeof(double), "5")]
        public double SpecularPower
        {
            get
            {
                return (double)this.GetValue(SpecularPowerProperty);
            }
            set
            {
                this.SetValue(SpecularPowerProperty, value);
            }
        }

        /// <summary>
        /// m_materialData is not serialized, so it is rebuilt here from the stored colour and power
        /// fields.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_materialData.m_diffuseColor = RenderingDefinitions.ColorRD.White;
            this.m_materialData.m_ambientColor = this.m_ambientColor;
            this.m_materialData.m_emissiveColor = this.m_emissiveColor;
            this.m_materialData.m_specularColor = this.m_specularColor;
            this.m_materialData.m_fSpecularPower = (float)this.m_power;
        }

        /// <summary>
        /// These setters write the field first and then copy it into the material block. They do
        /// not redraw anything; the change callbacks call InvalidateChart after using them.
        /// </summary>
        private void SetAmbientColor(RenderingDefinitions.ColorRD color)
        {
            this.m_ambientColor = color;
            this.m_materialData.m_ambientColor = this.m_ambientColor;
        }
        private void SetEmissiveColor(RenderingDefinitions.ColorRD color)
        {
            this.m_emissiveColor = color;
            this.m_materialData.m_emissiveColor = this.m_emissiveColor;
        }
        private void SetSpecularColor(RenderingDefinitions.ColorRD color)
        {
            this.m_specularColor = color;
            this.m_materialData.m_specularColor = this.m_specularColor;
        }

        /// <summary>
        /// Returns without redrawing when the converted new colour equals the stored field, for
        /// example right after construction. Otherwise it stores the colour through SetAmbientColor
        /// and invalidates the chart. The emissive and specular callbacks below follow the same
        /// steps.
        /// </summary>
        internal static void OnAmbientColorChanged(DependencyObject rdd, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D material = (MaterialPie3D)rdd;
            RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((global::System.Windows.Media.Color)e.NewValue);
            if (material.m_ambientColor == value)
            {
                return;
            }
            material.SetAmbientColor(value);
            material.InvalidateChart(0u, null);
        }
        internal static void OnEmissiveColorChanged(DependencyObject rdd, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D material = (MaterialPie3D)rdd;
            RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((global::System.Windows.Media.Color)e.NewValue);
            if (material.m_emissiveColor == value)
            {
                return;
            }
            material.SetEmissiveColor(value);
            material.InvalidateChart(0u, null);
        }
        internal static void OnSpecularColorChanged(DependencyObject rdd, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D material = (MaterialPie3D)rdd;
            RenderingDefinitions.ColorRD value = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD((global::System.Windows.Media.Color)e.NewValue);
            if (material.m_specularColor == value)
            {
                return;
            }
            material.SetSpecularColor(value);
            material.InvalidateChart(0u, null);
        }
        /// <summary>
        /// Same early-return rule as the colour callbacks, but comparing doubles exactly. The
        /// engine block takes the power as a float, so a value such as 5.0000000001 is narrowed
        /// there while m_power keeps full double precision.
        /// </summary>
        internal static void OnSpecularPowerChanged(DependencyObject rdd, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D material = (MaterialPie3D)rdd;
            double value = (double)(e.NewValue);
            if (material.m_power == value)
            {
                return;
            }
            material.m_power = value;
            material.m_materialData.m_fSpecularPower = (float)material.m_power;
            material.InvalidateChart(0u, null);
        }

        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Freezable cloning creates the copy through the parameterless constructor here and then
        /// copies property values onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MaterialPie3D();
        }
        /// <summary>
        /// m_materialData is a plain field rather than a dependency property, so it is assigned
        /// from the source here, after the base class copies its own private state.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            m_materialData = (sourceFreezable as MaterialPie3D).m_materialData;
        }
    }
}

/// <summary>
/// 3D pie draw data.
/// </summary>
[Description("3D pie draw data.")]
internal class PieSliceDrawData
{
    /// <summary>
    /// Only the slice is set here; Geometry and the three points keep their default values until
    /// they are assigned.
    /// </summary>
    [Description("Constructor.")]
    internal PieSliceDrawData(PieSlice slice)
    {
        this.Slice = slice;
    }
    /// <summary>
    /// Geometry and the three points are marked NonSerialized, so only Slice and DistanceToCamera
    /// take part in serialization.
    /// </summary>
    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData Geometry;
    [NonSerialized]
    internal SharpDX.Vector3 ReferencePoint;
    [NonSerialized]
    internal SharpDX.Vector3 SecondaryPoint;
    [NonSerialized]
    internal SharpDX.Vector3 TertiaryPoint;
    internal PieSlice Slice;
    /// <summary>
    /// Starts at double.MaxValue so that a slice whose distance was never calculated compares as
    /// farther away than any computed one.
    /// </summary>
    internal double DistanceToCamera = double.MaxValue;
    /// <summary>
    /// Passes the field by ref so that DisposeAndNull can dispose the geometry and reset the field
    /// in one call.
    /// </summary>
    internal void ReleaseGeometry()
    {
        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.Geometry);
    }
    /// <summary>
    /// Calculate distance to camera.
    /// </summary>
    [Description("Calculate distance to camera.")]
    internal void CalculateDistanceToCamera(SharpDX.Vector3 cameraPosition)
    {
        // Uses the squared distance, which avoids a square root while keeping the same order as
        // the true distance. For a reference point (1,2,2) and a camera at the origin, the stored
        // value is 9, not 3.
        this.DistanceToCamera = SharpDX.Vector3.DistanceSquared(this.ReferencePoint, cameraPosition);
        double num = SharpDX.Vector3.DistanceSquared(this.ReferencePoint, cameraPosition);
        if (num < this.DistanceToCamera)
        {
            this.DistanceToCamera = num;
        }
    }
}
