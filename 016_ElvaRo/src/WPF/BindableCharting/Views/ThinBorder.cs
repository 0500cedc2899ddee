namespace ElvaRo.WPF.BindableCharting.Views
{
    using System.ComponentModel;
    using System.Windows.Media;
    using System;
    using System.Runtime.Serialization;
    using System.Windows;
    using ElvaRo.Common.InternalEnums;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.BindableCharting.TypeConverters;

	/// <summary>
    /// Contains Thin border with color, thickness and visibility.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( @"Border rendered around graph area." )]
	public class ThinBorder : ChartNode
	{
		#region Type declarations and enumerations
		/// <summary>
		/// Dependency property for Color
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register( "Color", typeof( Color ), typeof( ThinBorder ), new PropertyMetadata( DefaultColors.GraphBorder, new PropertyChangedCallback( ColorChanged ) ) );
		
		/// <summary>
		/// Describes border color.
		/// </summary>
		[Category("Chart")]
        [Description( @"Gets or sets Color Values View. This is a dependency property.")]
		public Color Color
		{
			get { return ( Color )GetValue( ColorProperty ); }
			set { SetValue( ColorProperty, value ); }
		}
		/// <summary>
		/// Cached copy of the color last applied through ColorChanged or the constructor. It is
		/// serialized, so m_Color can be rebuilt from it after deserialization.
		/// </summary>
		internal Color m_ColorUI;
		internal virtual bool RenderBehindSeriesEnabled()
		{
            return false;	
		}
		internal virtual bool ThinBorderVisible()
		{
			return m_Visible;
		}
		/// <summary>
		/// Dependency property for Visible
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( "Visible", typeof( bool ), typeof( ThinBorder ), new PropertyMetadata( true, new PropertyChangedCallback( VisibleChanged ) ) );

		/// <summary>
		/// Indicates whether thin border is visible.
		/// </summary>
		[Category("Chart")]
        [Description( @"Gets or sets Visible Values View. This is a dependency property.")]
		public bool Visible  
        {
			get { return ( bool )GetValue( VisibleProperty ); }
			set { SetValue( VisibleProperty, value ); }
		}
		/// <summary>
		/// Cached copy of Visible that rendering reads through ThinBorderVisible. VisibleChanged
		/// keeps it in sync and skips redraws when the value is unchanged.
		/// </summary>
		internal bool m_Visible = true;
		#endregion

		#region Optimization
		/// <summary>
		/// Render-side color derived from m_ColorUI. It is not serialized, so OnDeserialized must
		/// restore it or the border would draw in the default color.
		/// </summary>
		[NonSerialized] internal ColorRD m_Color = DefaultColors.GraphBorder.ToColorRD();
		#endregion
        #region Construction & Initializtion
		/// <summary>
		/// Initializes a new instance of ThinBorder class.
		/// </summary>
        public ThinBorder() : this( null, true )
		{
        }
		/// <summary>
		/// Initializes a new instance of ThinBorder class.
		/// </summary>
		/// <param name="Owner">Owner 2D graph view.</param>
        /// <param name="Visible">Flag to set visibility of border</param>
        public ThinBorder( IChartNode Owner, bool Visible = true ) : base( Owner )
		{
			// The cached flag is set first, so setting the dependency property to match it
			// triggers no redraw during construction.
			m_Visible = Visible;
			SetValue( VisibleProperty, Visible );
			ChartTools.SetColor( ref m_ColorUI, DefaultColors.GraphBorder, ref m_Color );
		}
		#endregion

		#region Deserialization
		/// <summary>
		/// Runs after the fields are restored, and rebuilds the non-serialized render color from
		/// the serialized UI color.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			m_Color = m_ColorUI.ToColorRD();
		}
		#endregion
        #region ToString
        /// <summary>
		/// Returns text that describes the object.
		/// </summary>
		/// <returns>String that describes the object.</returns>
		public override string ToString()
		{
			return "Border";
		}
        #endregion

        #region OnChanged Handlers
        #region ColorChanged
		internal static void ColorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Color NewValue = ( Color )e.NewValue;
			ThinBorder This = ( ThinBorder )d;
			// Returning early on an unchanged color avoids a needless chart invalidation.
			if( This.m_ColorUI == NewValue )
				return;
			ChartTools.SetColor( ref This.m_ColorUI, NewValue, ref This.m_Color );
			// Only the border's appearance changes here, so the chart is invalidated with an empty
			// view state.
			This.InvalidateChart( InvalidateFlags.None );
		}
		#endregion
		#region VisibleChanged
		internal static void VisibleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			bool NewValue = ( bool )e.NewValue;
			ThinBorder This = ( ThinBorder )d;
			// The cached flag, not the property, is compared, so a callback that matches the
			// cached state triggers no redraw.
			if( This.m_Visible == NewValue )
				return;
			This.m_Visible = NewValue;
			This.InvalidateChart( InvalidateFlags.None );
		}
		#endregion
        #endregion
    }
}
