/*
 * LineLayer is a map layer with three settings for drawing lines: whether the line width adjusts
 * by itself, a width coefficient, and a draw style. Each setter stores the value and then raises
 * ExecPropertyChanged with 16384.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// LineLayer.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("LineLayer.")]
    public class LineLayer : MapLayer
    {
        #region ==================================== CONSTRUCTION ====================================

        /// <summary>
        /// Construct
        /// </summary>
        public LineLayer()
        {
            // Both constructors call Construct, so the layer is set up the same way whether or not
            // it has an owner.
            Construct();
        }

        /// <summary>
        /// Construct
        /// </summary>
        public LineLayer(Map owner)
            : base(owner)
        {
            Construct();
        }


        /// <summary>
        /// Constructor. Used in all public constructors.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
        }

        #endregion

        #region ==================================== Border ====================================

        /// <summary>
        /// Automatically adjust line width.
        /// </summary>
        [Description("Automatically adjust line width.")]
        public bool AutoAdjustLineWidth
        {
            get
            {
                return m_bAutoAdjustLineWidth;
            }
            set
            {
                // The notification is raised on every set, even when the value does not change.
                m_bAutoAdjustLineWidth = value;
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        /// <summary>
        /// Off by default.
        /// </summary>
        internal bool m_bAutoAdjustLineWidth = false;

        /// <summary>
        /// Border style. Adjust line width.
        /// </summary>
        [Description("Border style. Adjust line width.")]
        public double LineWidthCoeff
        {
            get
            {
                return m_dLineWidthCoeff;
            }
            set
            {
                m_dLineWidthCoeff = value;
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        /// <summary>
        /// Defaults to 1.0, and the setter accepts any value with no range check.
        /// </summary>
        internal double m_dLineWidthCoeff = 1.0;

        #endregion

        #region ==================================== Draw Style ====================================

        /// <summary>
        /// Line draw type. Determine how line is drawn.
        /// </summary>
        [Description("Line draw type. Determine how line is drawn.")]
        public Map.DrawStyle LineDrawStyle
        {
            get
            {
                return m_lineDrawStyle;
            }
            set
            {
                m_lineDrawStyle = value;
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        /// <summary>
        /// Defaults to Map.DrawStyle.Options.
        /// </summary>
        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        #endregion
    }
}
