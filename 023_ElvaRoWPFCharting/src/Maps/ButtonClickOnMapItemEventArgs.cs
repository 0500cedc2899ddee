/*
 * Carries the map item and the layer number for a button click on a map item. The constructor sets
 * both values, and the read-only properties expose them.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Button click on map item event arguments.
    /// </summary>
    [ Description( "Button click on map item event arguments." )
    ]
    public class ButtonClickOnMapItemEventArgs : EventArgs
    {
        public ButtonClickOnMapItemEventArgs( MapItem mapItem, Int32 layer )
        {
            this.m_mapItem = mapItem;
            this.m_layer = layer;
        }

        /// <summary>
        /// Map item.
        /// </summary>
        [ Description( "Map item." )
        ]
        public MapItem MapItem { get { return (m_mapItem); } }

        /// <summary>
        /// Layer.
        /// </summary>
        [ Description( "Layer." )
        ]
        public Int32 Layer { get { return (m_layer); } }

        #region Fields

        private MapItem m_mapItem;
        /// <summary>
        /// The -1 initializer runs before the constructor body, which always overwrites it with the
        /// layer argument.
        /// </summary>
        private Int32 m_layer = -1;

        #endregion
    }
}
