using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class PopulationCategory : ChartNode
    {
        #region Public properties

        /// <summary>
        /// Label style.
        /// </summary>
        [ Description( "Label style." )
        ]
        public MapItemTitle LabelStyle
        {
            get { return (m_cityTitle); }
            set
            {
                SetCityTitle( value );
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Point draw style.
        /// </summary>
        [ Description( "Point draw style." )
        ]
        public PointShapeStyle PointStyle
        {
            get { return (m_pointStyle); }
            set
            {
                SetPointStyle( value );
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Minimum population.
        /// </summary>
        [ Description( "Minimum population." )
        ]
        public UInt32 MinPopulation
        {
            get { return (m_uiMinPopulation); }
            set
            {
                m_uiMinPopulation = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion
        #region Internal properties & fields

        internal MapItemTitle m_cityTitle = null;

        internal PointShapeStyle m_pointStyle = null;

        internal UInt32 m_uiMinPopulation = 0;

        [ NonSerialized ]
        internal CityOptions m_cityOptions = null;

        /// <summary>
        /// m_cityOptions is NonSerialized, so this serialized copy of the owner lets OnDeserialized
        /// restore it. Both fields are set together in the constructors.
        /// </summary>
        internal CityOptions m_ownerCOTemp = null;
        #endregion
        #region Constructors

        public PopulationCategory( )
        {
            initialise( );
        }

        public PopulationCategory( CityOptions owner )
            : base( owner )
        {
            m_ownerCOTemp = m_cityOptions = owner;
            initialise( );
        }

        /// <summary>
        /// MinPopulation is an unsigned threshold; the default of 0 matches every city.
        /// </summary>
        public PopulationCategory( CityOptions owner, UInt32 uiMinPopulation )
            : base( owner )
        {
            m_ownerCOTemp = m_cityOptions = owner;
            m_uiMinPopulation = uiMinPopulation;

            initialise( );
        }

        #endregion
        #region Methods

        [ OnDeserialized ]
        protected void OnDeserialized( StreamingContext context )
        {
            m_cityOptions = m_ownerCOTemp;
        }

        /// <summary>
        /// Owned styles are disposed only when disposing. The references are dropped on both paths
        /// so that they are never used after disposal.
        /// </summary>
        protected override void Dispose( Boolean disposing )
        {
            if( disposing )
            {
                if( m_cityTitle != null ) m_cityTitle.Dispose( );
                if( m_pointStyle != null ) m_pointStyle.Dispose( );
            }

            m_cityTitle = null;
            m_pointStyle = null;
            m_cityOptions = null;

            base.Dispose( disposing );
        }

        private void initialise( )
        {
            SetPointStyle( null );
            SetCityTitle( null );
        }

        /// <summary>
        /// The previous title is disposed before being replaced. Passing null installs a fresh
        /// default title, so m_cityTitle is never null after initialise. Assigning the same
        /// instance that is already held keeps it without disposing it.
        /// </summary>
        private void SetCityTitle( MapItemTitle style )
        {
            if( m_cityTitle != null && !ReferenceEquals( m_cityTitle, style ) ) m_cityTitle.Dispose( );

            m_cityTitle = style;

            if( m_cityTitle != null )
            {
                m_cityTitle.ChangeParentChartNode( this );
                return;
            }

            // Falls back to a default title in black, instead of the MapItemTitle default colour.
            SetCityTitle( );
        }

        /// <summary>
        /// Works the same way as SetCityTitle: a null argument gives a new default PointShapeStyle
        /// owned by this category.
        /// </summary>
        private void SetPointStyle( PointShapeStyle style )
        {
            if( m_pointStyle != null ) m_pointStyle.Dispose( );

            m_pointStyle = style;

            if( m_pointStyle != null )
            {
                m_pointStyle.ChangeParentChartNode( this );
                return;
            }

            SetPointStyle( );
        }

        private void SetPointStyle( )
        {
            // m_pointStyle was just set to null by the caller, so this dispose only matters when
            // the method is called directly.
            if( m_pointStyle != null ) m_pointStyle.Dispose( );

            m_pointStyle = new PointShapeStyle( this );
        }

        private void SetCityTitle( )
        {
            if( m_cityTitle != null ) m_cityTitle.Dispose( );

            m_cityTitle = new MapItemTitle( this );

            ChartTools.AssignColor( ref m_cityTitle.m_color, ColorRD.Black, ref m_cityTitle.m_colorUI );
        }

        /// <summary>
        /// Propagates the new owner to both styles. m_cityOptions becomes null if the owner is not
        /// a CityOptions, while m_ownerCOTemp keeps the old value.
        /// </summary>
        internal override Boolean ChangeParentChartNode( IChartNodeInt owner )
        {
            Boolean bReallocated = base.ChangeParentChartNode( owner );

            m_cityOptions = m_Parent as CityOptions;

            if( m_pointStyle != null )
            {
                bReallocated |= m_pointStyle.ChangeParentChartNode( this );
            }

            if( m_cityTitle != null )
            {
                bReallocated |= m_cityTitle.ChangeParentChartNode( this );
            }

            return (bReallocated);
        }

        public override String ToString( )
        {
            return "";
        }
        #endregion
    }
}
