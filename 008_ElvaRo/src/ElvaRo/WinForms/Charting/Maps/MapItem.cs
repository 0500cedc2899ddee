using ElvaRo.WinForms.Charting.TypeConverters;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class MapItem : ChartNode, IDDContainer
    {
        #region Public properties

        /// <summary>
        /// Name of item.
        /// </summary>
        [ Description( "Name of item." )
        ]
        public String Name
        {
            get { return (m_strName); }
            set { m_strName = value; }
        }

        #endregion
        #region Internal properties

        [ NonSerialized ]
        internal Int32 m_iId = 0;

        internal String m_strName = null;

        [ NonSerialized ]
        internal Boolean m_bInView = false;
        /// <summary> Set when the item came into view; Map's view test keeps it until the item data is updated. </summary>
        [ NonSerialized ]
        internal Boolean m_bBecameVisible = false;

        #endregion
        #region Fields

        /// <summary>
        /// The bounds start inverted (min at MaxValue, max at MinValue) so that the first
        /// coordinate compared replaces both. Until then, min is greater than max.
        /// </summary>
        [ NonSerialized ]
        internal Double m_dLonMin = Double.MaxValue;
        [ NonSerialized ]
        internal Double m_dLonMax = Double.MinValue;
        [ NonSerialized ]
        internal Double m_dLatMin = Double.MaxValue;
        [ NonSerialized ]
        internal Double m_dLatMax = Double.MinValue;

        [ NonSerialized ]
        internal Boolean m_bLayerInfoCreated = true;
        [ NonSerialized ]
        internal MapLayer.LayerType m_itemType = MapLayer.LayerType.Other;

        /// <summary>
        /// Attribute values keyed by attribute name. They are created in Construct, so they are
        /// never null after any constructor. GetInfo returns this same dictionary, not a copy.
        /// </summary>
        internal Dictionary<String, String> m_dictValues = null;

        #endregion
        #region Constructors

        public MapItem( )
        {
            Construct( );
        }

        public MapItem( MapLayer owner, MapLayer.LayerType type )
            : base( owner )
        {
            Construct( );
            m_itemType = type;
        }

        public MapItem(MapLayer owner, MapLayer.LayerType type, Int32 id)
            : base(owner)
        {
            Construct();
            m_itemType = type;
            m_iId = id;
        }

        #endregion
        #region Methods

        protected override void Dispose( Boolean disposing )
        {
            base.Dispose( disposing );
        }

        void IDDContainer.FreeDrawData( )
        {
            FreeDrawData( );
        }

        internal virtual void FreeDrawData( )
        {
        }

        /// <summary>
        /// These fields are NonSerialized, so after deserialization they are reset to their
        /// construction values. The type falls back to Other instead of the type passed to the
        /// constructor.
        /// </summary>
        [ OnDeserialized ]
        protected void OnDeserialized( StreamingContext context )
        {
            m_itemType = MapLayer.LayerType.Other;
            m_bLayerInfoCreated = true;
            m_dLonMin = Double.MaxValue;
            m_dLonMax = Double.MinValue;
            m_dLatMin = Double.MaxValue;
            m_dLatMax = Double.MinValue;
        }

        /// <summary>
        /// Called from every constructor before the type and id are assigned. An override must not
        /// rely on m_itemType or m_iId.
        /// </summary>
        protected virtual void Construct( )
        {
            m_dictValues = new Dictionary<String, String>( );
        }

        public Dictionary<String, String> GetInfo()
        {
            return m_dictValues;
        }
        #endregion
    }
}
