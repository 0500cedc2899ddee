/*
 * Represents a two-dimensional float size as a chart node. The owner constructor stores width and
 * height as given. The owner-less constructor, SetValues and the setters change negatives to 0
 * first. Only the setters and SetValues call OnPropertyChanged.
 */
using System;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("2D size.")]
    public class SizeFloatXY : ChartNode
    {
        public SizeFloatXY(IChartNode owner,
                           float width,
                           float height)
            : base(owner)
        {
            // The values are stored as passed, with no clamp to 0.
            m_fWidth = width;
            m_fHeight = height;
        }

        public SizeFloatXY(float width,
                           float height)
        {
            // Negatives become 0, so (-2.5f, 1f) is stored as (0, 1).
            if (width < 0.0f)
            {
                width = 0.0f;
            }
            if (height < 0.0f)
            {
                height = 0.0f;
            }
            m_fWidth = width;
            m_fHeight = height;
        }

        public SizeFloatXY()
        {
            m_fWidth = 0.0f;
            m_fHeight = 0.0f;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void SetValues(float width,
                              float height)
        {
            // The float is compared with the double 0.0; any negative float still takes this
            // branch. SetValues(-1.5f, 3f) stores 0 and 3.
            if (width < 0.0)
            {
                width = 0.0f;
            }
            if (height < 0.0)
            {
                height = 0.0f;
            }

            // Both values are stored only after both clamps, then OnPropertyChanged is called once.
            m_fWidth = width;
            m_fHeight = height;

            OnPropertyChanged(this, this, 0U, "");
        }

        public override string ToString()
        {
            return "";
        }

        [System.ComponentModel.Description("Width")]
        public float Width
        {
            get
            {
                return m_fWidth;
            }
            set
            {
                // Negatives become 0 before the value is stored and OnPropertyChanged runs.
                if (value < 0.0f)
                {
                    value = 0.0f;
                }
                m_fWidth = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Height")]
        public float Height
        {
            get
            {
                return m_fHeight;
            }
            set
            {
                // Negatives become 0 before the value is stored and OnPropertyChanged runs.
                if (value < 0.0f)
                {
                    value = 0.0f;
                }
                m_fHeight = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Hold values set through the owner constructor unchanged; any other way of setting them
        /// keeps them at 0 or above.
        /// </summary>
        internal float m_fWidth;
        internal float m_fHeight;
    }
}
