/*
 * LineOptions is a chart node that owns a LineStyle and a MapItemTitle label style. Both are
 * created in Construct and disposed together. Each property setter stores the new style, moves a
 * non-null style under this node, and then raises ExecPropertyChanged with 16384.
 * ChangeParentChartNode recreates a missing style before re-parenting both, so the node never ends
 * up with a null style after moving. ToString returns an empty string.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Line Options.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Line Options.")]
    public class LineOptions : ChartNode
    {
        #region ==================================== CONSTRUCTION ====================================

        /// <summary>
        /// Construct
        /// </summary>
        public LineOptions()
        {
            // Construct runs from both constructors, so every instance starts with both styles.
            Construct();
        }

        /// <summary>
        /// Construct
        /// </summary>
        public LineOptions(Map owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Destroy
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Both styles are disposed only on an explicit dispose; the references are cleared on
            // both paths.
            if (disposing)
            {
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                if (m_itemNameTextStyle != null)
                {
                    m_itemNameTextStyle.Dispose();
                }
            }
            m_lineStyle = null;
            m_itemNameTextStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Constructor. Used in all public constructors.
        /// </summary>
        protected virtual void Construct()
        {
            CreateLineStyle();
            CreateLabelStyle();
        }
        #endregion

        #region ==================================== LineStyle ====================================

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                SetLineStyle(value);
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }

        internal LineStyle m_lineStyle;
        private void SetLineStyle(LineStyle lineStyle)
        {
            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
            {
                // A supplied line style is re-parented to this node so that its changes are
                // reported here.
                m_lineStyle.ChangeParentChartNode(this);
                return;
            }
            // Null clears the style, and it is only replaced with a new default when m_bReferenceValidOpenForUse holds.
            if (m_bReferenceValidOpenForUse)
            {
                CreateLineStyle();
            }
        }
        private void CreateLineStyle()
        {
            m_lineStyle = new LineStyle(this);
        }
        #endregion

        #region ==================================== LabelStyle ====================================

        /// <summary>
        /// Label style.
        /// </summary>
        [Description("Label style.")]
        public MapItemTitle LabelStyle
        {
            get
            {
                return m_itemNameTextStyle;
            }
            set
            {
                SetLabelStyle(value);
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }

        internal MapItemTitle m_itemNameTextStyle;
        private void SetLabelStyle(MapItemTitle labelStyle)
        {
            m_itemNameTextStyle = labelStyle;
            if (m_itemNameTextStyle != null)
            {
                // A supplied label style is re-parented to this node in the same way as the line
                // style.
                m_itemNameTextStyle.ChangeParentChartNode(this);
                return;
            }
            // Same rule as the line style: a null label style is replaced with a new default only
            // when m_bReferenceValidOpenForUse holds.
            if (m_bReferenceValidOpenForUse)
            {
                CreateLabelStyle();
            }
        }
        private void CreateLabelStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this);
        }
        #endregion

        #region ==================================== ToString ====================================

        /// <summary>
        ///  ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Always returns an empty string, whatever the styles hold.
            return "";
        }

        #endregion

        #region ==================================== Хихецы для синхронизации редактирования свойств ====================================

        internal override bool ChangeParentChartNode(IChartNodeInt newParent)
        {
            bool flag = base.ChangeParentChartNode(newParent);
            // Missing styles are recreated with this node as owner, so both are non-null before
            // they are re-parented.
            if (m_lineStyle == null)
            {
                m_lineStyle = new LineStyle(this);
            }
            if (m_itemNameTextStyle == null)
            {
                m_itemNameTextStyle = new MapItemTitle(this);
            }
            // The non-short-circuit | runs both re-parent calls even when an earlier one returned
            // true; the result is true if any of the three calls returned true.
            return flag | m_lineStyle.ChangeParentChartNode(this) | m_itemNameTextStyle.ChangeParentChartNode(this);
        }
        #endregion
    }
}
