/*
 * Describes a shadow drawn behind a chart text. On request it turns one tcwui text into the shadow
 * copies to draw, chosen by a style, a drop offset and two colors. Each color is kept twice, once
 * as a System.Drawing.Color that is serialized and exposed by the properties, and once as a
 * NonSerialized ColorRD used in the shadow copies. The setters and the deserialization hook keep
 * each pair in step through tcwxo. The offset is a child node that this object replaces and
 * disposes.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("TextShadow class shows a shadow behind it's master text.")]
    public class TextShadow : ChartNode
    {
        internal PointIntXY m_offset;
        internal Color m_colorUI;
        internal Color m_contrastColorUI;
        internal TextShadowStyle m_style = TextShadowStyle.DropShadow;

        /// <summary>
        /// The rendering colors are not serialized, so OnDeserialized has to rebuild them from
        /// m_colorUI and m_contrastColorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);
        [NonSerialized]
        internal ColorRD m_contrastColor = ColorRD.FromArgb(100, ColorRD.White);

        /// <summary>
        /// Constructor.
        /// </summary>
        public TextShadow() : this(null)
        {
        }
        /// <summary>
        /// Builds the default (1, 1) offset and derives the serialized colors from the rendering
        /// defaults (alpha 160 black, alpha 100 white), so both copies of each color start out
        /// matching.
        /// </summary>
        public TextShadow(IChartNode owner) : base(owner)
        {
            CreateDefaultOffset();
            m_colorUI = tcwxo.hqdsy(m_color);
            m_contrastColorUI = tcwxo.hqdsy(m_contrastColor);
        }
        /// <summary>
        /// <para>Releases the resources allocated for this </para>
        /// <para>instance.</para>
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            // The offset is disposed only on an explicit dispose, but the reference is dropped in
            // both paths, so a later ysrit call skips it.
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
            }
            m_offset = null;
            base.Dispose(disposing);
        }
        private void CreateDefaultOffset()
        {
            // Releases any current offset before replacing it with one that is one unit right and
            // one unit down.
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 1, 1);
        }
        private void SetOffset(PointIntXY offset)
        {
            // The same instance is not disposed, so assigning the current offset again leaves it
            // usable. A new offset is attached through ysrit(this), and null falls back to a fresh
            // default, so the getter does not return null afterwards.
            if ((m_offset != null) && (m_offset != offset))
            {
                m_offset.Dispose();
            }
            m_offset = offset;
            if (m_offset != null)
            {
                m_offset.ysrit(this);
            }
            else
            {
                CreateDefaultOffset();
            }
        }
        private void SetDropColor(Color color)
        {
            // The UI color is the source, and in this class the rendering color is only ever
            // derived from it through tcwxo.hqdsx.
            m_colorUI = color;
            m_color = tcwxo.hqdsx(m_colorUI);
        }
        private void SetContrastColor(Color color)
        {
            m_contrastColorUI = color;
            m_contrastColor = tcwxo.hqdsx(m_contrastColorUI);
        }
        internal tcwui[] CreateShadowTexts(tcwui text)
        {
            tcwui[] shadows;
            // DropShadow yields one copy moved by the offset in m_color; for example, text at (10,
            // 20) with the default (1, 1) offset gives a shadow at (11, 21). HighContrast ignores
            // the offset and yields eight copies in m_contrastColor, one at each of the eight
            // one-unit neighbors, so they ring the text. Any other style yields an empty array.
            // Every copy keeps the source's other fields and differs only in position and color.
            if (m_style == TextShadowStyle.DropShadow)
            {
                shadows = new tcwui[] { 
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X + m_offset.m_iX, text.fppvq.Y + m_offset.m_iY), text.fppvr, m_color, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw) };

            }
            else if (m_style == TextShadowStyle.HighContrast)
            {
                shadows = new tcwui[] { 
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X + 1f, text.fppvq.Y + 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X - 1f, text.fppvq.Y + 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X + 1f, text.fppvq.Y - 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X - 1f, text.fppvq.Y - 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X + 1f, text.fppvq.Y), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X - 1f, text.fppvq.Y), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X, text.fppvq.Y + 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw),
                    new tcwui(text, text.fppvy as Titles.TitleBase, text.fppvp, new ElvaRo.RenderingDefinitions.PointFloat(text.fppvq.X, text.fppvq.Y - 1f), text.fppvr, m_contrastColor, text.fppvt, text.fppvu, text.fppvv, ref text.fppvw)};
            }
            else
            {
                shadows = new tcwui[0];
            }
            return shadows;
        }
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // After deserialization the NonSerialized rendering colors would not match the
            // restored UI colors, so both are recomputed from them.
            SetDropColor(m_colorUI);
            SetContrastColor(m_contrastColorUI);
        }
        internal override bool ysrit(IChartNodeInt owner)
        {
            // The |= operator, unlike ||, always runs the offset's ysrit even when the base
            // already reported a change, and the result is true if either call reported one.
            bool changed = base.ysrit(owner);
            if (m_offset != null)
            {
                changed |= m_offset.ysrit(this);
            }
            return changed;
        }
        /// <summary>
        /// <para>Returns a string that represents the current </para>
        /// <para>object.</para>
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        [Description("Drop shadow color.")]
        public Color DropColor
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                // Each setter stores the new value first and then calls ysris, so that call runs
                // against the updated state.
                SetDropColor(value);
                ysris(this, this, 0u, "");
            }
        }
        [Description("High-contrast shadow color.")]
        public Color ContrastColor
        {
            get
            {
                return m_contrastColorUI;
            }
            set
            {
                SetContrastColor(value);
                ysris(this, this, 0u, "");
            }
        }
        [Description("Text shadow style")]
        [DefaultValue(TextShadowStyle.DropShadow)]
        public TextShadowStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
                ysris(this, this, 0u, "");
            }
        }
        [Description("Drop-shadow offset from the object.")]
        public PointIntXY DropOffset
        {
            get
            {
                return m_offset;
            }
            set
            {
                SetOffset(value);
                ysris(this, this, 0u, "");
            }
        }
    }
}
