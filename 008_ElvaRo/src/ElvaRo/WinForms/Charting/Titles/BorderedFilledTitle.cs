/*
 * Extends the base title with an owned Fill and Border, both built with defaults at construction
 * and disposed when replaced or when the title is disposed. The Border and Fill setters swap the
 * owned object, attach the new one to this title and then raise ExecPropertyChanged.
 * ChangeParentChartNode passes parent changes on to them and rebuilds both when the border is
 * missing. Transient fields are excluded from serialization and restored in OnDeserialized, which
 * also rebuilds border and fill rendering colors from their UI colors.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
    using ElvaRo.RenderingDefinitions;
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [Serializable, Description("Bordered, filled title. Used for creating titles with borders and fill."), TypeConverter(typeof(ExpandableObjectConverter))]
    public class BorderedFilledTitle : TitleBase
    {
        internal Border m_border;
        internal Fill m_fill;
        internal bool m_bInitialized = true; // read by the series titles' offset setters: a null offset is replaced by a new one
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointDouble2D natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(double.NaN, double.NaN);
        [NonSerialized]
        internal int natzm;
        [NonSerialized]
        internal int natzn;
        // Measured text size, cached by the chart and axis layout code; (-1, -1) until measured.
        [NonSerialized]
        internal SizeFloat natzw = new SizeFloat(-1, -1);

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Field initializers do not run for [NonSerialized] fields during deserialization.
            // Without these two lines, natzo and natzw would keep their default values instead of
            // the NaN and (-1, -1) markers.
            natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(double.NaN, double.NaN);
            natzw = new SizeFloat(-1, -1);
            // Rendering colors are recomputed from the UI colors, so after loading they match the
            // UI values. m_border and m_fill are dereferenced without a check, so both must come
            // back from the stream non-null.
            m_border.m_color1 = ChartExtensions.ColorToRD(m_border.m_color1UI);
            m_border.m_color2 = ChartExtensions.ColorToRD(m_border.m_color2UI);
            m_fill.m_color = ChartExtensions.ColorToRD(m_fill.m_colorUI);
            m_fill.m_colorGradient = ChartExtensions.ColorToRD(m_fill.m_colorGradientUI);
        }

        public BorderedFilledTitle() : this(null)
        {
        }

        /// <summary>
        /// Subclasses that call base(owner) land here and get the mytnx font preset.
        /// </summary>
        public BorderedFilledTitle(IChartNode owner) : this(owner, global::gtaxp.mytnx)
        {
        }

        internal BorderedFilledTitle(IChartNode owner, global::gtaxp fontPreset) : base(owner, fontPreset)
        {
            // This runs after the base constructor, so fill and border exist before any subclass
            // constructor body executes.
            CreateFillAndBorder();
        }

        protected override void Dispose(bool disposing)
        {
            // Fill and border are disposed only on explicit disposal; both references are cleared
            // either way before the base cleanup.
            if (disposing)
            {
                if (this.m_fill != null)
                {
                    this.m_fill.Dispose();
                }
                if (this.m_border != null)
                {
                    this.m_border.Dispose();
                }
            }
            this.m_border = null;
            this.m_fill = null;
            base.Dispose(disposing);
        }

        private void CreateFillAndBorder()
        {
            this.CreateFill();
            this.CreateBorder();
        }

        protected virtual void CreateFill()
        {
            // Disposing the old fill first lets CreateFill be called again, as
            // ChangeParentChartNode does, without leaving the previous fill undisposed.
            if (this.m_fill != null)
            {
                this.m_fill.Dispose();
            }
            this.m_fill = new Fill(this);
            ChartTools.AssignColor(ref this.m_fill.m_color, ColorRD.FromArgb(120, ColorRD.White), ref this.m_fill.m_colorUI);
            ChartTools.AssignColor(ref this.m_fill.m_colorGradient, ColorRD.FromArgb(120, ColorRD.Gray), ref this.m_fill.m_colorGradientUI);
            this.m_fill.m_dGradientDirection = 270.0;
            // Colors and gradient direction are preset, but with style None the title starts with
            // those fill settings alongside a border whose style is also None.
            this.m_fill.m_enumStyle = RectFillStyle.None;
        }

        protected virtual void CreateBorder()
        {
            if (this.m_border != null)
            {
                this.m_border.Dispose();
            }
            this.m_border = new Border(this);
            this.m_border.m_style = ElvaRo.WinForms.Charting.BorderType.None;
            this.m_border.m_dWidth = 3.0;
            ChartTools.AssignColor(ref this.m_border.m_color1, ColorRD.FromArgb(180, ColorRD.Silver), ref this.m_border.m_color1UI);
            ChartTools.AssignColor(ref this.m_border.m_color2, ColorRD.FromArgb(180, ColorRD.Black), ref this.m_border.m_color2UI);
        }

        /// <summary>
        /// Same-instance assignment keeps the border alive. Null creates a default border only
        /// while m_bReferenceValidOpenForUse is set.
        /// </summary>
        private void SetBorder(Border border)
        {
            if ((this.m_border != null) && !ReferenceEquals(this.m_border, border))
            {
                this.m_border.Dispose();
            }
            this.m_border = border;
            if (this.m_border != null)
            {
                // This runs even when the same border is reassigned, re-attaching it; SetFill
                // below does nothing in that case.
                this.m_border.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                this.CreateBorder();
            }
        }

        /// <summary>
        /// Does nothing when the same fill is assigned again. Null creates a default fill only
        /// while m_bReferenceValidOpenForUse is set.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (!ReferenceEquals(this.m_fill, fill))
            {
                if (this.m_fill != null)
                {
                    this.m_fill.Dispose();
                }
                this.m_fill = fill;
                if (this.m_fill != null)
                {
                    this.m_fill.ChangeParentChartNode(this);
                }
                else if (m_bReferenceValidOpenForUse)
                {
                    this.CreateFill();
                }
            }
        }

        internal override void FreeDrawData()
        {
            if (this.m_fill != null)
            {
                // Only the fill's brushes are released; the Fill object and its settings remain,
                // and the border is not touched here.
                this.m_fill.DisposeBrushes();
            }
            base.FreeDrawData();
        }

        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // The click point is recorded as the drag start for this title.
            m_iStartItemPaddleXPos = m_iMouseXClick;
            m_iStartItemPaddleYPos = m_iMouseYClick;
            // Example: m_rectDraw X of 100 and Width of 51 give a center of 125.5, which truncates
            // to 125. A click at x 110 then stores natzm = 15. natzn is computed the same way
            // vertically.
            natzm = (int)(m_rectDraw.X + (m_rectDraw.Width / 2f)) - m_iMouseXClick;
            natzn = (int)(m_rectDraw.Y + (m_rectDraw.Height / 2f)) - m_iMouseYClick;
        }

        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool flag = base.ChangeParentChartNode(parent);
            // With no border, fill and border are both rebuilt from defaults (CreateFill disposes
            // any current fill), and a change is always reported.
            if (this.m_border == null)
            {
                this.CreateFillAndBorder();
                flag = true;
            }
            else
            {
                flag |= m_border.ChangeParentChartNode(this);
                // A border without a fill leaves the fill null; the fill is not recreated on this
                // path.
                if (this.m_fill != null)
                {
                    flag |= this.m_fill.ChangeParentChartNode(this);
                }
            }
            return flag;
        }

        [Description("Border around the object.")]
        public Border Border
        {
            get
            {
                return this.m_border;
            }

            set
            {
                this.SetBorder(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return this.m_fill;
            }

            set
            {
                // SetFill runs first, then the change notification is raised, even when the same
                // fill was assigned and SetFill did nothing.
                this.SetFill(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}
