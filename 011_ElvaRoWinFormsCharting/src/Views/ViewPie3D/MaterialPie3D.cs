/*
 * Holds the lighting colours and specular power of the pie material and keeps each of them twice:
 * once in a serializable field and once in the engine struct m_materialStruct, which is not
 * serialized. Init fills both copies with the starting values. The private setters and the
 * SpecularPower setter always write the field and the matching struct member together, so the pair
 * stays in step. After deserialization OnDeserialized rebuilds the struct from the restored
 * fields. Each public setter then calls SetCollected with the Node3D opaque-content ID, after the
 * new value is already stored.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Material for 3D pie objects.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <summary>
        /// This struct is not serialized, so it has to be rebuilt from the fields below; Init and
        /// OnDeserialized are the only places that set its diffuse member, and both set it to
        /// white.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.structMaterial m_materialStruct;

        private ColorRD m_ambientColor;
        private ColorRD m_emissiveColor;
        private ColorRD m_specularColor;
        /// <summary>
        /// The power is stored as a double but is cast to float whenever it is copied into the
        /// struct.
        /// </summary>
        private double m_power = 5.0;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MaterialPie3D()
        {
            Init();
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // There are no resources of its own to release, so disposal is passed straight to the
            // base node.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Init.
        /// </summary>
        private void Init()
        {
            // Init sets up the starting material: white diffuse, black ambient and emissive, light
            // grey specular and power 5. Each value is written to the struct right after its
            // field.
            m_materialStruct.m_diffuseColor = ColorRD.White;
            
            m_ambientColor = ColorRD.Black;
            m_materialStruct.m_ambientColor = m_ambientColor; 
            
            m_emissiveColor = ColorRD.Black;
            m_materialStruct.m_emissiveColor = m_emissiveColor;
            
            m_specularColor = ColorRD.LightGray;
            m_materialStruct.m_specularColor = m_specularColor;

            m_power = 5;
            m_materialStruct.m_power = (float)m_power;
        }

        /// <summary>
        /// Sets ambient color.
        /// </summary>
        /// <param name="color"></param>
        private void SetAmbientColor(ColorRD color)
        {
            // The field and the struct member are written as a pair; updating only one would let
            // the struct used for drawing drift away from the colour that gets serialized.
            m_ambientColor = color;
            m_materialStruct.m_ambientColor = m_ambientColor;
        }

        /// <summary>
        /// Sets emissive color.
        /// </summary>
        /// <param name="color"></param>
        private void SetEmissiveColor(ColorRD color)
        {
            m_emissiveColor = color;
            m_materialStruct.m_emissiveColor = m_emissiveColor;
        }

        /// <summary>
        /// Sets specular color.
        /// </summary>
        /// <param name="color"></param>
        private void SetSpecularColor(ColorRD color)
        {
            m_specularColor = color;
            m_materialStruct.m_specularColor = m_specularColor;
        }

        /// <summary>
        /// After deserialization the struct is filled in again from the restored colours and power;
        /// diffuse is set back to white as in Init.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // All five struct members are filled again here because the struct itself was not part
            // of the serialized data.
            m_materialStruct.m_diffuseColor = ColorRD.White;
            m_materialStruct.m_ambientColor = m_ambientColor;
            m_materialStruct.m_emissiveColor = m_emissiveColor;
            m_materialStruct.m_specularColor = m_specularColor;
            m_materialStruct.m_power = (float)m_power;
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Ambient color.
        /// </summary>
        [Description("Ambient color.")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color AmbientColor
        {
            // The getter converts the stored rendering colour back to a System.Drawing.Color.
            get { return m_ambientColor.ToColor(); }
            set
            {
                // The UI colour is converted with ShiftToColorRD before it is stored, so the field
                // and the struct only ever hold the rendering form.
                this.SetAmbientColor(value.ShiftToColorRD());
                this.SetCollected(this, this, ChartPropertyID.Node3D__opaque_content_, "");
            }
        }

        /// <summary>
        /// Emissive color.
        /// </summary>
        [Description("Emissive color.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color EmissiveColor
        {
            get { return m_emissiveColor.ToColor(); }
            set
            {
                this.SetEmissiveColor(value.ShiftToColorRD());
                this.SetCollected(this, this, ChartPropertyID.Node3D__opaque_content_, "");
            }
        }

        /// <summary>
        /// Specular color.
        /// </summary>
        [Description("Specular color.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color SpecularColor
        {
            get { return m_specularColor.ToColor(); }
            set
            {
                this.SetSpecularColor(value.ShiftToColorRD());
                this.SetCollected(this, this, ChartPropertyID.Node3D__opaque_content_, "");
            }
        }
        /// <summary>
        /// Specular power.
        /// </summary>
        [Description("Specular power.")]
        [DefaultValue(typeof(double), "50")]
        public double SpecularPower
        {
            get { return m_power; }
            set
            {
                // The power is set inline instead of through a helper, but it follows the same
                // rule: the field first, then the float copy in the struct, then SetCollected.
                m_power = value;
                m_materialStruct.m_power = (float)m_power;
                this.SetCollected(this, this, ChartPropertyID.Node3D__opaque_content_, "");
            }
        }
    }
}
