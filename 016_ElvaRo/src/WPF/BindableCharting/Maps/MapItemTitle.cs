// MapItemTitle: the constructor sets the title's font usage, the colour is set in both the field and its
// dependency property as the other titles here do, and SetFont is the call CityOptions makes to
// give a population category's title its font (TitleBase.m_ioCreateFont).
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Titles;

namespace ElvaRo.WPF.BindableCharting.Maps
{
    /// <summary>
    /// City title.
    /// </summary>
    [ Serializable, TypeConverter( typeof( GeneralTypeConverter ) ),
        Description( "City title." )
    ]
    public class MapItemTitle : TitleBase
    {
        #region Public Properties

        /// <summary>
        /// Title text.
        /// </summary>
        [ Description( "Title text." ),
            Browsable( false )
        ]
        new public String Text
        {
            get { return (m_strTitleText); }
            // The setter goes through base.Text while the getter reads m_strTitleText, so any
            // handling in the base setter still applies.
            set { base.Text = value; }
        }

        #endregion
        #region Constructors

        public MapItemTitle()
            : this(null)
        { }

        public MapItemTitle( IChartNode owner )
            : this( owner, FontUsage.Default )
        { }

        internal MapItemTitle( IChartNode owner, FontUsage fontUsage )
            : base( owner, fontUsage )
        {
            initialise( );
        }

        #endregion
        #region Methods

        /// <summary>
        /// Titles get a high-contrast shadow so that labels stay readable over map fills. The
        /// colour is set through ChartTools so that the render colour and the UI colour stay in
        /// step.
        /// </summary>
        private void initialise( )
        {
            m_shadow.m_style = TextShadowStyle.HighContrast;
            m_shadow.SetCurrentValue( TextShadow.StyleProperty, m_shadow.m_style );

            ChartTools.SetColor( ref m_colorUI, DefaultColors.MapItemTitle, ref m_color );
            SetCurrentValue( ColorProperty, m_colorUI );
        }

        /// <summary>
        /// Gives the title the font (CityOptions sets each population category's title font).
        /// </summary>
        internal void SetFont( SharedFont font )
        {
            m_ioCreateFont( font );
        }

        protected override Freezable CreateInstanceCore( )
        {
            return new MapItemTitle( );
        }

        #endregion
    }
}
