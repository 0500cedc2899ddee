/*
 * Holds the styling of a scroll bar thumb as a chart node. A PointShapeStyle child (m_buttonShape)
 * carries the colors, gradient, border, shape and size, and the public properties read and write
 * those values. Construction builds that shape as a 10 by 10 rectangle with a grey linear
 * gradient. Whenever the node is re-parented, it takes its owning scroll bar from the parent and,
 * with auto-size on, sizes the shape to the bar. Colors are kept in two forms, System.Drawing and
 * rendering, and each setter writes both before raising the property-changed notification.
 */
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;
    using System.Windows.Forms;

    /// <summary>
    /// Represents a scroll bar thumb.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Represents a scroll bar thumb.")]
    public class ScrollThumbOptions : ChartNode
    {

        #region Variables and addressing

        /// <summary>
        /// Set to true in Init. It decides whether the shape size follows the owning bar or the
        /// stored height.
        /// </summary>
        internal bool m_bAutoSize;

        /// <summary>
        /// The child shape that the public properties map onto. It is created in InitDefaultValues
        /// and cleared by Dispose.
        /// </summary>
        internal PointShapeStyle m_buttonShape = null;

        /// <summary>
        /// The height the user set, which defaults to 20. It is kept even while auto-size overrides
        /// the shape height, so turning auto-size off restores it.
        /// </summary>
        internal double m_dHeight;

        /// <summary>
        /// This field is not serialized, so after loading it stays null until ChangeParentChartNode
        /// sets it from m_Parent.
        /// </summary>
        [NonSerialized()]
        internal ScrollBarBase ownerScrollBar = null;

        /// <summary>
        /// Only the Style setter reads this value and turns it into a shape kind.
        /// </summary>
        internal ScrollButtonStyle m_style;

        #endregion

        public ScrollThumbOptions()
          : base()
        {
            Init();
        }

        public ScrollThumbOptions(ScrollBarBase owner)
          : base(owner)
        {
            Init();
        }

        /// <summary>
        /// Init clears ownerScrollBar itself, even when an owner was passed to the constructor.
        /// ChangeParentChartNode is what fills it in later.
        /// </summary>
        private void Init()
        {

            m_bAutoSize = true;
            m_buttonShape = null;
            m_dHeight = 20;
            ownerScrollBar = null;
            InitDefaultValues();
        }

        private void InitDefaultValues()
        {

            // The shape is created with this node as its owner. Its defaults are a light-to-dark
            // grey gradient running downward, a white third color, a 10 by 10 size and a border
            // width of 1.
            m_buttonShape = new PointShapeStyle(this);
            ChartTools.AssignColor(ref m_buttonShape.m_color1, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(240, 240, 240), ref m_buttonShape.m_color1UI);
            ChartTools.AssignColor(ref m_buttonShape.m_color2, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100), ref m_buttonShape.m_color2UI);
            ChartTools.AssignColor(ref m_buttonShape.m_color3, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_buttonShape.m_color3UI);

            m_buttonShape.m_enumLinearGradientDirection = Direction.Down;
            m_buttonShape.m_enumGradientFill = GradientFillPoint.Linear;
            m_buttonShape.m_enumShape = Shape.Rectangle;
            m_buttonShape.m_dHeight = 10;
            m_buttonShape.m_dWidth = 10;
            m_buttonShape.m_dBorderWidth = 1;
        }

        /// <summary>
        /// Rebuilds each rendering color from its serialized System.Drawing color, so the two forms
        /// agree after loading. This requires m_buttonShape to have come back non-null from
        /// deserialization.
        /// </summary>
        [OnDeserialized()]
        private void DeserializationCallback(StreamingContext context)
        {
            m_buttonShape.m_color1 = ChartExtensions.ColorToRD(m_buttonShape.m_color1UI);
            m_buttonShape.m_color2 = ChartExtensions.ColorToRD(m_buttonShape.m_color2UI);
            m_buttonShape.m_color3 = ChartExtensions.ColorToRD(m_buttonShape.m_color3UI);

        }

        #region Functions related to disposal.

        /// <summary>
        /// When disposing is true, the shape is disposed. In either case the shape and owner
        /// references are dropped before the base disposes the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_buttonShape != null)
                {
                    m_buttonShape.Dispose();
                }
            }

            m_buttonShape = null;

            ownerScrollBar = null;

            base.Dispose(disposing);
        }

        #endregion
        #region Properties

        #region Functions for property Style

        /// <summary>
        /// ScrollThumbStyleNormal gives a rectangle, and every other style gives a circle. Other
        /// shape fields and the notification are left to the caller.
        /// </summary>
        private void SetStyle(ScrollButtonStyle style)
        {
            m_style = style;

            if (m_style == ScrollButtonStyle.ScrollThumbStyleNormal)
            {
                m_buttonShape.m_enumShape = Shape.Rectangle;
            }
            else
            {
                m_buttonShape.m_enumShape = Shape.Circle;
            }
        }

        #endregion
        #region Functions for property AutoSize

        /// <summary>
        /// The width follows a vertical bar, the height any other bar.
        /// </summary>
        private void SetAutoSize(bool value)
        {
            m_bAutoSize = value;
            // Example: a horizontal bar measuring 200 by 16 with auto-size on sets the shape
            // height to 16. A vertical bar sets the shape width from the bar's width instead.
            if (m_bAutoSize == true && ownerScrollBar != null)
            {
                if (ownerScrollBar is VerticalScrollBar)
                {
                    m_buttonShape.m_dWidth = ownerScrollBar.m_size.Width;
                }
                else
                {
                    m_buttonShape.m_dHeight = ownerScrollBar.m_size.Height;
                }
            }
            else
            {
                // With auto-size off, or with no owning bar yet, only the height goes back to the
                // stored value; the shape width is left as it is.
                m_buttonShape.m_dHeight = m_dHeight;
            }
        }

        #endregion

        #endregion


        #region Overrides

        /// <summary>
        /// Picks up the owning scroll bar from m_Parent on every notification, because the field
        /// is not serialized.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt child)
        {
            bool bOwnerDataModified = base.ChangeParentChartNode(child);

            // Read after the base call. A parent that is not a ScrollBarBase leaves this null,
            // which sends sizing to the stored-height branch below.
            ownerScrollBar = m_Parent as ScrollBarBase;

            bool bIsVertical = false;
            if (m_Parent is VerticalScrollBar)
            {
                bIsVertical = true;
            }

            // The shape is re-parented to this node before it is sized. Its result is ORed in, so
            // the return reports a change from either level.
            bOwnerDataModified |= m_buttonShape.ChangeParentChartNode(this);
            // Uses the same sizing rule as SetAutoSize, so the shape follows the bar each time the
            // tree is re-linked.
            if (m_bAutoSize == true && ownerScrollBar != null)
            {
                if (bIsVertical == true)
                {
                    m_buttonShape.m_dWidth = ownerScrollBar.m_size.Width;
                }
                else
                {
                    m_buttonShape.m_dHeight = ownerScrollBar.m_size.Height;
                }
            }
            else
            {
                m_buttonShape.m_dHeight = m_dHeight;
            }

            return bOwnerDataModified;
        }
        #endregion
        #region Properties (PUBLIC)

        /// <summary>
        /// Automatically size the scroll buttons. Height is set to match bar height.
        /// </summary>
        [Description("Automatically size the scroll buttons. Height is set to match bar height.")]
        public bool AutoSize
        {
            get { return m_bAutoSize; }
            set
            {
                SetAutoSize(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        [Description("Height in pixels.")]
        public double Height
        {
            get { return m_dHeight; }
            set
            {
                // Values below 1 are raised to 1, so 0.4 stores 1. With auto-size on and an owning
                // bar, the shape height tracks the bar's height instead, but the stored value is
                // still kept for later.
                if (value < 1)
                {
                    value = 1;
                }
                m_dHeight = value;

                if (m_bAutoSize == true && ownerScrollBar != null)
                {
                    m_buttonShape.m_dHeight = ownerScrollBar.m_size.Height;
                }
                else
                {
                    m_buttonShape.m_dHeight = m_dHeight;
                }


                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Colo1 1.
        /// </summary>
        [Description("Colo1 1.")]
        public System.Drawing.Color Color1
        {
            // Converts the rendering color back to a System.Drawing color, so the getter shows the
            // rendering form rather than the stored UI value.
            get { return ChartExtensions.ToColor(m_buttonShape.m_color1); }
            set
            {
                // Both forms are written together so they stay in step. The rendering form is
                // derived from the UI color.
                m_buttonShape.m_color1UI = value;
                m_buttonShape.m_color1 = ChartExtensions.ColorToRD(m_buttonShape.m_color1UI);

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Color 2.
        /// </summary>
        [Description("Color 2.")]
        public System.Drawing.Color Color2
        {
            get { return ChartExtensions.ToColor(m_buttonShape.m_color2); }
            set
            {
                m_buttonShape.m_color2UI = value;
                m_buttonShape.m_color2 = ChartExtensions.ColorToRD(m_buttonShape.m_color2UI);

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gradient fill.
        /// </summary>
        [Description("Gradient fill.")]
        public GradientFillPoint GradientFill
        {
            get { return m_buttonShape.m_enumGradientFill; }
            set 
            { 
                m_buttonShape.m_enumGradientFill = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gradient direction.
        /// </summary>
        [Description("Gradient direction.")]
        public Direction LinearGradientDirection
        {
            get { return m_buttonShape.m_enumLinearGradientDirection; }
            set 
            { 
                m_buttonShape.m_enumLinearGradientDirection = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Border width.
        /// </summary>
        [Description("Border width.")]
        public double BorderWidth
        {
            get { return m_buttonShape.m_dBorderWidth; }
            set
            {
                // Negative widths become 0, so -2 stores 0. A width of zero is allowed.
                if (value < 0)
                {
                    value = 0;
                }
                m_buttonShape.m_dBorderWidth = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Border color.
        /// </summary>
        [Description("Border color.")]
        public System.Drawing.Color BorderColor
        {
            get { return ChartExtensions.ToColor(m_buttonShape.m_colorBorder); }
            set
            {
                // Updates the border color pair in the same two-form way as Color1.
                m_buttonShape.m_colorBorderUI = value;
                m_buttonShape.m_colorBorder = ChartExtensions.ColorToRD(m_buttonShape.m_colorBorderUI);
                
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Button style.
        /// </summary>
        [Description("Button style.")]
        public ScrollButtonStyle Style
        {
            get { return m_style; }
            set
            {
                // SetStyle changes the shape kind first, and then a single notification fires.
                SetStyle(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }

}
