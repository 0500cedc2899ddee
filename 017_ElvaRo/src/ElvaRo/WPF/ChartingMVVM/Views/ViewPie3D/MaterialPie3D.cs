using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Types;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Material for 3D pie objects.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <summary>
        /// An ambient color property. Ambient color reflects the part that the scene's ambient light reflects.
        /// </summary>
        public static readonly DependencyProperty AmbientColorProperty = DependencyProperty.Register("AmbientColor", typeof(Color), typeof(MaterialPie3D),
            new PropertyMetadata(Colors.LightGray, new PropertyChangedCallback(mtypc)));
        /// <summary>
        /// An emissive color property. Emissive color is a color that the material emits itself.
        /// </summary>
        public static readonly DependencyProperty EmissiveColorProperty = DependencyProperty.Register("EmissiveColor", typeof(Color), typeof(MaterialPie3D),
            new PropertyMetadata(Colors.Black, new PropertyChangedCallback(mtypd)));
        /// <summary>
        /// A specular color property.
        /// </summary>
        public static readonly DependencyProperty SpecularColorProperty = DependencyProperty.Register("SpecularColor", typeof(Color), typeof(MaterialPie3D),
            new PropertyMetadata(Colors.Gray, new PropertyChangedCallback(mtype)));
        /// <summary>
        /// A specular power property.
        /// </summary>
        public static readonly DependencyProperty SpecularPowerProperty = DependencyProperty.Register("SpecularPower", typeof(double), typeof(MaterialPie3D),
            new PropertyMetadata(5.0d, new PropertyChangedCallback(mtypf)));

        /// <summary>
        /// The render-side material is left out of serialization; OnDeserialized rebuilds it from
        /// the restored fields after loading.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.MaterialData materialPie3D;

        ColorRD m_ambientColor;
        ColorRD m_emissiveColor;
        ColorRD m_specularColor;
        double m_power = 5.0;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            this.commonInit();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MaterialPie3D()
            : base()
        {
            this.commonInit();
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both constructors use this setup so every material starts with white diffuse, black
        /// ambient and emissive, light gray specular and power 5.
        /// </summary>
        private void commonInit()
        {
            // Diffuse color has no dependency property; white here is the only value it is given.
            this.materialPie3D.diffuseColor = ColorRD.White;
            m_ambientColor = ColorRD.Black;
            this.materialPie3D.ambientColor = m_ambientColor;
            m_emissiveColor = ColorRD.Black;
            this.materialPie3D.emissiveColor = m_emissiveColor;
            m_specularColor = ColorRD.LightGray;
            this.materialPie3D.specularColor = m_specularColor;
            m_power = 5.0;
            this.materialPie3D.specularPower = (float)m_power;

            // Setting the dependency properties here runs the change callbacks, but the compare
            // against the fields just set ends each one early, so no version change happens during
            // construction.
            this.SetCurrentValue(AmbientColorProperty, m_ambientColor.ToMediaColor());
            this.SetCurrentValue(EmissiveColorProperty, m_emissiveColor.ToMediaColor());
            this.SetCurrentValue(SpecularColorProperty, m_specularColor.ToMediaColor());
            this.SetCurrentValue(SpecularPowerProperty, m_power);
        }

        /// <summary>
        /// The field and the render material are always updated together so the callbacks' compare
        /// stays in step with what is drawn.
        /// </summary>
        private void updateAmbientColor(ColorRD color)
        {
            m_ambientColor = color;
            this.materialPie3D.ambientColor = m_ambientColor;
        }

        private void updateEmissiveColor(ColorRD color)
        {
            m_emissiveColor = color;
            this.materialPie3D.emissiveColor = m_emissiveColor;
        }

        private void updateSpecularColor(ColorRD color)
        {
            m_specularColor = color;
            this.materialPie3D.specularColor = m_specularColor;
        }

        /// <summary>
        /// The render material is rebuilt here from the restored fields, so after loading it holds
        /// the saved colors and power.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            this.materialPie3D.diffuseColor = ColorRD.White;
            // Each assignment copies a restored field into the render material.
            this.materialPie3D.ambientColor = m_ambientColor;
            this.materialPie3D.emissiveColor = m_emissiveColor;
            this.materialPie3D.specularColor = m_specularColor;
            this.materialPie3D.specularPower = (float)m_power;
        }


        /// <summary>
        /// Implementation details.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return(new MaterialPie3D());
        }

        /// <summary>
        /// Implementation details.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The render material is taken straight from the source so the clone draws like the
            // original.
            this.materialPie3D = (sourceFreezable as MaterialPie3D).materialPie3D;
        }

        /// <summary>
        /// Ambient color change callback: converts the WPF color, skips if it matches the stored
        /// value, then updates and bumps the version so the change is picked up.
        /// </summary>
        internal static void mtypc(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D mpd = (MaterialPie3D)dependencyObject;
            ColorRD color = ((Color)e.NewValue).ToColorRD();
            // Comparing after conversion skips inputs that become the same rendering color,
            // avoiding a needless version bump.
            if (mpd.m_ambientColor == color)
            {
                return;
            }
            mpd.updateAmbientColor(color);
            mpd.VersionIncrement(0, null);
        }

        /// <summary>
        /// Emissive color change callback; same compare, update and version bump as the ambient
        /// color callback.
        /// </summary>
        internal static void mtypd(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D mpd = (MaterialPie3D)dependencyObject;
            ColorRD color = ((Color)e.NewValue).ToColorRD();
            if (mpd.m_emissiveColor == color)
            {
                return;
            }
            mpd.updateEmissiveColor(color);
            mpd.VersionIncrement(0, null);
        }

        /// <summary>
        /// Specular color change callback; same compare, update and version bump as the ambient
        /// color callback.
        /// </summary>
        internal static void mtype(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D mpd = (MaterialPie3D)dependencyObject;
            ColorRD color = ((Color)e.NewValue).ToColorRD();
            if (mpd.m_specularColor == color)
            {
                return;
            }
            mpd.updateSpecularColor(color);
            mpd.VersionIncrement(0, null);
        }

        /// <summary>
        /// Specular power change callback; power is stored as a double but the render material
        /// takes a float, so precision past float range is lost.
        /// </summary>
        internal static void mtypf(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MaterialPie3D mpd = (MaterialPie3D)dependencyObject;
            double power = (double)e.NewValue;
            // Exact double equality; any different value, even a tiny one, counts as a change.
            if (mpd.m_power == power)
            {
                return;
            }
            mpd.m_power = power;
            // For example 5.0 becomes 5.0f exactly, but a value like 0.1 is rounded to the nearest
            // float.
            mpd.materialPie3D.specularPower = (float)mpd.m_power;
            mpd.VersionIncrement(0, null);
        }

        /// <summary>
        /// Gets or sets ambient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets ambient color. This is a dependency property.")]
        public Color AmbientColor
        {
            get
            {
                return ((Color)GetValue(AmbientColorProperty));
            }
            set
            {
                SetValue(AmbientColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets emissive color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets emissive color. This is a dependency property.")]
        public Color EmissiveColor
        {
            get
            {
                return ((Color)GetValue(EmissiveColorProperty));
            }
            set
            {
                SetValue(EmissiveColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets specular color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular color. This is a dependency property.")]
        public Color SpecularColor
        {
            get
            {
                return ((Color)GetValue(SpecularColorProperty));
            }
            set
            {
                SetValue(SpecularColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets specular power. This is a dependency property.
        /// </summary>
        [Description("Gets or sets specular power. This is a dependency property.")]
        public double SpecularPower
        {
            get
            {
                return ((double)GetValue(SpecularPowerProperty));
            }
            set
            {
                SetValue(SpecularPowerProperty, value);
            }
        }

        /// <summary>
        /// Gets string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
