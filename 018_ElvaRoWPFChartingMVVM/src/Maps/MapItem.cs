using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    #region MapItem

    /// <summary>
    /// Map item.
    /// </summary>
    [ Serializable, TypeConverter( typeof( GeneralTypeConverter ) ),
        Description( "Map item." )
    ]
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
        // The Name dependency property that City.Load, Line and Region push the name read from map data into
        // (SetCurrentValue(MapItem.NameProperty, ...)); it keeps m_strName in step.
        public static readonly System.Windows.DependencyProperty NameProperty =
            RegisterDependencyProperty<String, MapItem>("Name", null, NameChanged);
        internal static void NameChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((MapItem)d).m_strName = (String)e.NewValue;
        }

        #endregion
        #region Internal properties

        [ NonSerialized ]
        internal Int32 m_iId = 0;

        internal String m_strName = null;

        [ NonSerialized ]
        internal Boolean m_bInView = false;
        // Map's view test sets it when the item comes into view (rjvcn), the map passes (LightningChart.MapData TestLines,
        // LanneRen.MapRendering CreateRegionShapes) when part of it lay outside the view; either way its draw data is rebuilt next time.
        [ NonSerialized ]
        internal Boolean m_bPartlyOutside = false;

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

    #endregion
    #region MapItems

    /// <summary>
    /// Map items container.
    /// </summary>
    [ Serializable, TypeConverter( typeof( GeneralTypeConverter ) ),
        Description( "Map items container." )
    ]
    public class MapItems
    {
        #region Public properties

        /// <summary>
        /// Map layers (areas, lines, points).
        /// </summary>
        [ Description( "Map layers (areas, lines, points)." )
        ]
        public MapItem[][] Layers { get { return (m_aLayers); } }


        #endregion
        #region Internal fields & methods

        internal MapItem[][] m_aLayers = null;

        #endregion
    }

    #endregion
}
