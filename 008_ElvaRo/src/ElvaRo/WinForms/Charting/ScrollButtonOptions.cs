/*
 * Extends the thumb options with an icon, a second PointShapeStyle child (m_symbol) drawn inside
 * the button, and with its own stored width. The base constructor builds the button shape first.
 * This class's Init then builds the icon, a triangle with orange, black and white colors and an
 * edge gradient. Re-parenting, disposal and deserialization each deal with both shapes. The
 * AutoSize and Width setters size the inherited button shape either from the owning scroll bar or
 * from the stored sizes.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    using System.Drawing;

    /// <summary>
    /// Scroll button options.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Scroll button options.")]
    public class ScrollButtonOptions : ScrollThumbOptions
    {

        /// <summary>
        /// The icon shape. It is replaced through the Icon property and rebuilt with defaults when
        /// that property is set to null.
        /// </summary>
        internal PointShapeStyle m_symbol = null;

        /// <summary>
        /// Field initializers run before the base constructor, so this is already 10 when
        /// InitDefaultValues copies it into the icon width.
        /// </summary>
        internal double m_dWidth = 10;

        public ScrollButtonOptions()
          : base()
        {
            Init();
        }

        public ScrollButtonOptions(ScrollBarBase owner)
          : base(owner)
        {
            Init();
        }

        private void Init()
        {
            InitDefaultValues();
        }

        private void InitDefaultValues()
        {

            // Creates a new icon owned by this node. When SetIcon leads here, the earlier icon has
            // already been disposed, so no old icon is left behind.
            m_symbol = new PointShapeStyle(this);

            ChartTools.AssignColor(ref m_symbol.m_color1, ElvaRo.RenderingDefinitions.ColorRD.Orange, ref m_symbol.m_color1UI);
            ChartTools.AssignColor(ref m_symbol.m_color2, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_symbol.m_color2UI);
            ChartTools.AssignColor(ref m_symbol.m_color3, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_symbol.m_color3UI);

            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumGradientFill = GradientFillPoint.Edge;
            m_symbol.m_enumShape = Shape.Triangle;
            m_symbol.m_dAngle = 30;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = m_dWidth;
        }

        /// <summary>
        /// The base handling re-parents the button shape and picks up the owning scroll bar. The
        /// icon is then re-parented to this node, and its result is ORed into the return value, so
        /// a change at any level is reported.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt child)
        {
            bool bOwnerDataModified = base.ChangeParentChartNode(child);

            if (m_symbol != null)
            {
                bOwnerDataModified |= m_symbol.ChangeParentChartNode(this);
            }

            return bOwnerDataModified;
        }

        #region Functions related to disposal.

        /// <summary>
        /// Disposes the icon and the button shape and then clears both references. The base Dispose
        /// then finds m_buttonShape null and does not dispose it a second time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {
                if (m_symbol != null)
                {
                    m_symbol.Dispose();
                }
                if (m_buttonShape != null)
                {
                    m_buttonShape.Dispose();
                }
            }

            m_buttonShape = null;
            ownerScrollBar = null;
            m_symbol = null;

            base.Dispose(disposing);
        }

        #endregion


        #region Properties

        #region Functions for property Icon

        /// <summary>
        /// Disposes the old icon only when a different instance replaces it, so reassigning the
        /// current icon keeps it usable. Setting null rebuilds the default icon unless the node is
        /// disposed. As a result the icon reads null only after disposal.
        /// </summary>
        private void SetIcon(PointShapeStyle value)
        {
            if (m_symbol != null && m_symbol != value)
            {
                m_symbol.Dispose();
            }

            m_symbol = value;

            if (m_symbol != null)
            {
                m_symbol.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bIsDisposed == false)
                {
                    InitDefaultValues();
                }
            }


        }

        #endregion


        #endregion


        #region Overrides

        /// <summary>
        /// Runs alongside the base class's own callback, which refreshes the button colors. This
        /// one rebuilds the icon's rendering colors from its serialized System.Drawing colors.
        /// </summary>
        [OnDeserialized()]
        private void DeserializationCallback(StreamingContext context)
        {
            m_symbol.m_color1 = ChartExtensions.ColorToRD(m_symbol.m_color1UI);
            m_symbol.m_color2 = ChartExtensions.ColorToRD(m_symbol.m_color2UI);
            m_symbol.m_color3 = ChartExtensions.ColorToRD(m_symbol.m_color3UI);

        }

        #endregion
        #region Properties (PUBLIC)

        /// <summary>
        /// Automatically size the scroll buttons. Width and height are set to match bar height.
        /// </summary>
        [Description("Automatically size the scroll buttons. Width and height are set to match bar height.")]
        public bool AutoSize
        {
            get { return m_bAutoSize; }
            set
            {
                m_bAutoSize = value;
                // With auto-size on and a known bar, the button becomes a square at the bar's
                // height: a bar 16 high gives a 16 by 16 button. Otherwise the stored width and
                // the inherited stored height apply.
                if (m_bAutoSize == true && ownerScrollBar != null)
                {
                    m_buttonShape.m_dWidth = ownerScrollBar.m_size.Height;
                    m_buttonShape.m_dHeight = m_buttonShape.m_dWidth;
                }
                else
                {
                    m_buttonShape.m_dWidth = (float)m_dWidth;
                    m_buttonShape.m_dHeight = (float)m_dHeight;
                }

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public double Width
        {
            get { return m_dWidth; }
            set
            {
                // Values below 1 become 1, so 0.5 stores 1. The clamped value is kept even while
                // auto-size decides the shape width.
                if (value < 1)
                {
                    value = 1;
                }
                m_dWidth = value;

                if (m_buttonShape != null)
                {
                    // When auto-sizing, the shape width follows the owning bar's thickness (the
                    // height of a horizontal bar, the width of a vertical one) and the stored
                    // width is kept for when auto-size is turned off.
                    if (m_bAutoSize == true && ownerScrollBar != null)
                    {
                        m_buttonShape.m_dWidth = ownerScrollBar is VerticalScrollBar ? ownerScrollBar.m_size.Width : ownerScrollBar.m_size.Height;
                    }
                    else
                    {
                        // The stored width is used when auto-size is off or no owning bar is known
                        // yet.
                        m_buttonShape.m_dWidth = m_dWidth;
                    }
                }

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Arrow icons inside button.
        /// </summary>
        [Description("Arrow icons inside button.")]
        public PointShapeStyle Icon
        {
            get { return m_symbol; }
            set
            {
                // SetIcon may dispose the previous icon, so an icon that has been replaced should
                // not be used further.
                SetIcon(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}
