// PopulationCategory: LabelStyle, PointStyle and MinPopulation are dependency properties (CityOptions sets
// PointStyleProperty), and a change invalidates the chart.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Maps
{
    /// <summary>
    /// PopulationCategory.
    /// </summary>
    [ Serializable, TypeConverter( typeof( GeneralTypeConverter ) ),
        Description( "PopulationCategory." )
    ]
    public class PopulationCategory : ChartNode
    {
        #region Dependency properties

        public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register( "LabelStyle", typeof( MapItemTitle ),
            typeof( PopulationCategory ), new PropertyMetadata( null, OnLabelStyleChanged ) );

        public static readonly DependencyProperty PointStyleProperty = DependencyProperty.Register( "PointStyle", typeof( PointShapeStyle ),
            typeof( PopulationCategory ), new PropertyMetadata( null, OnPointStyleChanged ) );

        public static readonly DependencyProperty MinPopulationProperty = DependencyProperty.Register( "MinPopulation", typeof( UInt32 ),
            typeof( PopulationCategory ), new PropertyMetadata( 0u, OnMinPopulationChanged ) );

        /// <summary>
        /// Label style. This is a dependency property.
        /// </summary>
        [ Description( "Label style. This is a dependency property." ) ]
        public MapItemTitle LabelStyle
        {
            get { return (MapItemTitle)GetValue( LabelStyleProperty ); }
            set { SetValue( LabelStyleProperty, value ); }
        }

        /// <summary>
        /// Point draw style. This is a dependency property.
        /// </summary>
        [ Description( "Point draw style. This is a dependency property." ) ]
        public PointShapeStyle PointStyle
        {
            get { return (PointShapeStyle)GetValue( PointStyleProperty ); }
            set { SetValue( PointStyleProperty, value ); }
        }

        /// <summary>
        /// Minimum population. This is a dependency property.
        /// </summary>
        [ Description( "Minimum population. This is a dependency property." ) ]
        public UInt32 MinPopulation
        {
            get { return (UInt32)GetValue( MinPopulationProperty ); }
            set { SetValue( MinPopulationProperty, value ); }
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
            : this( null, 0u )
        {
        }

        public PopulationCategory( CityOptions owner )
            : this( owner, 0u )
        {
        }

        /// <summary>
        /// MinPopulation is an unsigned threshold; the default of 0 matches every city.
        /// </summary>
        public PopulationCategory( CityOptions owner, UInt32 uiMinPopulation )
            : base( owner )
        {
            m_ownerCOTemp = m_cityOptions = owner;
            m_uiMinPopulation = uiMinPopulation;
            SetCurrentValue( MinPopulationProperty, m_uiMinPopulation );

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

        protected override Freezable CreateInstanceCore( )
        {
            return new PopulationCategory( );
        }

        private void initialise( )
        {
            SetPointStyle( null );
            SetCityTitle( null );
        }

        /// <summary>
        /// The previous title is disposed before being replaced. Passing null installs a fresh
        /// default title, so m_cityTitle is never null after initialise.
        /// </summary>
        private void SetCityTitle( MapItemTitle style )
        {
            if( m_cityTitle != null && m_cityTitle != style ) m_cityTitle.Dispose( );

            m_cityTitle = style;

            if( m_cityTitle != null )
            {
                m_cityTitle.SetSubNodeOwners( this );
                return;
            }

            // Falls back to a default title in black, instead of the MapItemTitle default colour.
            m_cityTitle = new MapItemTitle( this );
            ChartTools.SetColor( ref m_cityTitle.m_colorUI, System.Windows.Media.Colors.Black, ref m_cityTitle.m_color );
            m_cityTitle.SetCurrentValue( Titles.TitleBase.ColorProperty, m_cityTitle.m_colorUI );
            SetCurrentValue( LabelStyleProperty, m_cityTitle );
        }

        /// <summary>
        /// Works the same way as SetCityTitle: a null argument gives a new default PointShapeStyle
        /// owned by this category.
        /// </summary>
        private void SetPointStyle( PointShapeStyle style )
        {
            if( m_pointStyle != null && m_pointStyle != style ) m_pointStyle.Dispose( );

            m_pointStyle = style;

            if( m_pointStyle != null )
            {
                m_pointStyle.SetSubNodeOwners( this );
                return;
            }

            m_pointStyle = new PointShapeStyle( this );
            SetCurrentValue( PointStyleProperty, m_pointStyle );
        }

        /// <summary>
        /// Propagates the new owner to both styles. m_cityOptions becomes null if the owner is not
        /// a CityOptions, while m_ownerCOTemp keeps the old value.
        /// </summary>
        internal override Boolean SetSubNodeOwners( IChartNodeInt owner )
        {
            Boolean bReallocated = base.SetSubNodeOwners( owner );

            m_cityOptions = m_owner as CityOptions;

            if( m_pointStyle != null )
            {
                bReallocated |= m_pointStyle.SetSubNodeOwners( this );
            }

            if( m_cityTitle != null )
            {
                bReallocated |= m_cityTitle.SetSubNodeOwners( this );
            }

            return (bReallocated);
        }

        public override String ToString( )
        {
            return "";
        }

        internal static void OnLabelStyleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            PopulationCategory category = (PopulationCategory)d;
            MapItemTitle style = (MapItemTitle)e.NewValue;
            if( category.m_cityTitle == style && style != null )
                return;
            category.SetCityTitle( style );
            category.InvalidateChart( 0u, null );
        }

        internal static void OnPointStyleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            PopulationCategory category = (PopulationCategory)d;
            PointShapeStyle style = (PointShapeStyle)e.NewValue;
            if( category.m_pointStyle == style && style != null )
                return;
            category.SetPointStyle( style );
            category.InvalidateChart( 0u, null );
        }

        internal static void OnMinPopulationChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            PopulationCategory category = (PopulationCategory)d;
            category.m_uiMinPopulation = (UInt32)e.NewValue;
            category.InvalidateChart( 0u, null );
        }
        #endregion
    }
}
