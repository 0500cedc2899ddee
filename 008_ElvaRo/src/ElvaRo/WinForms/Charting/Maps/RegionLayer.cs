// RegionLayer (Map.cs creates it for area layers and the chart reads m_drawStyleRegion/m_lineDrawStyle). Its two properties
// are plain properties, as LineLayer's.
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// RegionLayer.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("RegionLayer.")]
    public class RegionLayer : MapLayer
    {
        /// <summary>
        /// Construct
        /// </summary>
        public RegionLayer()
        {
            Construct();
        }

        /// <summary>
        /// Construct
        /// </summary>
        public RegionLayer(Map owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Region draw style. Determine which property is used to draw area if any.
        /// </summary>
        [Description("Region draw style. Determine which property is used to draw area if any.")]
        public Map.DrawStyle RegionDrawStyle
        {
            get
            {
                return m_drawStyleRegion;
            }
            set
            {
                // Only a real change updates the field and invalidates the chart.
                if (m_drawStyleRegion == value)
                {
                    return;
                }
                m_drawStyleRegion = value;
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        internal Map.DrawStyle m_drawStyleRegion = Map.DrawStyle.Options;

        /// <summary>
        /// Border draw style. Determine how border is drawn.
        /// </summary>
        [Description("Border draw style. Determine how border is drawn.")]
        public Map.DrawStyle BorderDrawStyle
        {
            get
            {
                return m_lineDrawStyle;
            }
            set
            {
                if (m_lineDrawStyle == value)
                {
                    return;
                }
                m_lineDrawStyle = value;
                ExecPropertyChanged(this, this, 16384u, "");
            }
        }
        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;
    }
}
