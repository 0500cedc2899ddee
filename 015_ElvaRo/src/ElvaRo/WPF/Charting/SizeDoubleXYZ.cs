/*
 * Represents a three-dimensional size as a chart node whose width, height and depth are kept at 0
 * or above. The owner-less constructor with three values chains to the owner constructor with a
 * null owner, so that case uses the same clamping. The parameterless constructor starts at zero.
 * Single setters and SetValues call OnPropertyChanged; construction does not.
 */
using System;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("3D size.")]
    public class SizeDoubleXYZ : ChartNode
    {
        public SizeDoubleXYZ(IChartNode owner,
                             double width,
                             double height,
                             double depth)
            : base(owner)
        {
            // Each value is clamped on its own: (-1, 2, -0.5) is stored as (0, 2, 0).
            if (width < 0.0)
            {
                width = 0.0;
            }
            if (height < 0.0)
            {
                height = 0.0;
            }
            if (depth < 0.0)
            {
                depth = 0.0;
            }
            m_dWidth = width;
            m_dHeight = height;
            m_dDepth = depth;
        }

        public SizeDoubleXYZ(double width,
                             double height,
                             double depth) :
                             this((IChartNode)null,
                                  width,
                                  height,
                                  depth)
        {
        }

        /// <summary>
        /// This constructor calls the base's parameterless constructor, not the owner chain.
        /// </summary>
        public SizeDoubleXYZ()
        {
            m_dWidth = 0.0;
            m_dHeight = 0.0;
            m_dDepth = 0.0;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets all three values and calls OnPropertyChanged once, instead of once per property setter.
        /// </summary>
        public void SetValues(double width,
                              double height,
                              double depth)
        {
            // Example: SetValues(4, -1, 3) stores 4, 0, 3 and then notifies once.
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

            if (depth < 0.0)
            {
                depth = 0.0;
            }
            m_dDepth = depth;

            OnPropertyChanged(this, (IChartNode)this, 0U, "");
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
                OnPropertyChanged(this, (IChartNode)this, 0U, "");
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
                OnPropertyChanged(this, (IChartNode)this, 0U, "");
            }
        }

        [System.ComponentModel.Description("Depth")]
        public double Depth
        {
            get
            {
                return m_dDepth;
            }
            set
            {
                // Negatives become 0 before the value is stored and OnPropertyChanged runs.
                if (value < 0.0)
                {
                    value = 0.0;
                }
                m_dDepth = value;
                OnPropertyChanged(this, (IChartNode)this, 0U, "");
            }
        }

        /// <summary>
        /// All three values are 0 or above whenever they are set through this class.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;
        internal double m_dDepth;
    }
}
