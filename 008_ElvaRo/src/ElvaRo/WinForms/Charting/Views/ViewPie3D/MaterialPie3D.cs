using System;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// MaterialPie3D class
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        /// <summary>
        /// Internal memory structure.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.RenderingEngineBase.Material mt_rcpie3d;

        #region public properties

        // Ambient color
        private ColorRD m_ambientColor;
        /// <summary>
        /// Ambient color.
        /// </summary>
        [System.ComponentModel.Description("Ambient color.")]
        public System.Drawing.Color AmbientColor
        {
            // The colour is stored as ColorRD and converted on every read.
            get { return ChartExtensions.ToColor(m_ambientColor); }
            // The Set helper updates both the field and the render-side copy before listeners are
            // notified with change flag 0.
            set { SetAmbientColor(ChartExtensions.ColorToRD(value)); ExecPropertyChanged(this, this, 0, null); }
        }

        // Emissive color
        private ColorRD m_emissiveColor;
        /// <summary>
        /// Emissive color.
        /// </summary>
        [System.ComponentModel.Description("Emissive color.")]
        public System.Drawing.Color EmissiveColor
        {
            get { return ChartExtensions.ToColor(m_emissiveColor); }
            set { SetEmissiveColor(ChartExtensions.ColorToRD(value)); ExecPropertyChanged(this, this, 0, null); }
        }

        // Specular color
        private ColorRD m_specularColor;
        /// <summary>
        /// Specular color.
        /// </summary>
        [System.ComponentModel.Description("Specular color.")]
        public System.Drawing.Color SpecularColor
        {
            get { return ChartExtensions.ToColor(m_specularColor); }
            set { SetSpecularColor(ChartExtensions.ColorToRD(value)); ExecPropertyChanged(this, this, 0, null); }
        }

        // Specular power
        private double m_power = 5;
        /// <summary>
        /// Specular power.
        /// </summary>
        [System.ComponentModel.Description("Specular power.")]
        public double SpecularPower
        {
            get { return m_power; }
            // The render copy is a float, so precision is lost; for example 5.1 is stored as
            // 5.0999999.
            set { m_power = value; mt_rcpie3d.m_fSpecularPower = (float)m_power; ExecPropertyChanged(this, this, 0, null); }
        }

        #endregion public properties

        /// <summary>
        /// Constructor
        /// </summary>
        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            Init_ChartPie3DMaterial();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MaterialPie3D()
        {
            Init_ChartPie3DMaterial();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        private void Init_ChartPie3DMaterial()
        {
            // Diffuse is always white here, because no property of this class changes it.
            mt_rcpie3d.m_diffuseColor = ColorRD.White;

            // Each value is written both to its field and to mt_rcpie3d, so the two copies start
            // out equal.
            m_ambientColor = ColorRD.Black;
            mt_rcpie3d.m_ambientColor = m_ambientColor;

            m_emissiveColor = ColorRD.Black;
            mt_rcpie3d.m_emissiveColor = m_emissiveColor;

            m_specularColor = ColorRD.LightGray;
            mt_rcpie3d.m_specularColor = m_specularColor;

            m_power = 5f;
            mt_rcpie3d.m_fSpecularPower = (float)m_power;
        }

        /// <summary>
        /// Sets ambient color.
        /// </summary>
        private void SetAmbientColor(ColorRD colorRD)
        {
            // The field and mt_rcpie3d must be updated together, because rendering reads only
            // mt_rcpie3d.
            m_ambientColor = colorRD;
            mt_rcpie3d.m_ambientColor = m_ambientColor;
        }

        /// <summary>
        /// Sets emissive color.
        /// </summary>
        private void SetEmissiveColor(ColorRD colorRD)
        {
            m_emissiveColor = colorRD;
            mt_rcpie3d.m_emissiveColor = m_emissiveColor;
        }

        /// <summary>
        /// Sets specular color.
        /// </summary>
        private void SetSpecularColor(ColorRD colorRD)
        {
            m_specularColor = colorRD;
            mt_rcpie3d.m_specularColor = m_specularColor;
        }

        /// <summary>
        /// Restores the material defaults after deserialization.
        /// </summary>
        [OnDeserialized]
        private void Init_OnDeserialized(StreamingContext sc)
        {
            // Init the diffuse
            mt_rcpie3d.m_diffuseColor = ColorRD.White;
            // mt_rcpie3d is not serialized, so it is rebuilt here from the restored colours and
            // power.
            mt_rcpie3d.m_ambientColor = m_ambientColor;
            mt_rcpie3d.m_emissiveColor = m_emissiveColor;
            mt_rcpie3d.m_specularColor = m_specularColor;
            mt_rcpie3d.m_fSpecularPower = (float)m_power;
        }

        //----------------------------------------------------------------------------
        /// <summary>
        /// Converts the object to its string representation.
        /// </summary>
        /// <returns>The object's string representation.</returns>
        //----------------------------------------------------------------------------
        public override string ToString()
        {
            return "";
        }
    }
}
