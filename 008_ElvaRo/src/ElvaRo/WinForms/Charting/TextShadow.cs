/*
 * Describes the shadow drawn behind a chart text and turns one text draw item into the extra items
 * that paint that shadow. The style picks the shape: either a single copy shifted by the drop
 * offset in the drop color, or eight copies one unit around the text in the contrast color. Each
 * color is kept twice, as a serialized System.Drawing color for the property grid and as a ColorRD
 * copy used for drawing. The set helpers and the deserialization callback keep both copies in
 * step. The offset point is a child node owned by this shadow: it is disposed when replaced and
 * reparented along with the shadow.
 */
namespace ElvaRo.WinForms.Charting
{
    using ElvaRo.WinForms.Charting.Titles;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;
    using ElvaRo.RenderingDefinitions;

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("TextShadow class shows a shadow behind it's master text.")]
    public class TextShadow : ChartNode
    {
        /// <summary>
        /// Owned child node whose X and Y are added to the text location for a drop shadow. It
        /// defaults to (1, 1).
        /// </summary>
        internal PointIntXY m_offset;
        internal TextShadowStyle m_style = TextShadowStyle.DropShadow;
        internal Color m_colorUI;
        internal Color m_contrastColorUI;
        /// <summary>
        /// The ColorRD copies are not serialized, and field initializers do not run on
        /// deserialization, so OnDeserialized rebuilds them from m_colorUI and m_contrastColorUI.
        /// Defaults are black at alpha 160 and white at alpha 100.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);
        [NonSerialized]
        internal ColorRD m_contrastColor = ColorRD.FromArgb(100, ColorRD.White);

        public TextShadow():this(null)
        {

        }
        /// <summary>
        /// Field initializers have already set the ColorRD defaults before this body runs. The body
        /// only derives the UI colors from them and creates the default offset.
        /// </summary>
        public TextShadow(IChartNode owner) : base(owner)
        {
            CreateDefaultOffset();
            m_colorUI = ChartExtensions.ToColor(m_color);
            m_contrastColorUI = ChartExtensions.ToColor(m_contrastColor);
        }

        /// <summary>
        /// The offset is disposed only on an explicit dispose, but its reference is cleared in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null) m_offset.Dispose();
            }
            m_offset = null;
            base.Dispose(disposing);
        }

        private void CreateDefaultOffset()
        {
            if (m_offset != null) m_offset.Dispose();
            m_offset = new PointIntXY(this, 1, 1);
        }

        /// <summary>
        /// An incoming offset that differs from the current one disposes the current one first,
        /// while the same instance passed again is kept alive. A non-null offset is reparented to
        /// this shadow.
        /// </summary>
        private void SetOffset(PointIntXY offset)
        {
            if ((m_offset != null) && (!ReferenceEquals(m_offset, offset))) {
                m_offset.Dispose();
            }
            m_offset = offset;
            if (m_offset != null)
            {
                m_offset.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                // Reached only for a null offset while m_bReferenceValidOpenForUse holds. Otherwise the offset stays
                // null.
                CreateDefaultOffset();
            }
        }        
        /// <summary>
        /// Stores the UI color together with its ColorRD conversion so drawing and the property
        /// grid agree. SetContrastColor does the same for the contrast pair.
        /// </summary>
        private void SetDropColor(Color color)
        {
            m_colorUI = color;
            m_color = ChartExtensions.ColorToRD(m_colorUI);
        }
        private void SetContrastColor(Color color)
        {
            m_contrastColorUI = color;
            m_contrastColor = ChartExtensions.ColorToRD(m_contrastColorUI);
        }
        /// <summary>
        /// Returns only the shadow copies, not the item itself. Each copy keeps the item's text,
        /// font, alignment and angle, changes only location and color, and passes
        /// item.m_rectFTextMeasured by reference. Example: text at (10, 20) with DropShadow and
        /// offset (1, 1) gives one copy at (11, 21). With HighContrast it gives copies at all eight
        /// neighbours, from (9, 19) to (11, 21). Any other style yields an empty array.
        /// </summary>
        internal BatchTextDrawItem[] CreateShadowStackItems(BatchTextDrawItem item)
        {
            ElvaRo.RenderingDefinitions.BatchTextDrawItem[] stackItems;
            if (m_style == TextShadowStyle.DropShadow)
            {
                stackItems = new ElvaRo.RenderingDefinitions.BatchTextDrawItem[1];
                // Reads m_offset directly, so this path relies on the offset being set.
                stackItems[0] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X + m_offset.m_iX, item.m_pnLocation.Y + m_offset.m_iY), item.m_font, m_color, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
            }
            else if (m_style == TextShadowStyle.HighContrast)
            {
                stackItems = new ElvaRo.RenderingDefinitions.BatchTextDrawItem[8];
                stackItems[0] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X + 1, item.m_pnLocation.Y + 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[1] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X - 1, item.m_pnLocation.Y + 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[2] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X + 1, item.m_pnLocation.Y - 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[3] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X - 1, item.m_pnLocation.Y - 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[4] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X + 1, item.m_pnLocation.Y), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[5] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X - 1, item.m_pnLocation.Y), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[6] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X, item.m_pnLocation.Y + 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
                stackItems[7] = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as TitleBase, item.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(item.m_pnLocation.X, item.m_pnLocation.Y - 1), item.m_font, m_contrastColor, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle, ref item.m_rectFTextMeasured);
            }
            else
            {
                stackItems = new ElvaRo.RenderingDefinitions.BatchTextDrawItem[0];
            }
            return stackItems;
        }

        /// <summary>
        /// Runs after deserialization to refill the non-serialized ColorRD fields from the restored
        /// UI colors.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            SetDropColor(m_colorUI);
            SetContrastColor(m_contrastColorUI);
        }

        /// <summary>
        /// Returns true if either this node or its offset reported a parent change. A non-null
        /// offset is always re-pointed at this shadow.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool baseChanged = base.ChangeParentChartNode(parent);
            if (m_offset != null) baseChanged |= m_offset.ChangeParentChartNode(this);
            return baseChanged;
        }

        /// <summary>
        /// With the expandable converter, the collapsed property row then shows no summary text for
        /// the shadow.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        [Description("Drop shadow color.")]
        public Color DropColor
        {
            get => (m_colorUI);

            set
            {
                // Each setter stores the new value before calling ExecPropertyChanged, so whatever that call
                // triggers reads the new value.
                SetDropColor(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        [Description("High-contrast shadow color.")]
        public Color ContrastColor
        {
            get => (m_contrastColorUI);

            set
            {
                SetContrastColor(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Any value other than DropShadow or HighContrast makes CreateShadowStackItems produce no
        /// shadow items.
        /// </summary>
        [Description("Text shadow style")]
        public TextShadowStyle Style
        {
            get => (m_style);

            set
            {
                m_style = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// The assigned point becomes owned by this shadow, and the previous one is disposed. A
        /// point shared with another node would therefore be disposed under it on the next
        /// replacement.
        /// </summary>
        [Description("Drop-shadow offset from the object.")]
        public PointIntXY DropOffset
        {
            get => (m_offset);

            set
            {
                SetOffset(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}
