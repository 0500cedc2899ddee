using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class MapLayer : ChartNode, IDDContainer
    {
        #region Public properties

        /// <summary>
        /// Layer type.
        /// </summary>
        [ Description( "Layer type." )
        ]
        public LayerType Type { get { return (m_layerType); } }

        /// <summary>
        /// Name of layer.
        /// </summary>
        [ Description( "Name of layer." )
        ]
        public String Name
        {
            get { return (m_strName); }
            set
            {
                m_strName = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Defines if visible.
        /// </summary>
        [ Description( "Defines if visible." )
        ]
        public Boolean Visible
        {
            get { return (m_bVisible); }
            set
            {
                m_bVisible = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Priority. Layers with zero are drawn on top.
        /// </summary>
        [ Description( "Priority. Layers with zero are drawn on top." )
        ]
        public Int32 Priority
        {
            get { return (m_iPriority); }
            set
            {
                m_iPriority = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Layer items.
        /// </summary>
        [ Description( "Layer items." )
        ]
        public MapItem[] Items { get { return (m_aMapItems); } }

        #endregion
        #region Fields

        internal LayerType m_layerType = LayerType.City;

        internal String m_strName = null;

        internal Int32 m_iPriority = 0;

        internal Boolean m_bVisible = true;

        internal MapItem[] m_aMapItems = null;

        [ NonSerialized ]
        internal Map m_map = null;

        #endregion
        #region Constructors

        public MapLayer( )
        {
            Construct( );
        }

        public MapLayer( Map owner )
            : base( owner )
        {
            m_map = owner;
            Construct( );
        }

        #endregion
        #region Methods

        /// <summary>
        /// On disposing, the draw data is freed before the items, and the array is replaced by an
        /// empty one rather than null. Later reads of Items therefore see zero items instead of
        /// null.
        /// </summary>
        protected override void Dispose( Boolean disposing )
        {
            if( disposing )
            {
                FreeDrawData( );

                if( m_aMapItems != null )
                {
                    sealed_namespace.Library.Free( m_aMapItems );
                }

                m_aMapItems = new MapItem[ 0 ];
            }

            // The map reference is cleared even on the finalizer path (disposing false), so the
            // layer no longer holds its map.
            m_map = null;

            base.Dispose( disposing );
        }

        protected virtual void Construct( )
        {
        }

        void IDDContainer.FreeDrawData( )
        {
            FreeDrawData( );
        }

        protected void FreeDrawData( )
        {
            sealed_namespace.Library.FreeEx( m_aMapItems );
        }

        public override String ToString( )
        {
            return "";
        }

        /// <summary>
        /// Re-parenting cascades to every item. The result is true if the base or any item reports
        /// a reallocation. m_map becomes null when the new owner is not a Map.
        /// </summary>
        internal override Boolean ChangeParentChartNode( IChartNodeInt owner )
        {
            Boolean bReallocated = base.ChangeParentChartNode( owner );

            m_map = m_Parent as Map;

            if( m_aMapItems != null )
            {
                for( int i = 0; i < m_aMapItems.Length; i++ )
                {
                    // Assumes that no entry of a non-null item array is null.
                    bReallocated |= m_aMapItems[ i ].ChangeParentChartNode( this );
                }
            }

            return (bReallocated);
        }

        #endregion
        #region LayerType

        /// <summary>
        /// Layer item types.
        /// </summary>
        [ Description( "Layer type." ) ]
        public enum LayerType
        {
            /// <summary>
            /// City.
            /// </summary>
            [ Description( "City." ) ]
            City = 0,
            /// <summary>
            /// Land.
            /// </summary>
            [ Description( "Land." ) ]
            Land = 1,
            /// <summary>
            /// Lake.
            /// </summary>
            [ Description( "Lake." ) ]
            Lake = 2,
            /// <summary>
            /// Road.
            /// </summary>
            [ Description( "Road." ) ]
            Road = 3,
            /// <summary>
            /// River.
            /// </summary>
            [ Description( "River." ) ]
            River = 4,
            /// <summary>
            /// Other. May contain lines or regions.
            /// </summary>
            [ Description( "Other. May contain lines or regions." ) ]
            Other = 5
        }

        #endregion
    }
}
