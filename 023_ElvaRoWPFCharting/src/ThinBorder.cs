/*
 * Holds the on/off flag and the color of the thin border drawn around the graph area. The color is
 * kept in two forms: a UI color, which is serialized, and a render-definition color, which is
 * marked non-serialized and rebuilt from the UI color after deserialization. Both property setters
 * store the value and then raise a property-changed notification.
 */
namespace ElvaRo.WPF.Charting
{
    using System;
    using System.ComponentModel;
    using ElvaRo.WPF.Charting.TypeConverters;
    using UIColor = System.Windows.Media.Color;
    using ElvaRo.RenderingDefinitions;
    /// <summary>
    /// Border rendered around graph area.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Border rendered around graph area.")]
    public class ThinBorder : ChartNode
    {
        internal bool m_Visible = true;
        /// <summary>
        /// Not serialized; DeserializeInit recomputes it from m_ColorUI, so every writer must keep
        /// the two color fields in step.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_Color = DefaultColors.GraphBorder.ToColorRD();
        internal UIColor m_ColorUI;
        public ThinBorder() : this(null, true) { }
        public ThinBorder(IChartNode Owner, bool Visible = true) : base(Owner)
        {
            m_Visible = Visible;
            // Both color fields are passed by reference, so one call sets the UI color and its
            // render-definition counterpart together.
            ChartTools.SetColorAndUpdateColorRD(ref m_ColorUI, DefaultColors.GraphBorder, ref m_Color);
        }
        internal virtual bool Custom()
        {
            return false;
        }
        internal virtual bool IsVisible()
        {
            return m_Visible;
        }
        [System.Runtime.Serialization.OnDeserialized]
        private void DeserializeInit(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs after deserialization has restored m_ColorUI; without it m_Color would not
            // reflect the saved color.
            m_Color = m_ColorUI.ToColorRD();
        }
        public override String ToString()
        {
            return "Thin border";
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        public Boolean Visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }
        public System.Windows.Media.Color Color
        {
            get { return m_ColorUI; }
            set
            {
                ChartTools.SetColorAndUpdateColorRD(ref m_ColorUI, value, ref m_Color);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }
    }
}
