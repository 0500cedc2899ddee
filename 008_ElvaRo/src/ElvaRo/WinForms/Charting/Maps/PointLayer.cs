// PointLayer (Map.cs creates it for city layers); its colour is a System.Drawing Color as the other map styles, the engine colour
// derived with ChartExtensions.ColorToRD.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Maps
{
    #region PointLayer

    /// <summary>
    /// PointLayer.
    /// </summary>
    [ Serializable, TypeConverter( typeof( ExpandableObjectConverter ) ),
        Description( "PointLayer." )
    ]
    public class PointLayer : MapLayer
    {
        #region Public properties

        /// <summary>
        /// Main color.
        /// </summary>
        [ Description( "Main color." )
        ]
        public Color Color
        {
            get { return (m_colorUI); }
            set
            {
                SetColor( value );
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion
        #region Internal properties

        internal Color m_colorUI;

        [ NonSerialized ]
        internal ColorRD m_color;

        #endregion
        #region Constructors

        public PointLayer( )
            : this( null )
        {
        }

        public PointLayer( Map owner )
            : base( owner )
        {
        }

        #endregion
        #region Methods

        private void SetColor( Color color )
        {
            m_colorUI = color;
            m_color = ChartExtensions.ColorToRD( m_colorUI );
        }

        [ OnDeserialized ]
        protected void OnDeserialized( StreamingContext context )
        {
            SetColor( m_colorUI );
        }

        public override String ToString( )
        {
            return "";
        }

        #endregion
    }

    #endregion
}
