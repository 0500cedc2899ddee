/*
 * Holds one palette step: a colour and a maximum value. The colour is stored twice, as a WinForms
 * Color and as a ColorRD derived from it. ColorUi sets both, except in the default constructors,
 * which derive m_colorUI from the LightGray default of m_color. The owning palette is kept in
 * m_ownerPal, which SetOwner refreshes and Dispose clears. The colour-taking constructors call the
 * palette's PaletteChanged, while the property setters raise a data-changed event instead.
 */
using System;



using System.ComponentModel;

using System.ComponentModel.Design;

using System.ComponentModel.Design.Serialization;

using System.ComponentModel.Design.ObjectModel;






using ElvaRo.WinForms.Definitions;

using ElvaRo.WinForms.Charting.TypeConverters;

using ElvaRo.RenderingDefinitions;
using System.Drawing;



namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// This type is used in LightningCharts property arrays.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter)), Description("Palette step.")]
    [Serializable()]
    public class PaletteStep : ChartNode
    {
        #region Fields
        /// <summary>
        /// Set only by the internal constructor, from its last argument; the public constructors
        /// leave it false.
        /// </summary>
        internal bool m_bIsCreatedByPaletteContructor;
        /// <summary>
        /// Set by both public constructors; the internal constructor leaves it false, so these two
        /// flags separate the creation paths.
        /// </summary>
        internal bool m_bIsCreatedByUserCode;
        /// <summary>
        /// Not serialized, so after deserialization it stays null until SetOwner assigns it.
        /// </summary>
        [NonSerialized]
        internal ValueRangePalette m_ownerPal;

        /// <summary>
        /// Color for UI
        /// </summary> 
        internal Color m_colorUI;

        internal double m_dMaxValue;
        
        internal bool m_bShowLegendLabel = true;
        #endregion

        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI. The LightGray initializer
        /// runs before any constructor body, which lets the default constructors read it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.LightGray;

        /// <summary>
        /// Create new instance.
        /// </summary>
        public PaletteStep() : this(null) { }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        public PaletteStep(ValueRangePalette owner) : base(owner)
        {
            this.m_ownerPal = owner;
            m_bIsCreatedByUserCode = true;
            // Makes m_colorUI match the LightGray default that the Color property declares.
            m_colorUI = ColorConversions.ToColor(m_color);
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="color"></param>
        /// <param name="value"></param>
        public PaletteStep(ValueRangePalette owner, Color color, double value)
            : base(owner)
        {
            this.m_bIsCreatedByUserCode = true;
            this.m_ownerPal = owner;
            ColorUi(color);
            this.m_dMaxValue = value;
            // PaletteChanged is called on owner with no null check, so this constructor needs a
            // non-null owner.
            this.m_ownerPal.PaletteChanged();
        }

        internal PaletteStep(ValueRangePalette owner, Color color, double value, bool bIsClockValueRangeCtor)
            : base(owner)
        {
            this.m_bIsCreatedByPaletteContructor = bIsClockValueRangeCtor;
            ColorUi(color);
            this.m_dMaxValue = value;
            // m_ownerPal is assigned before the PaletteChanged call that reads it; owner must be
            // non-null here too.
            this.m_ownerPal = owner;
            this.m_ownerPal.PaletteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            this.m_ownerPal = null;
            base.Dispose(disposing);
        }

        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool x = base.SetOwner(owner);
            // Taken from m_owner after base.SetOwner runs; an owner that is not a
            // ValueRangePalette leaves this null.
            this.m_ownerPal = m_owner as ValueRangePalette;
            return x;
        }

        /// <summary>
        /// Refresh colors used internally. USED BY SERIALIZATION!
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context) 
        {
            // Rebuilds the non-serialized m_color from the restored m_colorUI.
            ColorUi(m_colorUI);
        }

        /// <summary>
        /// Get value of point as string. 
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        [Description("Step color."), DefaultValue(typeof(Color), "LightGray")]
        public Color Color
        {
            get { return m_colorUI; }
            set
            {
                ColorUi(value);
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }

        [Description("Step maximum value."), DefaultValue(typeof(double), "0.0")]
        public double MaxValue
        {
            get { return this.m_dMaxValue; }
            set
            {
                this.m_dMaxValue = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }

       
        [Description("Show palette step labels."), DefaultValue(true)]
        public bool ShowLegendLabel
        {
            get { return m_bShowLegendLabel; }
            set
            {
                m_bShowLegendLabel = value;
                SendEvent_Charting_DataChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Keeps both colour fields in step: m_color is always converted from the new m_colorUI.
        /// </summary>
        internal void ColorUi(Color value)
        {
		    m_colorUI = value;
            m_color = ColorConversions.ToColorRD(m_colorUI);
        }
    }
}
