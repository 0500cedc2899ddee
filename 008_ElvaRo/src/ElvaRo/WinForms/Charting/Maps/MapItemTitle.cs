using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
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
        /// The title takes the default font usage (gtaxp.mytnx, TitleBase's default), FontUsage.Default.
        /// </summary>
        public MapItemTitle( IChartNode owner )
            : this( owner, global::gtaxp.mytnx )
        { }

        internal MapItemTitle( IChartNode owner, global::gtaxp fontUsage )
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

            ChartTools.AssignColor( ref m_color, ChartExtensions.ColorToRD( DefaultColors.MapItemTitle ), ref m_colorUI );
        }

        #endregion
    }
}
