/*
 * Base for 2D chart views. It keeps the graph background fill both in a dependency property and in
 * the cached m_fillGraph field, tracks zoom and pan state, and computes the area inside the
 * margins in DIPs or in pixels. Both constructors run Construct, which builds the default fill and
 * then calls the abstract CreateZoomPanOptions; in C# this runs before the derived class
 * constructor body. The view owns the fill and the zoom rectangle draw data, and releases them
 * through FreeDrawData, FreeZoomDrawData and Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views
{
    /// <summary>
	/// View2D is the base class for 2D views.
	/// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( @"XY graph view. Allows super-fast data visualization in XY graph." )]
	public abstract class View2D : ViewBase
	{
        #region Type declarations and enumerations
		/// <summary>
		/// Series object type.
		/// </summary>
		public enum ObjectType
		{
			/// <summary>
			/// Axis type.
			/// </summary>
			Axis,

			/// <summary>
			/// Series type.
			/// </summary>
			Series,

			/// <summary>
			/// LegendBox type.
			/// </summary>
			LegendBox,

			/// <summary>
			/// Sectors type.
			/// </summary>
			Sectors
		}
		internal enum ZoomPanState2D
		{
			Idle,
			BeforeZoom,
			Zooming,
			ZoomByFactor,
			Zoomed,
			BeforePan,
			Panning,
			Panned,
			/// <summary> Another name ViewXY.DeviceMoved uses for Idle (no zoom or pan in progress; same value). </summary>
			None = Idle
		}
		#endregion
        #region Properties API

		#region GraphBackground
		/// <summary>
		/// Dependency property for GraphBackground
		/// </summary>
		public static readonly DependencyProperty GraphBackgroundProperty = DependencyProperty.Register( "GraphBackground", typeof( Fill ), typeof( View2D ), new PropertyMetadata( null, new PropertyChangedCallback( GraphBackgroundChanged ) ) );

		internal Fill m_fillGraph;

		/// <summary>
		/// Gets or sets graph background fill.
		/// </summary>
		[Category("Chart")]
        [Description(@"Gets or sets graph background fill. This is a dependency property.")]
		public Fill GraphBackground
		{
            get { return (Fill)GetValue( GraphBackgroundProperty ); }
		    set { SetValue( GraphBackgroundProperty, value ); }
		}

		#endregion
		/// <summary>
		/// The setter acts only when the state really changes. Leaving Zooming for any other state
		/// frees the zoom rectangle draw data, so the rectangle drawn while zooming is released
		/// once zooming ends.
		/// </summary>
		internal ZoomPanState2D ZoomPanState
		{
			get { return m_ZoomPanStateInternal; }
			set
			{
				if( m_ZoomPanStateInternal != value )
				{
					if( m_ZoomPanStateInternal == ZoomPanState2D.Zooming )
						FreeZoomDrawData();
					m_ZoomPanStateInternal = value;
				}
			}
		}
		private ZoomPanState2D m_ZoomPanStateInternal;
		#endregion

		#region Internal state
		internal System.Drawing.Bitmap m_bitmapForm;
		internal bool m_bResizing;
		internal bool m_bLastRenderGDI;
		/// <summary>
		/// These zoom rectangle fields are not serialized; FreeZoomDrawData disposes the two
		/// DrawData objects and sets them to null.
		/// </summary>
		[NonSerialized] internal RectangleRD m_rectZoom;
		[NonSerialized] internal RectangleRD m_rectZoomOut;
		[NonSerialized] internal DrawData m_ddZoomRect;
		[NonSerialized] internal DrawData m_ddZoomRectCross;
		#endregion
        #region Construction & Initializtion
		/// <summary>
		/// Initializes a new instance of View2D class.
        /// </summary>
        public View2D()
        {
            Construct();
        }
        /// <summary>
        /// Initializes a new instance of View2D class with specific owner.
        /// </summary>
        /// <param name="owner">LightningChart owner of view.</param>
        public View2D( LightningChart owner ) : base( owner )
        {
            Construct();
		}
		private void Construct()
		{
			CreateFillGraph();
			CreateZoomPanOptions();
		}
		/// <summary>
		/// Disposes any previous fill, then creates one owned by this view with the default colors
		/// and a linear gradient. ChartTools.SetColor fills in both the UI color and its cached
		/// rendering copy. SetCurrentValue then copies these values into the dependency properties.
		/// </summary>
		private void CreateFillGraph()
		{
			if( m_fillGraph != null )
				m_fillGraph.Dispose();
			m_fillGraph = new Fill( this );
			ChartTools.SetColor( ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_color );
			ChartTools.SetColor( ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradient );
			m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
            m_fillGraph.SetCurrentValue( Fill.ColorProperty, m_fillGraph.m_colorUI );
            m_fillGraph.SetCurrentValue( Fill.GradientColorProperty, m_fillGraph.m_colorGradientUI );
            m_fillGraph.SetCurrentValue( Fill.GradientFillProperty, m_fillGraph.m_enumGradientFillType );
            // Setting GraphBackgroundProperty raises GraphBackgroundChanged. That handler returns
            // at once because m_fillGraph already holds this fill, so the new fill is not disposed
            // again.
            SetCurrentValue( GraphBackgroundProperty, m_fillGraph );
		}
		protected abstract void CreateZoomPanOptions();
		#endregion

		// Disposal.
		protected override void Dispose( bool disposing )
		{
            // Owned objects are disposed only when disposing is true, but the fields are set to
            // null in both cases.
            if( disposing )
            {
                if( m_bitmapForm != null )
                    m_bitmapForm.Dispose();
                if( m_fillGraph != null )
                    m_fillGraph.Dispose();
                FreeZoomDrawData();
            }
            m_bitmapForm = null;
            m_fillGraph = null;
            base.Dispose( disposing );
		}
		// Reset view properties.
		internal override void ResetViewPanAndRotateState()
		{
			// Only an active pan is cancelled; zoom states are left as they are.
			if( ZoomPanState == ZoomPanState2D.Panning )
				ZoomPanState = ZoomPanState2D.Idle;
		}
		/// <summary>
		/// Passing the same instance does nothing. Otherwise the old fill is disposed, because the
		/// view owns it. A null value leaves the view with no fill.
		/// </summary>
		protected void SetGraphBackground( Fill value )
		{
			if( value == m_fillGraph )
				return;
			if( m_fillGraph != null )
				m_fillGraph.Dispose();
			m_fillGraph = value;
			if( m_fillGraph != null )
				m_fillGraph.SetSubNodeOwners( this );
		}
        /// <summary>
        /// Gets a rectangle defining the area inside margins in DIPs.
        /// </summary>		
        [Description( @"Gets a rectangle defining the area inside margins in DIPs." )]
		public Rect GetMarginsRect( bool useDIP = true )
		{
		    // In DIP mode the pixel margins are divided by the chart's DPI coefficients and cut to
		    // whole numbers. For example, a 30 px left margin with a coefficient of 1.5 gives X =
		    // 20. A 600 px height with margins of 40 and 60 gives (600 - 40 - 60) / 1.5 = 333.
		    // Sizes are clamped at 0, so the height is never negative.
		    Rect rect = new Rect();
			if( useDIP )
			{
                if ( m_chart.IsValidRef() )
                {
                    rect.X = ( int ) ( m_iMarginLeft / m_chart.m_fDPIXCoeff );
                    rect.Y = ( int ) ( m_iMarginTop / m_chart.m_fDPIYCoeff );
                    rect.Height = Math.Max( ( int ) ( ( m_chart.m_iResizeHeight - m_iMarginTop - m_iMarginBottom ) / m_chart.m_fDPIYCoeff ), 0 );
                    rect.Width = Math.Max( ( int ) ( ( m_chart.m_iResizeWidth - m_iMarginLeft - m_iMarginRight ) / m_chart.m_fDPIXCoeff ), 0 );
                }
                else
				    rect = new Rect(( int ) ( m_iMarginLeft / DpiHelper.DpiXFactor ), ( int ) ( m_iMarginTop / DpiHelper.DpiYFactor ), 0, 0) ;
			}
			else
			{
                rect.X = m_iMarginLeft;
                rect.Y = m_iMarginTop;
                if ( m_chart.IsValidRef() )
			    {
                    rect.Height = Math.Max( m_chart.m_iResizeHeight - m_iMarginTop - m_iMarginBottom, 0 );
                    rect.Width = Math.Max( m_chart.m_iResizeWidth - m_iMarginLeft - m_iMarginRight, 0) ;
			    }
			}
			return rect;
		}

		/// <summary>
		/// Same result as the pixel branch of GetMarginsRect, but returned as a RectangleRD for
		/// internal rendering code.
		/// </summary>
		internal RectangleRD GetMarginsRectNonDPI()
		{
			RectangleRD rect = new RectangleRD();
            rect.X = m_iMarginLeft;
            rect.Y = m_iMarginTop;
			if( m_chart.IsValidRef() )
			{
				rect.Height = Math.Max( m_chart.m_iResizeHeight - m_iMarginTop - m_iMarginBottom, 0 );
                rect.Width = Math.Max( m_chart.m_iResizeWidth - m_iMarginLeft - m_iMarginRight, 0 );
			}
			return rect;
		}
		// In :    None.
		// Out:    void.
		// Note:   Frees draw datas.
		internal override void FreeDrawData()
		{
			if( m_fillGraph != null )
				m_fillGraph.FreeDrawData();
			// Series draw data is freed with the flag set to true only when the engine change was
			// the reason for freeing.
			FreeAllSeriesDrawData( m_freeDrawDataReason == FreeDrawDataReason.EngineChanged );
			FreeAxesDrawData();
			FreeZoomDrawData();
			base.FreeDrawData();
		}
		// In :    None.
		// Out:    void.
		// Note:   Frees zoom draw datas.
		protected virtual void FreeZoomDrawData()
		{
			m_ddZoomRect.NullSafeDispose();
			m_ddZoomRect = null;
			m_ddZoomRectCross.NullSafeDispose();
			m_ddZoomRectCross = null;
		}
		/// <summary>
		/// Drops the cached bitmap, because it no longer matches the new size, and marks the view
		/// as resizing.
		/// </summary>
		internal virtual void Resize()
		{
			if( m_bitmapForm != null )
			{
				m_bitmapForm.Dispose();
				m_bitmapForm = null;
			}
			m_bResizing = true;
		}
		// In :    IChartNodeInt ownerNode
		// Out:    bool
		internal override bool SetSubNodeOwners( IChartNodeInt ownerNode )
		{
			// The two results are joined with OR, so the method returns true if either the base
			// nodes or the fill changed owner.
			bool boModifed = base.SetSubNodeOwners( ownerNode );
			if( m_fillGraph != null )
				boModifed |= m_fillGraph.SetSubNodeOwners( this );
			return boModifed;
		}
		// In :    void.
		// Out:    void.
		internal virtual void FreeAllBitmapFillTextures()
		{
			if( m_fillGraph != null && m_fillGraph.m_bitmapFill != null )
				m_fillGraph.m_bitmapFill.DisposeTexture();
		}

		#region OnChanged Handlers

		#region GraphBackgroundChanged
		/// <summary>
		/// Returns early when the new value is the fill already held. Otherwise SetGraphBackground
		/// disposes the old fill and adopts the new one, and the chart is redrawn.
		/// </summary>
		internal static void GraphBackgroundChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			View2D This = ( View2D )d;
			Fill NewValue = ( Fill )e.NewValue;
			if( This.m_fillGraph == NewValue )
                return;
			This.SetGraphBackground( NewValue );
			This.InvalidateChart();
		}
		#endregion

		#endregion
        #region ClonePrivates
        protected override void ClonePrivates( Freezable sourceFreezable )
        {
            base.ClonePrivates( sourceFreezable );            
        }
        #endregion
	}
}
