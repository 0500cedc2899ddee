using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views;
using System.ComponentModel;
using System.Runtime.Serialization;
using System;

namespace ElvaRo.WinForms.Charting.Annotations
{
    /// <summary>
    /// Annotation nib style.
    /// </summary>
    [Serializable]
    [Description("Annotation nib style.")]
    public class AnnotationNibStyle : ChartNode, IChartNode
    {
        System.Drawing.Color m_colorUI;
        internal int m_iAlpha = 200;
        internal double m_dSizeFactor = 1.0;

        /// <summary>
        /// The render color is rebuilt from the serialized UI color after deserialization, so it is
        /// not stored itself.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(200, ColorRD.White);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AnnotationNibStyle()
        {
            Init();
        }

        /// <summary>
        /// Constructor given a chart node as a container (owner).
        /// </summary>
        /// <param name="owner"></param>
        public AnnotationNibStyle(IChartNode owner):base(owner)
        {
            Init();
        }

        void Init()
        {
            // Runs the default color through the shared setter so the UI color, render color and
            // alpha start in agreement; the default alpha is 200.
            SetColor(ref m_colorUI, m_color.ToColor(), ref m_color);
            m_iAlpha = m_color.A;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Restores the render color dropped by serialization from the stored UI color and
            // the stored alpha.
            m_color = new ColorRD((byte)m_iAlpha, m_colorUI.R, m_colorUI.G, m_colorUI.B);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the UI color and render color together and takes the alpha from the result, so
        /// Alpha reports the color's own alpha after every color change.
        /// </summary>
        void SetColor(ref System.Drawing.Color col, System.Drawing.Color value, ref ColorRD clr)
        {
 	        ChartTools.AssignColorUI(ref col, value, ref clr);
            m_iAlpha = clr.A;
        }
        /// <summary>
        /// Returns nothing.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps this node's text out of property grids and other displays that
            // call ToString.
            return "";
        }

        /// <summary>
        /// Nib color.
        /// </summary>
        [Description("Nib color.")]
        public System.Drawing.Color Color
        {
            set
            {
                // Setting a color replaces any alpha set earlier through Alpha with the new
                // color's own alpha.
                SetColor(ref m_colorUI, value, ref m_color);
                ExecPropertyChanged(this, this, (uint)InvalidateChartFlags.NoFlags, null);
            }
            get
            {
                return m_colorUI;
            }
        }

        /// <summary>
        /// Nib color alpha.
        /// </summary>
        [Description("Nib color alpha.")]
        public int Alpha
        {
            set
            {
                // Only the render color gets the new alpha; the UI color keeps its old one, so
                // Color reads back unchanged. The cast to byte keeps the low eight bits, so 256
                // gives an alpha of 0.
                m_iAlpha = value;
                m_color = new ColorRD((byte)m_iAlpha, m_colorUI.R, m_colorUI.G, m_colorUI.B);
                ExecPropertyChanged(this, this, (uint)InvalidateChartFlags.NoFlags, null);
            }
            get
            {
                return m_iAlpha;
            }
        }

        /// <summary>
        /// Size factor.
        /// </summary>
        [Description("Size factor.")]
        public double SizeFactor
        {
            set
            {
                // Not range-checked; the value is stored as given.
                m_dSizeFactor = value;
                ExecPropertyChanged(this, this, (uint)InvalidateChartFlags.NoFlags, null);
            }
            get
            {
                return m_dSizeFactor;
            }
        }
    }
}
