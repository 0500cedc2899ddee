// PointLayer: Map's import and the map line pass name it; its change notice is ChartNode.ChildPropertyChanged.
using System;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    #region PointLayer

    /// <summary>
    /// PointLayer.
    /// </summary>
    [ Serializable, TypeConverter( typeof( GeneralTypeConverter ) ),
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
                ChildPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion
        #region Internal properties

        /// <summary>
        /// m_colorUI is the serialized colour. m_color is the render-side copy derived from it and
        /// must always be set through SetColor to stay consistent.
        /// </summary>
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
            m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD( m_colorUI );
        }

        /// <summary>
        /// m_color is NonSerialized, so it is rebuilt from the restored UI colour. Without this, a
        /// deserialized layer would draw with a default render colour.
        /// </summary>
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
