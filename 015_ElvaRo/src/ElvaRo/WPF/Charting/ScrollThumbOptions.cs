/*
 * Holds the look of a scroll bar thumb as a chart node that wraps one PointShapeStyle
 * (m_buttonShape), which carries its colors, gradient, shape, border and size. Most properties
 * read and write that shape's fields directly and then call OnPropertyChanged. The size depends on
 * the parent: SetNewParent caches the owning ScrollBarBase, and while auto-size is on, the bar's
 * cross dimension is copied into the shape; otherwise the shape height follows m_dHeight. Colors
 * are kept as a UI value and an RD value, and the RD values are rebuilt from the UI values after
 * deserialization. ScrollButtonOptions derives from this class to add an icon.
 */
using System;
using System.Drawing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("Represents a scroll bar thumb.")]
    public class ScrollThumbOptions : ChartNode
    {
        public ScrollThumbOptions()
        {
            Initialize();
        }

        public ScrollThumbOptions(ScrollBarBase owner)
            : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Defaults: auto-size on and a manual height of 20. No bar is known until SetNewParent
            // supplies one.
            m_bAutoSize = true;
            m_buttonShape = null;
            m_dHeight = 20.0;
            m_scrollBar = null;
            CreateDefaultButtonShape();
        }

        private void CreateDefaultButtonShape()
        {
            // Default shape: a rectangle, 10 by 10, with a border width of 1 and a downward linear
            // gradient from light gray (240) to dark gray (100), with white as the third color.
            m_buttonShape = new PointShapeStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonShape.m_color1RD, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(240, 240, 240), ref m_buttonShape.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonShape.m_color2RD, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 100, 100), ref m_buttonShape.m_color2UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonShape.m_color3RD, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_buttonShape.m_color3UI);
            m_buttonShape.m_enumLinearGradientDirection = Direction.Down;
            m_buttonShape.m_enumGradientFill = GradientFillPoint.Linear;
            m_buttonShape.m_enumShape = Shape.Rectangle;
            m_buttonShape.m_dHeight = 10.0;
            m_buttonShape.m_dWidth = 10.0;
            m_buttonShape.m_dBorderWidth = 1.0;
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The three fill colors are rebuilt from their UI values because those are the form
            // the setters keep in step with the RD values.
            m_buttonShape.m_color1RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_buttonShape.m_color1UI);
            m_buttonShape.m_color2RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_buttonShape.m_color2UI);
            m_buttonShape.m_color3RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_buttonShape.m_color3UI);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The shape is disposed only on an explicit dispose; on the finalizer path the
                // references are just dropped.
                if (m_buttonShape != null)
                {
                    m_buttonShape.Dispose();
                }
            }
            m_buttonShape = null;
            m_scrollBar = null;
            base.Dispose(disposing);
        }

        private void SetStyle(ScrollButtonStyle style)
        {
            m_style = style;
            // Only Rectangle maps to a rectangle shape; every other ScrollButtonStyle value
            // produces a circle.
            if (m_style == ScrollButtonStyle.Rectangle)
            {
                m_buttonShape.m_enumShape = Shape.Rectangle;
            }
            else
            {
                m_buttonShape.m_enumShape = Shape.Circle;
            }
        }

        private void SetAutoSize(bool autoSize)
        {
            m_bAutoSize = autoSize;
            // Only the cross-axis dimension is synced. A vertical bar sets the shape width to the
            // bar width; a horizontal bar 18 high sets the shape height to 18. The other dimension
            // keeps its value. Turning auto-size off restores only the height from m_dHeight.
            if (m_bAutoSize && m_scrollBar != null)
            {
                if (m_scrollBar is VerticalScrollBar)
                {
                    m_buttonShape.m_dWidth = m_scrollBar.m_size.Width;
                }
                else
                {
                    m_buttonShape.m_dHeight = m_scrollBar.m_size.Height;
                }
            }
            else
            {
                m_buttonShape.m_dHeight = m_dHeight;
            }
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The base call runs first so that m_Parent is already the new owner when it is cast.
            // A parent that is not a ScrollBarBase leaves m_scrollBar null, which selects the
            // manual-height branch below.
            bool changed = base.SetNewParent(owner);
            m_scrollBar = m_Parent as ScrollBarBase;
            bool isVertical = false;
            if (m_Parent is VerticalScrollBar)
            {
                isVertical = true;
            }
            // The shape is re-parented to this node before its size is adjusted. Its result is
            // OR-ed in, so a change at either level is reported.
            changed |= m_buttonShape.SetNewParent(this);
            if (m_bAutoSize && m_scrollBar != null)
            {
                if (isVertical)
                {
                    m_buttonShape.m_dWidth = m_scrollBar.m_size.Width;
                }
                else
                {
                    m_buttonShape.m_dHeight = m_scrollBar.m_size.Height;
                }
            }
            else
            {
                m_buttonShape.m_dHeight = m_dHeight;
            }
            return changed;
        }

        [System.ComponentModel.Description("Automatically size the scroll buttons. Height is set to match bar height.")]
        public bool AutoSize
        {
            get
            {
                return m_bAutoSize;
            }
            set
            {
                SetAutoSize(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Height in pixels.")]
        public double Height
        {
            get
            {
                return m_dHeight;
            }
            set
            {
                // Values below 1 are raised to 1, so the shape never gets a zero or negative
                // manual height.
                if (value < 1.0)
                {
                    value = 1.0;
                }
                m_dHeight = value;
                // While auto-size is on, the shape height comes from the bar height here whatever
                // the bar's orientation. The clamped value is still stored in m_dHeight for later
                // manual use.
                if (m_bAutoSize && m_scrollBar != null)
                {
                    m_buttonShape.m_dHeight = m_scrollBar.m_size.Height;
                }
                else
                {
                    m_buttonShape.m_dHeight = m_dHeight;
                }
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Colo1 1.")]
        public System.Windows.Media.Color Color1
        {
            get
            {
                // The getter converts from the RD value. The setter writes both the UI and the RD
                // value so that they stay equal.
                return ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonShape.m_color1RD);
            }
            set
            {
                m_buttonShape.m_color1UI = value;
                m_buttonShape.m_color1RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Color 2.")]
        public System.Windows.Media.Color Color2
        {
            get
            {
                return ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonShape.m_color2RD);
            }
            set
            {
                m_buttonShape.m_color2UI = value;
                m_buttonShape.m_color2RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Gradient fill.")]
        public GradientFillPoint GradientFill
        {
            get
            {
                return m_buttonShape.m_enumGradientFill;
            }
            set
            {
                m_buttonShape.m_enumGradientFill = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Gradient direction.")]
        public Direction LinearGradientDirection
        {
            get
            {
                return m_buttonShape.m_enumLinearGradientDirection;
            }
            set
            {
                m_buttonShape.m_enumLinearGradientDirection = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Border width.")]
        public double BorderWidth
        {
            get
            {
                return m_buttonShape.m_dBorderWidth;
            }
            set
            {
                // Negatives become 0; unlike Height, a zero border width is allowed.
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_buttonShape.m_dBorderWidth = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Border color.")]
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                return ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonShape.m_colorBorderRD);
            }
            set
            {
                m_buttonShape.m_colorBorderUI = value;
                m_buttonShape.m_colorBorderRD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Button style.")]
        public ScrollButtonStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                SetStyle(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Whether the shape size follows the owning bar instead of m_dHeight.
        /// </summary>
        internal bool m_bAutoSize;
        /// <summary>
        /// The shape that holds the thumb's drawing settings. This node owns it and disposes it.
        /// </summary>
        internal PointShapeStyle m_buttonShape;
        internal double m_dHeight;
        /// <summary>
        /// Not serialized, so it is null after deserialization until SetNewParent is called again;
        /// until then the sizing code takes the manual branches.
        /// </summary>
        [NonSerialized]
        internal ScrollBarBase m_scrollBar;
        /// <summary>
        /// The last style set through Style; the shape kind itself lives in
        /// m_buttonShape.m_enumShape.
        /// </summary>
        internal ScrollButtonStyle m_style;
    }
}
