using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;


namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// RegionLayer.
    /// </summary>
    [Serializable, Description("RegionLayer.")]    
    public class RegionLayer : MapLayer
	{ 
        #region internals.

        #region Drawing.

        internal Map.DrawStyle m_drawStyleRegion = Map.DrawStyle.Options;

        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        #endregion

        #endregion

        /// <summary>
        /// Region draw style. Determine which property is used to draw area if any.
        /// </summary>
        [Description("Region draw style. Determine which property is used to draw area if any.")]
        public Map.DrawStyle RegionDrawStyle
        {
            get { return m_drawStyleRegion; }
            // Every setter raises a change with flag 16384 and no property name, even when the
            // value is the same as before.
            set { m_drawStyleRegion = value; OnPropertyChanged(this, this, 16384u, ""); }
        }

        /// <summary>
        /// Border draw type. Determine how border is drawn.
        /// </summary>
        [Description("Border draw type. Determine how border is drawn.")]
        public Map.DrawStyle BorderDrawStyle
        {
            get { return m_lineDrawStyle; }
            set { m_lineDrawStyle = value; OnPropertyChanged(this, this, 16384u, ""); }
        }

        #region Constructors.

        /// <summary>
        /// Constructor.
        /// </summary>		
        public RegionLayer()
        {
            // Both constructors call Construct so that either way of creating the layer builds the
            // same internals.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>		
        public RegionLayer(Map owner) : base(owner)
        {
            Construct();
        }
        #endregion
    }
}
