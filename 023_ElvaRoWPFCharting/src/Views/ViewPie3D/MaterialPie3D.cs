/*
 * Stores a pie material's ambient, emissive and specular colours and its specular power in
 * serialized fields, and copies each into a non-serialized rendering-engine MaterialHolder. Init
 * sets the defaults: white diffuse, black ambient and emissive, light gray specular, and power 5.
 * Each property setter writes the field, updates the matching holder member, then raises
 * InvokeChange with NodeChange.None. The holder is not serialized, so OnDeserialized rebuilds it
 * from the restored fields and always resets diffuse to white.
 */
namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Drawing.Design;
    using SharpDX;
    using System.Runtime.Serialization;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Material for 3D pie objects.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <summary>
        /// Render-side copy of the material. Init, the private setters, the SpecularPower setter
        /// and OnDeserialized are the only writers shown, and each writes the field and this holder
        /// together. Diffuse has no serialized field of its own and is set to white whenever the
        /// holder is filled.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.RenderingEngineBase.MaterialHolder m_DXMaterial;
        ColorRD m_ambientColor;
        ColorRD m_emissiveColor;
        ColorRD m_specularColor;
        /// <summary>
        /// Kept as a double for the public property, but the holder stores a float, so each copy
        /// goes through a cast. A value beyond float range becomes infinity in the holder.
        /// </summary>
        double m_power = 5.0f;
        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            Init();
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public MaterialPie3D()
        {            
            Init();
        }
        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Called by both constructors so that a new node starts with its fields and holder in
        /// step.
        /// </summary>
        private void Init()
        {
            m_DXMaterial.m_diffuseColor = ColorRD.White;
            m_ambientColor = ColorRD.Black;
            m_DXMaterial.m_ambientColor = m_ambientColor;
            m_emissiveColor = ColorRD.Black;
            m_DXMaterial.m_emissiveColor = m_emissiveColor;
            m_specularColor = ColorRD.LightGray;
            m_DXMaterial.m_specularColor = m_specularColor;
            m_power = 5.0f;
            m_DXMaterial.m_specularPower = (float)m_power;
        }
        /// <summary>
        /// The three colour setters share one pattern: store the ColorRD, then mirror it into the
        /// holder, so the getters and the renderer see the same colour.
        /// </summary>
        private void SetAmbientColor(ColorRD value)
        {
            m_ambientColor = value;
            m_DXMaterial.m_ambientColor = m_ambientColor;
        }
        private void SetEmissiveColor(ColorRD value)
        {
            m_emissiveColor = value;
            m_DXMaterial.m_emissiveColor = m_emissiveColor;
        }
        private void SetSpecularColor(ColorRD value)
        {
            m_specularColor = value;
            m_DXMaterial.m_specularColor = m_specularColor;
        }
        /// <summary>
        /// Refills the holder after loading from the restored colour and power fields.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Diffuse is rewritten to white because it is not kept anywhere that survives
            // serialization.
            m_DXMaterial.m_diffuseColor = ColorRD.White;
            m_DXMaterial.m_ambientColor = m_ambientColor;
            m_DXMaterial.m_emissiveColor = m_emissiveColor;
            m_DXMaterial.m_specularColor = m_specularColor;
            m_DXMaterial.m_specularPower = (float)m_power;
        }
        /// <summary>
        /// Converts this object to string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Ambient color.
        /// </summary>
        [Description("Ambient color.")]
        public System.Windows.Media.Color AmbientColor
        {
            get
            {
                // The colour is stored as ColorRD and converted back to a WPF Color on every read.
                return m_ambientColor.ToColor();
            }
            set
            {
                // The WPF colour is converted to ColorRD before it is stored, so the serialized
                // field and the holder both hold the converted form.
                SetAmbientColor(value.ToColorRD());
                InvokeChange(this, this, (uint)NodeChange.None, "");
            }
        }
        /// <summary>
        /// Emissive color.
        /// </summary>
        [Description("Emissive color.")]
        public System.Windows.Media.Color EmissiveColor
        {
            get
            {
                return m_emissiveColor.ToColor();
            }
            set
            {
                SetEmissiveColor(value.ToColorRD());
                InvokeChange(this, this, (uint)NodeChange.None, "");
            }
        }
        /// <summary>
        /// Specular color.
        /// </summary>
        [Description("Specular color.")]
        public System.Windows.Media.Color SpecularColor
        {
            get
            {
                return m_specularColor.ToColor();
            }
            set
            {
                SetSpecularColor(value.ToColorRD());
                InvokeChange(this, this, (uint)NodeChange.None, "");
            }
        }
        /// <summary>
        /// Specular power.
        /// </summary>
        [Description("Specular power.")]
        public double SpecularPower
        {
            get
            {
                return m_power;
            }
            set
            {
                // No range check is made, so any double, including zero or negative, is accepted
                // and then cast to float for the holder.
                m_power = value;
                m_DXMaterial.m_specularPower = (float)m_power;
                InvokeChange(this, this, (uint)NodeChange.None, "");
            }
        }
    }
}
