/*
 * LegendBoxXY is a WPF dependency-object legend box for an XY view. It keeps each setting in two
 * places: a dependency property, and an internal m_ field that the rest of the chart reads. Every
 * property-changed handler casts the new value, returns early when it equals the field, otherwise
 * stores it and calls mtvhe with a flag value that differs between handlers. The constructor
 * builds a default category font and intensity scales, fills the fields first and then pushes them
 * into the properties with SetCurrentValue, so the handlers see equal values and return.
 * LineCollectionCollection is a typed child collection of LineCollection items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	///  Legend box shows the series names and line/point styles in a box.
	/// </summary>
	[ Serializable ] 
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY:LegendBoxBase
	{
		#region Dependency Properties
		public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register(global::jjkxj.mudtt(39334), typeof(LegendBoxCategorization),
			typeof(LegendBoxXY), new PropertyMetadata(
			LegendBoxCategorization.None, OnCategorizationChanged));
		public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register(global::jjkxj.mudtt(39349), typeof(WpfFont),
			typeof(LegendBoxXY), new PropertyMetadata(null, OnCategoryFontChanged));
		public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register(global::jjkxj.mudtt(39298), typeof(System.Windows.Media.Color),
			typeof(LegendBoxXY), new PropertyMetadata(
			DefaultColors.mtukc, OnCategoryColorChanged));
		public static readonly DependencyProperty IntensityScalesProperty = DependencyProperty.Register(global::jjkxj.mudtt(39312), typeof(LegendBoxSurfaces),
			typeof(LegendBoxXY), new PropertyMetadata(null, OnIntensityScalesChanged));
		public static readonly DependencyProperty SegmentIndexProperty = DependencyProperty.Register(global::jjkxj.mudtt(39392), typeof(int),
			typeof(LegendBoxXY), new PropertyMetadata(
			0, OnSegmentIndexChanged));
		/// <summary>
		/// Unlike the other registrations, Position's changed callback is the inherited
		/// LegendBoxBase.mtxhi, so position changes are handled in the base class; mtyxj below
		/// pushes base-side position changes back into this property.
		/// </summary>
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(global::jjkxj.mudtt(39421), typeof(LegendBoxPositionXY),
			typeof(LegendBoxXY), new PropertyMetadata(
			LegendBoxPositionXY.BottomRight, LegendBoxBase.mtxhi));
		public static readonly DependencyProperty AlignmentInSegmentGapProperty = DependencyProperty.Register(global::jjkxj.mudtt(39414), typeof(AlignmentInSegmentGap),
			typeof(LegendBoxXY), new PropertyMetadata(
			AlignmentInSegmentGap.Near, OnAlignmentInSegmentGapChanged));
		public static readonly DependencyProperty AlignmentInVerticalMarginProperty = DependencyProperty.Register(global::jjkxj.mudtt(39388), typeof(AlignmentInVerticalMargin),
			typeof(LegendBoxXY), new PropertyMetadata(
			AlignmentInVerticalMargin.Center, OnAlignmentInVerticalMarginChanged));

		#endregion Dependency Properties
		#region Dependency Handlers

		/// <summary>
		/// A repeated value stops at the equality check, so mtvhe is never called for it; for
		/// example, setting None while the field already holds None does nothing.
		/// </summary>
		internal static void OnCategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			LegendBoxCategorization categorization=( LegendBoxCategorization )e.NewValue;
			if ( legendBox.m_enumCategorization==categorization)
			{
				return;
			}
			legendBox.m_enumCategorization=categorization;
			legendBox.mtvhe( 16u, null );
		}

		/// <summary>
		/// The early return needs both equality and a non-null font, so assigning null always goes
		/// on to rebuild a default font.
		/// </summary>
		internal static void OnCategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			WpfFont font=( WpfFont )e.NewValue;
			if ( legendBox.m_fontCategoryRef==font&&font!=null)
			{
				return;
			}
			legendBox.m_fontCategoryRef=font;
			// The WpfFont is converted by mttmd into the jjkol form kept in m_fontCategory; when
			// that yields null, CreateDefaultCategoryFont replaces both fields and sets the
			// property again, and that nested callback returns at the equality check before this
			// one reaches mtvhe.
			legendBox.m_fontCategory=global::jjkrh.mttmd( legendBox.m_fontCategoryRef );
			if ( legendBox.m_fontCategory==null)
			{
				legendBox.CreateDefaultCategoryFont();
			}
			else
			{
				// A usable font is handed this legend box through muegn.
				legendBox.m_fontCategoryRef.muegn( legendBox );
			}
			legendBox.mtvhe( 16u, null );
		}

		internal static void OnCategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			System.Windows.Media.Color color=( System.Windows.Media.Color )e.NewValue;
			if ( legendBox.m_colorCategoryUI==color)
			{
				return;
			}
			// mtufp receives the WPF color and the ColorRD field by reference, so both fields are
			// updated by this one call.
			ChartTools.mtufp( ref legendBox.m_colorCategoryUI, color, ref legendBox.m_colorCategory );
			legendBox.mtvhe( 0u, null );
		}

		internal static void OnIntensityScalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			LegendBoxSurfaces scales=( LegendBoxSurfaces )e.NewValue;
			if ( legendBox.m_legendBoxIntensityScale==scales)
			{
				return;
			}
			// SetIntensityScales disposes the previous scales object when it differs, and swaps in
			// a fresh LegendBoxSurfaces if the new value is null.
			legendBox.SetIntensityScales( scales );
			legendBox.mtvhe( 0u, null );
		}

		internal static void OnSegmentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			int segmentIndex=( int )e.NewValue;
			if ( legendBox.m_iSegmentIndex==segmentIndex)
			{
				return;
			}
			legendBox.m_iSegmentIndex=segmentIndex;
			// Segment index and vertical alignment pass 1048576u to mtvhe, while the gap alignment
			// passes 0u.
			legendBox.mtvhe( 1048576u, null );
		}

		internal static void OnAlignmentInSegmentGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			AlignmentInSegmentGap alignment=( AlignmentInSegmentGap )e.NewValue;
			if ( legendBox.m_alignmentInSegmentGap==alignment)
			{
				return;
			}
			legendBox.m_alignmentInSegmentGap=alignment;
			legendBox.mtvhe( 0u, null );
		}

		internal static void OnAlignmentInVerticalMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBox=( LegendBoxXY )d;
			AlignmentInVerticalMargin alignment=( AlignmentInVerticalMargin )e.NewValue;
			if ( legendBox.m_alignmentInVerticalMargin==alignment)
			{
				return;
			}
			legendBox.m_alignmentInVerticalMargin=alignment;
			legendBox.mtvhe( 1048576u, null );
		}

		#endregion
		#region CLR Properties

		/// <summary>
		///  Items categorization.
		/// </summary>
		[Description("Items categorization.")]
		public LegendBoxCategorization Categorization
		{
			get
			{
				return ( LegendBoxCategorization )GetValue( CategorizationProperty  );
			}
			set
			{
				SetValue( CategorizationProperty, value );
			}
		}

		/// <summary>
		///  Category font.
		/// </summary>
		[Description("Category font.")]
		public WpfFont CategoryFont
		{
			get
			{
				return ( WpfFont )GetValue( CategoryFontProperty  );
			}
			set
			{
				SetValue( CategoryFontProperty, value );
			}
		}

		/// <summary>
		///  Category title color.
		/// </summary>
		[Description("Category title color.")]
		public System.Windows.Media.Color CategoryColor
		{
			get
			{
				return ( System.Windows.Media.Color )GetValue( CategoryColorProperty  );
			}
			set
			{
				SetValue( CategoryColorProperty, value );
			}
		}

		/// <summary>
		///  Intensity scales.
		/// </summary>
		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales
		{
			get
			{
				return ( LegendBoxSurfaces )GetValue( IntensityScalesProperty  );
			}
			set
			{
				SetValue( IntensityScalesProperty, value );
			}
		}

		/// <summary>
		///  Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.
		/// </summary>
		[Description("Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.")]
		public int SegmentIndex
		{
			get
			{
				return ( int )GetValue( SegmentIndexProperty  );
			}
			set
			{
				SetValue( SegmentIndexProperty, value );
			}
		}

		/// <summary>
		///  Gets or sets position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets position. This is a dependency property.")]
		public LegendBoxPositionXY Position
		{
			get
			{
				return ( LegendBoxPositionXY )GetValue( PositionProperty  );
			}
			set
			{
				SetValue( PositionProperty, value );
			}
		}

		/// <summary>
		///  LegendBox alignment between Segments.
		/// </summary>
		[Description("LegendBox alignment between Segments.")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get
			{
				return ( AlignmentInSegmentGap )GetValue( AlignmentInSegmentGapProperty  );
			}
			set
			{
				SetValue( AlignmentInSegmentGapProperty, value );
			}
		}

		/// <summary>
		///  LegendBox vertical alignment. Align LegendBoxes rendered on top by given edge. This is a dependency property.
		/// </summary>
		[Description("LegendBox vertical alignment. Align LegendBoxes rendered on top by given edge. This is a dependency property.")]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get
			{
				return ( AlignmentInVerticalMargin )GetValue( AlignmentInVerticalMarginProperty  );
			}
			set
			{
				SetValue( AlignmentInVerticalMarginProperty, value );
			}
		}

		#endregion CLR Properties
		#region Events

		/// <summary>
		///  The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		///  The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// The event's backing field is excluded from serialization, so subscribers are not written
		/// out with the legend box.
		/// </summary>
		[field:NonSerialized]
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		[field:NonSerialized]
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves out over the series title.")]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

		#endregion Events
		#region Fields and constructors

		[NonSerialized]
		internal global::jjkum m_renderObject;

		/// <summary>
		/// m_fontCategoryRef is the WpfFont exposed through CategoryFont; m_fontCategory is derived
		/// from it and must be rebuilt whenever it changes.
		/// </summary>
		internal WpfFont m_fontCategoryRef;

		internal global::jjkol m_fontCategory;

		internal LegendBoxCategorization m_enumCategorization;

		/// <summary>
		/// m_colorCategoryUI and m_colorCategory describe the same category color in WPF and
		/// ColorRD forms and are updated together.
		/// </summary>
		internal System.Windows.Media.Color m_colorCategoryUI;

		internal LegendBoxSurfaces m_legendBoxIntensityScale=null;

		internal int m_iSegmentIndex=0;

		internal AlignmentInSegmentGap m_alignmentInSegmentGap;

		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin=AlignmentInVerticalMargin.Center;
		
		/// <summary>
		/// Field initializers run before the constructor body, so this already holds the default
		/// color when InitLegendBoxXY converts it back into m_colorCategoryUI.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorCategory=global::jjkrh.mttis(DefaultColors.mtukc);

		#region Create and init

		/// <summary>
		/// The parameterless constructor chains with a null owner and runs the same initialization.
		/// </summary>
		public LegendBoxXY() : this( null )
		{
		}

		public LegendBoxXY(IChartNode owner):base( owner )
		{
			InitLegendBoxXY();
		}

		private void InitLegendBoxXY()
		{
			// The font and the scales are created before the properties are set, so the handlers
			// triggered by SetCurrentValue find matching fields and return early.
			CreateDefaultCategoryFont();
			CreateIntensityScales();

			m_bVisible=true;
			m_position=LegendBoxPosition.BottomRight;
			m_colorCategoryUI=global::jjkrh.mttmc( m_colorCategory );

			// SetCurrentValue, unlike SetValue, changes the effective value without replacing a
			// binding or local value that may be set later.
			SetCurrentValue( VisibleProperty, m_bVisible );
			SetCurrentValue( PositionProperty, ( LegendBoxPositionXY )m_position );
			SetCurrentValue( CategoryColorProperty, m_colorCategoryUI );
		}

		private void CreateDefaultCategoryFont()
		{
			// Any existing m_fontCategoryRef is disposed before a new one wrapping the default
			// font is created, so one legend box does not hold two font wrappers.
			m_fontCategory=global::jjktk.mttta( global::jjktj.mtunk );
			if ( m_fontCategoryRef!=null)
			{
				m_fontCategoryRef.Dispose();
			}
			m_fontCategoryRef=global::jjkrh.mtqrg( m_fontCategory, this );
			SetCurrentValue( CategoryFontProperty, m_fontCategoryRef );
		}

		private void CreateIntensityScales()
		{
			// A new LegendBoxSurfaces is created with this legend box as its argument, and the
			// field is set before the property so the changed callback returns at its equality
			// check.
			m_legendBoxIntensityScale=new LegendBoxSurfaces( this );
			SetCurrentValue( IntensityScalesProperty, m_legendBoxIntensityScale );
		}

		#endregion Create and init

		/// <summary>
		///  This method is called when the legend must be created where the mouse has been clicked.
		/// </summary>
		protected override void CreateOffset()
		{
			// After the base builds m_offset, its integer fields are copied into the X and Y
			// dependency properties so the properties report the same offset.
			base.CreateOffset();
			m_offset.SetCurrentValue( PointIntXY.XProperty, m_offset.m_iX );
			m_offset.SetCurrentValue( PointIntXY.YProperty, m_offset.m_iY );
		}

		/// <summary>
		///  True if legend box categorization is enabled.
		/// </summary>
		/// <returns>System.Boolean</returns>
		internal override bool muegx()
		{
			// This reads the field, not the property, so it reflects the last value handled by
			// OnCategorizationChanged.
			return ( m_enumCategorization!=LegendBoxCategorization.None );
		}

		/// <summary>
		///  Releases the resources used by the LegendBox.
		/// </summary>
		/// <param name="disposing">Determines whether to release both managed and unmanaged resources or just unmanaged ones.</param>
		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only when disposing is true, but the references are
			// cleared on both paths before the base class disposes.
			if ( disposing)
			{
				if ( m_fontCategoryRef!=null)
				{
					m_fontCategoryRef.Dispose();
				}
				if ( m_legendBoxIntensityScale!=null)
				{
					m_legendBoxIntensityScale.Dispose();
				}
			}
			m_fontCategoryRef=null;
			m_fontCategory=null;
			m_legendBoxIntensityScale=null;
			base.Dispose( disposing );
		}

		private void SetIntensityScales(LegendBoxSurfaces scales)
		{
			// An object is disposed only when it is replaced by a different one, so setting the
			// same instance again keeps it alive.
			if ( m_legendBoxIntensityScale!=null&&m_legendBoxIntensityScale!=scales)
			{
				m_legendBoxIntensityScale.Dispose();
			}
			m_legendBoxIntensityScale=scales;
			if ( m_legendBoxIntensityScale!=null)
			{
				m_legendBoxIntensityScale.muegn( this );
			}
			else
			{
				// A null value never leaves the legend box without scales; for example, setting
				// IntensityScales to null disposes the old scales, creates a new one and pushes it
				// through SetCurrentValue, whose nested callback returns because the field already
				// matches.
				CreateIntensityScales();
			}
		}

		/// <summary>
		///  Removes the given legend box from the legend box list of the chart's XY view.
		/// </summary>
		/// <param name="node">Legend box to remove.</param>
		internal override void muegk(ChartNode node)
		{
			// Removal happens only when mtqxf is true and the whole chain from mtucu to the legend
			// box list is non-null; otherwise the call does nothing, and the cast throws if node
			// is not a LegendBoxXY.
			if ( mtqxf&&mtucu!=null&&mtucu.Chart!=null&&mtucu.Chart.m_viewXY.m_listLegendBoxes!=null)
			{
				mtucu.Chart.m_viewXY.m_listLegendBoxes.Remove( ( LegendBoxXY )node );
			}
		}

		/// <summary>
		///  Raises the series title mouse over on or off event.
		/// </summary>
		/// <param name="bOver">True if mouse over, else mouse out.</param>
		/// <param name="series">Series associated to title.</param>
		internal void RaiseSeriesTitleMouseOver(bool bOver, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series)
		{
			// Only one of the two events is raised per call, and event args are allocated only
			// when that event has subscribers.
			if ( bOver)
			{
				if ( SeriesTitleMouseMoveOverOn!=null)
				{
					SeriesTitleDeviceMovedEventArgs args=new SeriesTitleDeviceMovedEventArgs();
					args.Series=series;
					SeriesTitleMouseMoveOverOn( this, args );
				}
			}
			else
			{
				if ( SeriesTitleMouseMoveOverOff!=null)
				{
					SeriesTitleDeviceMovedEventArgs args=new SeriesTitleDeviceMovedEventArgs();
					args.Series=series;
					SeriesTitleMouseMoveOverOff( this, args );
				}
			}
		}

		/// <summary>
		///  Called when position is changed. Updates the Position property accordingly.
		/// </summary>
		/// <param name="position">Legend box position.</param>
		internal override void mtyxj(LegendBoxPosition position)
		{
			// mtxgp is held true only while PositionProperty is updated from the converted base
			// position, and is cleared right after.
			base.mtyxj( position );
			mtxgp=true;
			SetCurrentValue( PositionProperty, global::jjkrh.mttli( position ) );
			mtxgp=false;
		}

		[OnDeserialized]
		private void OnDeserializedLegendBox(System.Runtime.Serialization.StreamingContext context)
		{
			// After deserialization, the non-serialized ColorRD is rebuilt from the serialized WPF
			// color, and m_fontCategory is rebuilt from m_fontCategoryRef.
			m_colorCategory=global::jjkrh.mttis( m_colorCategoryUI );
			m_fontCategory=global::jjkrh.mttmd( m_fontCategoryRef );
		}

		/// <summary>
		///  Returns an empty string.
		/// </summary>
		/// <returns>Empty string</returns>
		public override string ToString()
		{
			return "";
		}

		#endregion Fields and constructors
		/// <summary>
		/// WPF Freezable cloning calls CreateInstanceCore for a new instance; the parameterless
		/// constructor runs the full initialization, including a default font and scales.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new LegendBoxXY();
		}
	}//LegendBox
    /// <summary>
    /// A typed ChildObjectCollection holding LineCollection items, with only an empty parameterless
    /// constructor.
    /// </summary>
    public class LineCollectionCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection>
    {
        public LineCollectionCollection()
        {
        }
    }
}
