using System;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Maps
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

        /// <summary>
        /// The default font usage is FontUsage.Default, the same one PopulationCategory uses when it
        /// creates its default title.
        /// </summary>
        public MapItemTitle( IChartNode owner )
            : this( owner, FontUsage.Default )
        { }

        internal MapItemTitle( IChartNode owner, FontUsage flags )
            : base( owner, flags )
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

            ChartTools.SetColorAndUpdateColorWPF( ref m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD( DefaultColors.MapItemTitle ), ref m_colorUI );
        }


        /// <summary>
        /// Gives the title the font (CityOptions sets each default population category's title font with it).
        /// </summary>
        internal void SetFont( ElvaRo.RenderingDefinitions.SharedFont font )
        {
            m_ioCreateFont( font );
        }

        #endregion
    }
}
