using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using FontRD = ElvaRo.RenderingDefinitions.SharedFont;

namespace ElvaRo.WinForms.Charting.Titles
{
    /// <summary>
    /// Base class of all titles.
    /// </summary>
    [Serializable]
    [Description("Base class for titles.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public abstract class TitleBase : DraggableObject
    {
        /// <summary>
        /// Title rectangle, recalculated for each graphics context.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectDraw = RectangleRD.Empty;
        /// <summary>
        /// Title rectangle, recalculated for each graphics context.
        /// Same as m_rectDraw but as a serializable rectangle.
        /// </summary>
        internal RectangleXY m_rectDrawUI;
        // m_rectDrawDX, UpdateDrawRectWPF: the chart's title pass (LightningChart.XYAndMapRendering) keeps the title rectangle of the last
        // Direct3D pass and refreshes m_rectDrawUI from m_rectDraw (the constructor's same conversion).
        [NonSerialized] internal RectangleRD m_rectDrawDX = RectangleRD.Empty;
        internal void UpdateDrawRectWPF()
        {
            m_rectDrawUI = ChartTools.FromRD(m_rectDraw);
        }
        /// <summary>
        /// Title color, from base colors.
        /// </summary>
        [NonSerialized] internal ColorRD m_color = DefaultColors.Title.ToColorRD();
        /// <summary>
        /// Title color.
        /// </summary>
        internal Color m_colorUI;
        /// <summary>
        /// Text to display.
        /// </summary>
        internal string m_strTitleText = "";
        /// <summary>
        /// Text shadow.
        /// </summary>
        internal TextShadow m_shadow = null;
        /// <summary>
        /// Title rotation angle, in degrees.
        /// </summary>
        internal double m_dAngle = 0;
        [NonSerialized] internal float m_fLayoutValue;
        /// <summary>
        /// Cached layout value; -1 when it must be recalculated.
        /// </summary>
        [NonSerialized] internal float m_fCachedSize = -1;
        /// <summary>
        /// Font, from base ones.
        /// </summary>
        [NonSerialized] internal FontRD m_font;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_rectDrawUI.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectPlacement = RectangleRD.Empty;
        /// <summary>
        /// Font.
        /// </summary>
        internal Font m_fontRef;
        /// <summary>
        /// Cached text rectangle.
        /// </summary>
        [NonSerialized] internal RectangleRD m_rectText = RectangleRD.Empty;
        /// <summary>
        /// CreateFont derives the default font from this usage, so a null Font assignment falls
        /// back to the font for this usage.
        /// </summary>
        internal global::gtaxp m_fontUsage = global::gtaxp.mytnx;
        /// <summary>
        /// Dummy constructor.
        /// </summary>
        public TitleBase() : this(null, global::gtaxp.mytnx) { }
        /// <summary>
        /// Dummy constructor.
        /// </summary>
        public TitleBase(IChartNode owner) : this(owner, global::gtaxp.mytnx) { }
        /// <summary>
        /// Constructor.
        /// </summary>
        internal TitleBase(IChartNode owner, global::gtaxp fontUsage) : base(owner)
        {
            this.m_colorUI = m_color.ToColor();
            this.m_rectDrawUI = ChartTools.FromRD(m_rectDraw);
            // Must be assigned before m_construct, because CreateFont reads it.
            m_fontUsage = fontUsage;
            m_construct();
        }
        /// <summary>
        /// Constructor helper.
        /// </summary>
        private void m_construct()
        {
            this.CreateShadow();
            CreateFont();
            // Refresh the serializable copies so they match m_rectDraw and m_color as they stand
            // after construction.
            this.m_rectDrawUI = ChartTools.FromRD(m_rectDraw);
            this.m_colorUI = m_color.ToColor();
        }
        /// <summary>
        /// Creates title shadow object.
        /// </summary>
        protected virtual void CreateShadow()
        {
            // Any existing shadow is disposed before being replaced, so calling this again does
            // not leak the old one.
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new TextShadow(this);
        }
        /// <summary>
        /// Creates title label font.
        /// </summary>
        protected virtual void CreateFont()
        {
            m_ioCreateFont(global::gtaxq.uwaha(m_fontUsage));
        }
        /// <summary>
        /// Initialize with specified font.
        /// </summary>
        internal void m_ioCreateFont(FontRD newFont)
        {
            // The title owns the Font in m_fontRef; the old one is disposed before a new one is
            // derived from newFont.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
                m_fontRef = null;
            }
            m_font = newFont;
            m_fontRef = m_font.ToFont(this);
        }
        /// <summary>
        /// Sets the given color to member objects.
        /// </summary>
        private void m_ioSetColor(Color newColor)
        {
            this.m_colorUI = newColor;
            m_color = m_colorUI.ToColorRD();
        }
        #region IDisposable
        /// <summary>
        /// Font and shadow are disposed only on an explicit Dispose; the references are cleared on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing unmanaged resources
            if (disposing)
            {
                // Managed
                if (m_fontRef != null)
                {
                    m_fontRef.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
            }
            // Unmanaged or common - always disposed
            m_fontRef = null;
            m_font = null;
            m_shadow = null;
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Setter for member. Manages disposition if required.
        /// </summary>
        private void m_ioSetShadow(TextShadow newShadow)
        {
            // Re-assigning the current shadow keeps it from being disposed. A null value is
            // replaced by a new default shadow, so m_shadow is not left null here.
            if (m_shadow != newShadow && m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = newShadow;
            if (m_shadow != null)
            {
                m_shadow.ChangeParentChartNode(this);
            }
            else
            {
                CreateShadow();
            }
        }
        /// <summary>
        /// Method is called after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized state from serialized fields: cached sizes are reset for
            // recalculation, the font is derived from m_fontRef and both rectangles from
            // m_rectDrawUI.
            m_fCachedSize = -1.0f;
            m_rectPlacement = ChartTools.FromWpf(m_rectDrawUI);
            m_rectText = RectangleRD.Empty;
            m_font = m_fontRef.ToFontInfo();
            m_rectDraw = ChartTools.FromWpf(m_rectDrawUI);
            // Passing the stored color back restores m_color, which is not serialized.
            m_ioSetColor(m_colorUI);
        }
        /// <summary>
        /// Checks whether given point (Px-coordinate) is inside addressable area of the object.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="useDIP">Determines which dimension (screen size) is used for the test. Default=false = pixels, true=Device Independent Pixels (96dpi).</param>
        /// <returns>True if point is over object, false if not.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Update coordinates as DIP - device independent pixels (96dpi)?
            if (useDIP) UserInteractiveObject.DipToPixels(ref x, ref y);
            // For a rotated title the point is rotated by the angle around the centre of
            // m_rectDraw, so the axis-aligned test below applies to the rotated text. An angle of
            // 0 skips this.
            if (m_dAngle != 0)
            {
                // Adjust coordinates by rotating the point -angle.
                float cx = (m_rectDraw.Left + m_rectDraw.Right) / 2;
                float cy = (m_rectDraw.Top + m_rectDraw.Bottom) / 2;
                // Move origin to the center of the text.
                PointFloat center = new PointFloat(x - cx, y - cy);
                // Rotate the origin by -Angle
                PointFloat rotated = MathRoutines.Rotate(center, MathRoutines.DegreesAsRadians(m_dAngle));
                // Restore the rotated origin (point) back
                x = (int)(rotated.X + cx);
                y = (int)(rotated.Y + cy);
            }

            // An empty draw rectangle, as before drawing or after FreeDrawData, never counts as a
            // hit. Points on the edges count as inside.
            if (m_rectDraw != RectangleRD.Empty && m_rectDraw.Left <= x && x <= m_rectDraw.Right && m_rectDraw.Top <= y && y <= m_rectDraw.Bottom)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets start position for moving the item as current mouse position.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // Drag starts from the left edge at the vertical centre; with nothing drawn, the base
            // start position is kept.
            if (m_rectDraw != RectangleRD.Empty)
            {
                m_iStartItemPaddleXPos = (int)m_rectDraw.Left;
                m_iStartItemPaddleYPos = (int)(m_rectDraw.Top + m_rectDraw.Height / 2);
            }
            m_iMouseXDiffer = 0;
            m_iMouseYDiffer = 0;
        }
        /// <summary>
        /// Adjusts title color, font.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt node)
        {
            bool modified = base.ChangeParentChartNode(node);
            // Without a shadow the object is rebuilt in full and reported as modified.
            if (m_shadow == null)
            {
                m_construct();
                modified = true;
            }
            else
            {
                modified |= m_shadow.ChangeParentChartNode(this);
            }
            return modified;
        }
        /// <summary>
        /// Free draw data - due to zooming effect when there is no need to draw.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            // With the draw rectangle empty, IsPositionOver returns false until the title is laid
            // out again.
            m_rectDraw = RectangleRD.Empty;
            m_rectText = RectangleRD.Empty;
        }
        /// <summary>
        /// Gets and sets whether the title is visible.
        /// </summary>
        [DefaultValue(true)]
        [Description("Is title visible or not.")]
        public bool Visible
        {
            get { return m_bVisible; }
            // Visible, Font and Angle pass 65536, Text passes 65552, and Color and Shadow pass 0.
            set { m_bVisible = value; ExecPropertyChanged(this, this, 65536, null); }
        }

        /// <summary>
        /// The font used to display the text of the title.
        /// </summary>
        [Description("Title font.")]
        public Font Font
        {
            get
            {
                // Created from m_font on first read when no Font object is held.
                if (m_fontRef == null)
                {
                    m_fontRef = m_font.ToFont(this);
                }
                return m_fontRef;
            }
            set
            {
                // An assigned Font becomes owned by the title: the previous one is disposed unless
                // the same instance is assigned again. Null restores the default font for
                // m_fontUsage.
                if (m_fontRef != null && m_fontRef != value)
                {
                    m_fontRef.Dispose();
                }
                m_fontRef = value;
                if (m_fontRef == null)
                {
                    CreateFont();
                }
                else
                {
                    m_font = m_fontRef.ToFontInfo();
                }
                // Force re-layout of title and adjustments if needed
                m_rectText = RectangleRD.Empty;
                m_fCachedSize = -1.0f;
                ExecPropertyChanged(this, this, 65536, null);
            }
        }

        /// <summary>
        /// Returns drawing rectangle of title object (read only).
        /// </summary>
        [Description("Title draw rectangle (read only).")]
        public RectangleXY DrawRectangle { get { return ChartTools.FromRD(m_rectDraw); } }

        /// <summary>
        /// Gets and sets the title color.
        /// </summary>
        [Description("Color.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                m_ioSetColor(value);
                ExecPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Title shadow.
        /// </summary>
        [Description("Shadow below the text.")]
        public TextShadow Shadow
        {
            get { return m_shadow; }
            set { m_ioSetShadow(value); ExecPropertyChanged(this, this, 0, null); }
        }

        /// <summary>
        /// Gets and sets title rotation angle.
        /// </summary>
        [Description("Text rotation angle, in degrees.\nThe rotation is applied around text center point.")]
        [DefaultValue(typeof(double), "0")]
        public double Angle
        {
            get { return m_dAngle; }
            set
            {
                // The angle changes the laid-out size, so the cached size is invalidated.
                m_dAngle = value;
                m_fCachedSize = -1.0f;
                ExecPropertyChanged(this, this, 65536, null);
            }
        }

        /// <summary>
        /// Gets and sets the title itself.
        /// </summary>
        [DefaultValue("Title")]
        [Description("Title text.")]
        public string Text
        {
            get { return m_strTitleText; }
            set
            {
                m_strTitleText = value;
                m_rectText = RectangleRD.Empty;
                m_fCachedSize = -1.0f;
                ExecPropertyChanged(this, this, 65552, null);
            }
        }
    }
}
