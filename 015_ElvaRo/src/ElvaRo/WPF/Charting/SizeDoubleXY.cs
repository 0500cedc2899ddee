/*
 * Represents a two-dimensional size as a chart node whose width and height are kept at 0 or above.
 * Every constructor, setter and SetValues changes a negative value to 0 before storing it. Only
 * the setters and SetValues call OnPropertyChanged; the constructors do not.
 */
using System;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("2D size.")]
    public class SizeDoubleXY : ChartNode
    {
        public SizeDoubleXY(IChartNode owner,
                            double width,
                            double height)
            : base(owner)
        {
            // Example: (-3, 5) is stored as (0, 5).
            if (width < 0.0)
            {
                width = 0.0;
            }
            if (height < 0.0)
            {
                height = 0.0;
            }
            m_dWidth = width;
            m_dHeight = height;
        }

        /// <summary>
        /// This constructor does not pass an owner on; the base's parameterless constructor runs.
        /// </summary>
        public SizeDoubleXY(double width,
                            double height)
        {
            if (width < 0.0)
            {
                width = 0.0;
            }
            if (height < 0.0)
            {
                height = 0.0;
            }
            m_dWidth = width;
            m_dHeight = height;
        }

        public SizeDoubleXY()
        {
            m_dWidth = 0.0;
            m_dHeight = 0.0;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets both values and calls OnPropertyChanged once, instead of once per property setter.
        /// </summary>
        public void SetValues(double width,
                              double height)
        {
            // Each value is clamped on its own: SetValues(-2, 4) stores 0 and 4.
            if (width < 0.0)
            {
                width = 0.0;
            }
            m_dWidth = width;

            if (height < 0.0)
            {
                height = 0.0;
            }
            m_dHeight = height;

            OnPropertyChanged(this, this, 0U, "");
        }

        public override string ToString()
        {
            return "";
        }

        [System.ComponentModel.Description("Width")]
        public double Width
        {
            get
            {
                return m_dWidth;
            }
            set
            {
                // Negatives become 0 before the value is stored and OnPropertyChanged runs.
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dWidth = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Height")]
        public double Height
        {
            get
            {
                return m_dHeight;
            }
            set
            {
                // Negatives become 0 before the value is stored and OnPropertyChanged runs.
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dHeight = value;
                OnPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary>
        /// Both values are 0 or above whenever they are set through this class.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;
    }
}
