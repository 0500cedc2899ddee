/*
 * Holds the settings for a scroll bar's end buttons by adding an arrow icon (m_symbol) and a
 * manual width to the inherited button-shape settings. The base constructor runs its own
 * Initialize first and creates m_buttonShape; this class's Initialize then creates the icon, so
 * both shapes exist once construction ends. SetNewParent passes the new parent to the base and
 * then re-parents the icon to these options. Every property setter writes into the shape fields
 * and then calls OnPropertyChanged with an empty name. Dispose releases the icon and the button
 * shape.
 */
using System;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("Scroll button options.")]
    public class ScrollButtonOptions : ScrollThumbOptions
    {
        public ScrollButtonOptions()
        {
            Initialize();
        }

        public ScrollButtonOptions(ScrollBarBase owner)
            : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            CreateDefaultSymbol();
        }

        private void CreateDefaultSymbol()
        {
            // Default icon: an orange, black and white triangle with an edge gradient toward the
            // right, angle 30 and height 10. Its width is copied from m_dWidth, which is already
            // 10 here because field initializers run before any constructor body.
            m_symbol = new PointShapeStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_symbol.m_color1RD, ElvaRo.RenderingDefinitions.ColorRD.Orange, ref m_symbol.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_symbol.m_color2RD, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_symbol.m_color2UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_symbol.m_color3RD, ElvaRo.RenderingDefinitions.ColorRD.White, ref m_symbol.m_color3UI);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumGradientFill = GradientFillPoint.Edge;
            m_symbol.m_enumShape = Shape.Triangle;
            m_symbol.m_dAngle = 30.0;
            m_symbol.m_dHeight = 10.0;
            m_symbol.m_dWidth = m_dWidth;
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The base call caches the owning scroll bar and auto-sizes the button shape first.
            // The two results are OR-ed, so the method returns true if either parent link changed.
            bool changed = base.SetNewParent(owner);
            if (m_symbol != null)
            {
                changed |= m_symbol.SetNewParent(this);
            }
            return changed;
        }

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
            // m_buttonShape is cleared before base.Dispose runs, so the base sees null and does
            // not dispose the shape a second time.
            m_buttonShape = null;
            m_scrollBar = null;
            m_symbol = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A null icon restores the default orange triangle, so m_symbol never stays null after the
        /// Icon setter. The previous icon is disposed before the new one is stored; the same icon
        /// set again is kept.
        /// </summary>
        private void SetSymbol(PointShapeStyle symbol)
        {
            if (m_symbol != null && m_symbol != symbol)
            {
                m_symbol.Dispose();
            }
            m_symbol = symbol;
            if (m_symbol != null)
            {
                m_symbol.SetNewParent(this);
            }
            else
            {
                // The fresh default icon takes its width from the current m_dWidth, not from the
                // icon being replaced.
                CreateDefaultSymbol();
            }
        }

        /// <summary>
        /// Rebuilds the icon's three RD colors from its UI colors after deserialization, so the two
        /// forms agree. The base class does the same for the button shape in its own handler.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_symbol.m_color1RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_symbol.m_color1UI);
            m_symbol.m_color2RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_symbol.m_color2UI);
            m_symbol.m_color3RD = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_symbol.m_color3UI);
        }

        [System.ComponentModel.Description("Automatically size the scroll buttons. Width and height are set to match bar height.")]
        public bool AutoSize
        {
            get
            {
                return m_bAutoSize;
            }
            set
            {
                m_bAutoSize = value;
                // With auto-size on and a bar attached, the button becomes a square whose side is
                // the bar height, whatever the bar's orientation; a bar 16 high gives 16×16.
                // Otherwise the stored manual width and height are used.
                if (value && m_scrollBar != null)
                {
                    m_buttonShape.m_dWidth = m_scrollBar.m_size.Height;
                    m_buttonShape.m_dHeight = m_buttonShape.m_dWidth;
                }
                else
                {
                    m_buttonShape.m_dWidth = (float)m_dWidth;
                    m_buttonShape.m_dHeight = (float)m_dHeight;
                }
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Width.")]
        public double Width
        {
            get
            {
                return m_dWidth;
            }
            set
            {
                // Values below 1 are raised to 1, so 0.4 becomes 1.
                if (value < 1.0)
                {
                    value = 1.0;
                }
                m_dWidth = value;
                if (m_buttonShape != null)
                {
                    // With auto-size on, only the shape width follows the bar: a vertical bar
                    // gives its width, a horizontal bar gives its height. m_dWidth still keeps the
                    // manual value for when auto-size is turned off.
                    if (m_bAutoSize && m_scrollBar != null)
                    {
                        m_buttonShape.m_dWidth = m_scrollBar is VerticalScrollBar ? m_scrollBar.m_size.Width : m_scrollBar.m_size.Height;
                    }
                    else
                    {
                        m_buttonShape.m_dWidth = m_dWidth;
                    }
                }
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Arrow icons inside button.")]
        public PointShapeStyle Icon
        {
            get
            {
                return m_symbol;
            }
            set
            {
                SetSymbol(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// The arrow icon drawn inside the button. It is created in construction and recreated by
        /// SetSymbol when set to null.
        /// </summary>
        internal PointShapeStyle m_symbol;
        /// <summary>
        /// Manual button width, used when auto-size is off or no bar is attached.
        /// </summary>
        internal double m_dWidth = 10.0;
    }
}
