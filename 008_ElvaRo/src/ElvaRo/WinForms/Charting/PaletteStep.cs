using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;


using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms;
using ElvaRo.WinForms.Charting;

using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Palette step.
    /// </summary>
    [Serializable]
    
    [Description("Palette step.")]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class PaletteStep : ChartNode
    {
        #region initialization logic
        internal bool m_bIsCreatedByPaletteContructor = false; //did the step object be created by the 'Add' operation of ValueRangePalette
        internal bool m_bIsCreatedByUserCode = false; //step is explicitly created by user code
        internal bool m_bShowLegendLabel = true; //should the step label be shows on the color legend
        internal string m_sCustomLegendLabelText=null; //custom Text 
        #endregion

        #region Buffers
        /// <summary>
        /// Not serialized. ExposeChartNodeInt sets it again from the parent node, so it is null
        /// until the step is attached.
        /// </summary>
        [NonSerialized]
        internal ValueRangePalette oResultPalette;
        // A disposed step is never taken out of its palette's list, and ValueRangePalette.ResetToDefaultSteps disposes the
        // steps while it iterates that list.
        [NonSerialized] internal bool ownerPlaced = false;
        internal Color m_colorUI;
        /// <summary>
        /// Not serialized. Rebuilt from m_colorUI after deserialization, so m_colorUI is the stored
        /// colour and both must be kept in step through setColor.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ElvaRo.RenderingDefinitions.ColorRD.LightGray;
        internal double m_dMaxValue;
        #endregion

        #region Public properties
        /// <summary>
        /// Step Color.
        /// </summary>
        [Description("Step color.")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                setColor(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Step Maximum Value.
        /// </summary>
        [Description("Step maximum value.")]
        public double MaxValue
        {
            get
            {
                return m_dMaxValue;
            }
            set
            {
                m_dMaxValue = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Sets the step label visibility.
        /// </summary>
        [Description("Show palette step labels.")]
        public bool ShowLegendLabel
        {
            get
            {
                return m_bShowLegendLabel;
            }
            set
            {
                m_bShowLegendLabel = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Custom legend label text for the palette step. Default is null.
        /// </summary>
        [DefaultValue(null)]
        [Description("Custom Labeltext for palette step label.")]
        public string CustomLegendLabelText
        {
            get
            {
                return m_sCustomLegendLabelText;
            }
            set
            {
                m_sCustomLegendLabelText = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

        #region constructor
        public PaletteStep()
            : this(null)
        {

        }
        /// <summary>
        /// Initializes palette step for the given owner palette.
        /// </summary>
        /// <param name="owner"></param>
        public PaletteStep(ValueRangePalette owner)
            : base(owner)
        {
            oResultPalette = owner;
            m_bIsCreatedByUserCode = true;
            // With no colour given, the step starts light grey in both forms.
            m_colorUI = m_colorRD.ToColor();
        }

        #region constructor with parameters
        /// <summary>
        /// Initializes palette step with the given color and maximum value.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="color"></param>
        /// <param name="value"></param>
        public PaletteStep(ValueRangePalette owner, Color color,double value)
            : base(owner)
        {
            m_bIsCreatedByUserCode = true;
            oResultPalette = owner;
            setColor(color);
            m_dMaxValue = value;
            // The owner must not be null here, since UpdateStepsActual is called on it.
            oResultPalette.UpdateStepsActual();
        }
        #endregion
   

        internal override void ImplDispose(ChartNode param_node)
        {
            // Only a placed step whose palette and step list exist is taken out of the list. The
            // cast requires param_node to be a PaletteStep.
            if (ownerPlaced && oResultPalette != null && oResultPalette.m_listSteps != null)
                oResultPalette.m_listSteps.Remove((PaletteStep)param_node);
        }

        internal PaletteStep(ValueRangePalette param_owner, Color param_color, double param_value,bool param_bIsCreatedByPaletteContructor)
            : base(param_owner)
        {
            // This path leaves m_bIsCreatedByUserCode false, which is what separates palette-made
            // steps from user-made ones.
            m_bIsCreatedByPaletteContructor = param_bIsCreatedByPaletteContructor;

            this.setColor(param_color);
            this.m_dMaxValue = param_value;
            oResultPalette = param_owner;
            // The owner must not be null here.
            oResultPalette.UpdateStepsActual();
        }
        #endregion
        /// <summary>
        /// Sets both colour forms without notifying the chart. The Color setter sends the change
        /// notice itself.
        /// </summary>
        internal void setColor(Color param_color)
        {
            m_colorUI = param_color;
            m_colorRD = m_colorUI.ColorToRD();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Drops the palette link after base disposal, so a disposed step no longer refers to
            // its palette.
            oResultPalette = null;
        }

        internal override bool ChangeParentChartNode(IChartNodeInt param_node)
        {
            bool bRet= base.ChangeParentChartNode(param_node);

            // Becomes null when the parent is not a ValueRangePalette.
            oResultPalette = base.m_Parent as ElvaRo.WinForms.Charting.ValueRangePalette;

            return bRet;
        }
        [OnDeserialized()]
        void onAfterDeserialization(StreamingContext param_streamingContext)
        {
            // Restores the render colour that serialization skipped. Without this, a loaded step
            // would render with the default instead of its saved colour.
            this.setColor(this.m_colorUI);
        }
        /// <summary>
        /// Returns the step's text representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }    
      
    }
}
