using Drawing = System.Drawing;
using ElvaRo.WinForms.Charting.TypeConverters;
using Media = System.Windows.Media;
using SWF = System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows;
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.Views
{
	[Serializable]
	[TypeConverter( typeof( GeneralTypeConverter ) )]
	[Description( "XY graph view. Allows super-fast data visualization in XY graph." )]
	public abstract class View2D : ViewBase
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual void FreeAxisRecs(bool creatingDeviceOrDisposing = false) { }
		// Frees the axes' draw data (ViewPolar overrides it; called by View2D.FreeDrawData and ViewRoundBase).
		internal virtual void UnscreenAxes() { }
		internal virtual void InvalidateAllGpuData() { }
		internal virtual void HandleItemsLayoutChanged() { }
		internal virtual void ClearAllPersistencyAreas() { }
		internal virtual void PrepareInternals() { }
		internal virtual void UpdateNodeState() { }
		internal virtual void PreUpdatedEvent() { }
		internal virtual void ChangeRenderingQuality() { }
		internal virtual void GetSegmentBoundsFromDrawData() { }

		#region Dependency Properties
		public static readonly DependencyProperty GraphBackgroundProperty = DependencyProperty.Register( @"GraphBackground", typeof( Fill ), typeof( View2D ), 
			new PropertyMetadata( null, new PropertyChangedCallback( OnGraphBackgroundChanged ) ) );

		internal Fill m_fillGraph = null;

		// OnPropertyChanged notifications
		internal static void OnGraphBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			View2D This = (View2D)d;
			Fill NewValue = (Fill)e.NewValue;

			if ( This.m_fillGraph == NewValue )
				return;

			This.SetGraphBackground( NewValue );

			This.InvalidateChart( 0, null );
		}

		// Properties
		[Category( "Chart" )]
		[Description( "Gets or sets graph background fill. This is a dependency property." )]
		public Fill GraphBackground
		{
			get
			{
				return (Fill)GetValue( GraphBackgroundProperty );
			}

			set
			{
				SetValue( GraphBackgroundProperty, value );
			}

		}
		#endregion




		public enum ObjectType
		{
			Axis,
			Series,
			LegendBox,
			Sectors
		};


		internal enum trkou
		{
			amwmd,
			anabj,
			anabk,
			anabl,
			anabm,
			piket,
			anabo,
			anabp
		}


		private trkou m_ZoomPanStateInternal
		{ get; set; }

		internal trkou anabi
		{
			get
			{ return m_ZoomPanStateInternal; }

			set
			{
				// Assigning the current state again is a no-op, so the draw data is not freed
				// twice.
				if ( m_ZoomPanStateInternal != value )
				{
					// Free ZoomPan data
					if ( m_ZoomPanStateInternal == trkou.anabk )
						FreeZoomDrawData();

					m_ZoomPanStateInternal = value;
				}
			}
		}


		internal Drawing.Bitmap m_bitmapForm = null;
		internal bool m_bResizing = false;
		internal bool m_bLastRenderGDI = false;

		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD m_rctZoomRectangle;

		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.RectangleRD m_rctCanvasSelectRect;

		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData anabd;

		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData anabe;


		public View2D()
			: base()
		{
			Initialize();
		}

		public View2D( LightningChart owner )
			: base( owner )
		{
			Initialize();
		}

		private void Initialize()
		{
			CreateGraphBackground();
            CreateZoomPanOptions(); 
		}

		private void CreateGraphBackground()
		{
			if ( m_fillGraph != null )
				m_fillGraph.Dispose();

			m_fillGraph = new Fill( this );
			ChartTools.AssignColorUI( ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_color );
			ChartTools.AssignColorUI( ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradient );
			m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
			// (The WPF copy mirrors these into the fill's dependency properties; the WinForms Fill has
			// none and keeps the values in the fields set above.)
			// SetCurrentValue triggers OnGraphBackgroundChanged, but SetGraphBackground returns at
			// once because the field already holds this fill.
			SetCurrentValue( GraphBackgroundProperty, m_fillGraph );
		}

		protected abstract void CreateZoomPanOptions();

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( m_bitmapForm != null )
					m_bitmapForm.Dispose();

				if ( m_fillGraph != null )
					m_fillGraph.Dispose();
                FreeZoomDrawData();
            }

			// Fields are nulled even when not disposing, so no disposed object stays referenced.
			m_bitmapForm = null;
			m_fillGraph = null;            

			base.Dispose( disposing );
		}

		internal override void anglx()
		{
			// Only anabo falls back to amwmd; every other state is kept.
			if ( anabi == trkou.anabo )
				anabi = trkou.amwmd;
		}

		protected void SetGraphBackground( Fill value )
		{
			if ( value == m_fillGraph )
				return;
            
			// The previous fill is disposed when it is replaced, so a Fill assigned here becomes
			// owned by this view and must not be shared with another view.
			m_fillGraph?.Dispose();
            m_fillGraph = value;
            // The new fill is re-parented to this view; null clears the background without error.
            m_fillGraph?.ChangeParentChartNode( this );
		}

		[Description( "Gets a rectangle defining the area inside margins in DIPs." )]
		public Drawing.Rectangle GetMarginsRect( bool useDIP = true ) // the WinForms rectangle (the trader's callers read int Width/Right/Bottom)
		{
			Drawing.Rectangle rect = new Drawing.Rectangle();
			if ( useDIP )
			{
				// Without a usable amtbt only the origin is known, so the rectangle keeps zero
				// size.
				if ( ChartExtensions.IsValid( m_Chart, false ) )
				{
					// Margins are divided by the scale factors for DIPs, e.g. a left margin of 60
					// with factor 1.5 gives X = 40. Values are truncated to whole units.
					rect.X = (int)( m_iMarginLeft / m_Chart.m_fDPIXCoeff );
					rect.Y = (int)( m_iMarginTop / m_Chart.m_fDPIYCoeff );
                    // Size is the client extent minus both margins, clamped at zero when the
                    // margins exceed it.
                    rect.Height =  Math.Max( (int)((m_Chart.lmtcv - m_iMarginTop - m_iMarginBottom) / m_Chart.m_fDPIYCoeff), 0 );
					rect.Width =  Math.Max( (int)((m_Chart.lmtcu - m_iMarginLeft - m_iMarginRight) / m_Chart.m_fDPIXCoeff), 0 );                    
				}
				else
				{
					// Falls back to the system DPI factors for the origin only.
					rect = new Drawing.Rectangle(  (int)(m_iMarginLeft / DpiHelper.DpiXFactor), (int)(m_iMarginTop / DpiHelper.DpiYFactor), 0, 0 );
				}
			}
			else
			{
				rect.X = m_iMarginLeft;
				rect.Y = m_iMarginTop;
				if ( ChartExtensions.IsValid( m_Chart, false ) )
				{
                    rect.Height =  Math.Max( m_Chart.lmtcv - m_iMarginTop - m_iMarginBottom, 0 );
					rect.Width =  Math.Max( m_Chart.lmtcu - m_iMarginLeft - m_iMarginRight, 0 );                    
				}
			}
			return rect;
		}

		/// <summary>
		/// Same area as GetMarginsRect(false), returned as a render rectangle.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.RectangleRD anabg()
		{
			ElvaRo.RenderingDefinitions.RectangleRD rc = new ElvaRo.RenderingDefinitions.RectangleRD();

			rc.X = m_iMarginLeft;
			rc.Y = m_iMarginTop;
			if ( ChartExtensions.IsValid( m_Chart, false ) )
			{
                rc.Height =  Math.Max( m_Chart.lmtcv - m_iMarginTop - m_iMarginBottom, 0 );
				rc.Width =  Math.Max( m_Chart.lmtcu - m_iMarginLeft - m_iMarginRight, 0 );                
			}

			return rc;
		}

		internal override void FreeDrawData()
		{
			if ( m_fillGraph != null )
				m_fillGraph.DisposeBrushes();

			// The base class data is released last, after this view's own fill and zoom resources.
			InvalidateDrawData( false );
			UnscreenAxes();
			FreeZoomDrawData();

			base.FreeDrawData();
		}

		protected virtual void FreeZoomDrawData()
		{
			ElvaRo.RenderingEngine.DrawData.Dispose( anabd );
			anabd = null;

			ElvaRo.RenderingEngine.DrawData.Dispose( anabe );
			anabe = null;
		}

		internal virtual void amwle()
		{
			if ( m_bitmapForm != null )
			{
				m_bitmapForm.Dispose();
				m_bitmapForm = null;
			}

			// Dropping the cached bitmap and setting m_bResizing makes the next render rebuild it
			// at the new size.
			m_bResizing = true;
		}


		internal override bool ChangeParentChartNode( IChartNodeInt Owner )
		{
			bool b = base.ChangeParentChartNode( Owner );
			if ( m_fillGraph != null )
				b |= m_fillGraph.ChangeParentChartNode( this );
			return b;
		}

		internal virtual void pjpjq()
		{
			if ( m_fillGraph != null && m_fillGraph.m_bitmapFill != null )
				m_fillGraph.m_bitmapFill.ReleaseImage();
		}
	}
}
