/*
 * Holds shadow settings for a chart object: a color, a visibility flag and an integer offset kept
 * as a child node. The color is stored twice: m_colorUI is serialized, and m_color, the ColorRD
 * form, is not. SetColor keeps the two in step at construction, on every set and after
 * deserialization. The offset is an owned child: a replaced offset is disposed, null brings back
 * the default (1, 1), and re-parenting is passed down to it.
 */
using System;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("Shadow class shows a shadow behind it's master object.")]
    public class Shadow : ChartNode
    {
        public Shadow() : this(null)
        {
        }

        public Shadow(IChartNode owner) : base(owner)
        {
            CreateDefaultOffset();
            // Converts m_color's initial value, black with alpha 160, into the UI color and feeds
            // it back through SetColor, so both fields start as the same half-transparent black.
            SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
        }

        protected override void Dispose(bool disposing)
        {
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
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            // Default offset: 1 right and 1 down, given as integers.
            m_offset = new PointIntXY(this, 1, 1);
        }

        private void SetOffset(PointIntXY offset)
        {
            // Setting the same offset object again does not dispose it. Null creates a new default
            // offset of (1, 1) instead.
            if (m_offset != null && m_offset != offset)
            {
                m_offset.Dispose();
            }
            m_offset = offset;
            if (m_offset != null)
            {
                m_offset.SetNewParent(this);
            }
            else
            {
                CreateDefaultOffset();
            }
        }

        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_color is not serialized, so it is rebuilt here from the deserialized m_colorUI.
            SetColor(m_colorUI);
        }

        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool changed = base.SetNewParent(owner);
            if (m_offset != null)
            {
                // The offset is re-parented to this shadow, and its change flag is OR-ed into the
                // result.
                changed |= m_offset.SetNewParent(this);
            }
            return changed;
        }

        public override string ToString()
        {
            return "";
        }

        [System.ComponentModel.Description("Color.")]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                SetColor(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Is shadow visible or not.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Shadow offset from the object.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                SetOffset(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        internal Color m_colorUI;
        internal PointIntXY m_offset;
        /// <summary>
        /// Shadows are visible unless this is turned off.
        /// </summary>
        internal bool m_bVisible = true;
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Black);
    }
}
