/*
 * Stores the lighting colours and specular power of a 3D pie material, keeping each value twice:
 * once in a serialized field and once in the rendering-engine material m_materialRD, which is not
 * serialized. Both constructors set the same defaults through ConstructorImplementation. The
 * public properties convert between the platform Color and ColorRD, update both copies, and then
 * raise a property change with the ViewReset flag. After deserialization, the rendering material
 * is rebuilt from the restored fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Material for 3D pie objects.
    /// </summary>
	[Serializable()]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <exclude/>
        [NonSerialized()]
        /// <exclude/>
        internal RenderingEngineBase.Material m_materialRD;

        /// <exclude/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// These fields are the serialized copies, and m_materialRD mirrors them for drawing, so
        /// any change must be written to both, as the private setters and SpecularPower do.
        /// </summary>
        private ColorRD m_ambientColor;
        private ColorRD m_emissiveColor;
        private ColorRD m_specularColor;
        /// <summary>
        /// The default of 5 is assigned again in ConstructorImplementation, so changing it here
        /// alone does not change the constructed default.
        /// </summary>
        private double m_power = 5;

        /// <summary>
        /// Constructor.
        /// </summary>
		/// <exclude/>
		public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            ConstructorImplementation();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MaterialPie3D()
            : base()
        {
            ConstructorImplementation();
        }

        // Common initialisations for constructors.
        private void ConstructorImplementation()
        {
            // Diffuse is set to white and no property in this class changes it;
            // OnDeserializedMethod also resets it to white.
            m_materialRD.m_diffuseColor = ColorRD.White;
            m_ambientColor = ColorRD.Black;
            m_materialRD.m_ambientColor = m_ambientColor;
            m_emissiveColor = ColorRD.Black;
            m_materialRD.m_emissiveColor = m_emissiveColor;
            m_specularColor = ColorRD.LightGray;
            m_materialRD.m_specularColor = m_specularColor;
            m_power = 5;
            // The renderer takes the power as a float, while m_power keeps the double that
            // SpecularPower returns.
            m_materialRD.m_fSpecularPower = (float)m_power;
        }

        /// <summary>
        /// Each private setter writes the serialized field first and then copies it into the
        /// rendering material; they raise no change notification, which the property setters add.
        /// </summary>
        private void SetAmbientColorI(ColorRD val)
        {
            m_ambientColor = val;
            m_materialRD.m_ambientColor = m_ambientColor;
        }

        private void SetEmissiveColorI(ColorRD val)
        {
            m_emissiveColor = val;
            m_materialRD.m_emissiveColor = m_emissiveColor;
        }

        private void SetSpecularColorI(ColorRD val)
        {
            m_specularColor = val;
            m_materialRD.m_specularColor = m_specularColor;
        }

        /// <exclude/>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // m_materialRD is NonSerialized, so it must be rebuilt after load from the restored
            // colour and power fields.
            m_materialRD.m_diffuseColor = ColorRD.White;
            m_materialRD.m_ambientColor = m_ambientColor;
            m_materialRD.m_emissiveColor = m_emissiveColor;
            m_materialRD.m_specularColor = m_specularColor;
            m_materialRD.m_fSpecularPower = (float)m_power;
        }

        /// <summary>
        /// Returns the string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }


        /// <summary>
        /// Ambient color.
        /// </summary>
        [Description("Ambient color.")]
        public Color AmbientColor
        {
            get
            {
                // The stored ColorRD is converted back to a platform Color on every read, so the
                // getter returns the colour as it came out of that round trip.
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ambientColor);
            }
            set
            {
                SetAmbientColorI(value.ToColorRD());
                // Every setter in this class signals ViewReset with an empty property name, so the
                // change is reported by flag rather than by name.
                OnPropertyChanged(this, this, (uint)GlobalFlags.ViewReset, "");
            }
        }


        /// <summary>
        /// Emissive color.
        /// </summary>
        [Description("Emissive color.")]
        public Color EmissiveColor
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_emissiveColor);
            }
            set
            {
                SetEmissiveColorI(value.ToColorRD());
                OnPropertyChanged(this, this, (uint)GlobalFlags.ViewReset, "");
            }
        }


        /// <summary>
        /// Specular color.
        /// </summary>
        [Description("Specular color.")]
        public Color SpecularColor
        {
            get
            {
                return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_specularColor);
            }
            set
            {
                SetSpecularColorI(value.ToColorRD());
                OnPropertyChanged(this, this, (uint)GlobalFlags.ViewReset, "");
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
                m_power = value;
                // Specular power has no private setter, so the copy into the rendering material
                // happens inline here, before the notification.
                m_materialRD.m_fSpecularPower = (float)m_power;
                OnPropertyChanged(this, this, (uint)GlobalFlags.ViewReset, "");
            }
        }

    }
}
