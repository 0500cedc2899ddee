/*
 * Holds the settings of the legend box in an XY chart: how items are grouped into categories, the
 * font and color of category titles, a nested intensity-scale object, and where the box sits among
 * segments. The constructor runs Initialize, which builds the category font and the
 * intensity-scale object and then sets the box visible at the bottom right. Most setters store the
 * value and then call OnPropertyChanged with a flag value. The shared font and the rendering color
 * are not serialized and are rebuilt from their serialized counterparts after deserialization.
 * Dispose releases the font and the intensity-scale object.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;

using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	#region LegendBoxXY

    [TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	[Serializable]
	public partial class LegendBoxXY
		: LegendBoxBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool rbkpw;

		// Fields that this class reads and writes and that none of its files declared.
		internal bool rjrdv;

		#region Internals

		/// <summary>
		/// Any value other than None makes IsCategorized return true.
		/// </summary>
		internal LegendBoxCategorization m_enumCategorization;
		/// <summary>
		/// The color exposed through CategoryColor. It mirrors m_colorCategory: the setter updates
		/// both, and OnDeserialized rebuilds m_colorCategory from this one.
		/// </summary>
		internal Color m_colorCategoryUI;
		internal LegendBoxSurfaces m_legendBoxIntensityScale;
		/// <summary>
		/// Changing this raises OnPropertyChanged with a flag value that differs from the one the
		/// other setters pass.
		/// </summary>
		internal int m_iSegmentIndex;
        internal AlignmentInSegmentGap m_alignmentInSegmentGap;
        /// <summary>
        /// Starts at Center; AlignmentInSegmentGap starts at its enum default.
        /// </summary>
        internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;

		#endregion


		#region Privates


		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
		/// <summary>
		/// The field: target keeps subscribers out of serialization, so both event fields are null
		/// after deserialization until handlers subscribe again.
		/// </summary>
		[field: NonSerialized] private SeriesTitleMouseMoveOverOnEventHandler m_seriesTitleMouseMoveOverOn;
		[field: NonSerialized] private SeriesTitleMouseMoveOverOffEventHandler m_seriesTitleMouseMoveOverOff;
		/// <summary>
		/// Not serialized, so OnDeserialized derives it again from m_fontCategoryRef.
		/// </summary>
		[NonSerialized] internal SharedFont m_fontCategory;
        /// <summary>
        /// Field initializers are skipped during deserialization, so OnDeserialized restores this
        /// value from m_colorCategoryUI.
        /// </summary>
        [NonSerialized] internal ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.ToColorRD();
		internal WpfFont m_fontCategoryRef;

		#endregion


		#region LegendBoxXY constructors

		/// <summary>
		/// Creates a legend box that has no owner node.
		/// </summary>
		public LegendBoxXY() : this(null) { }
		public LegendBoxXY(IChartNode owner) 
			: base(owner) 
		{
			Initialize();
		}

		private void Initialize()
		{
			CreateCategoryFont();	
			CreateIntensityScales();

			m_bVisible = true;
			m_position = LegendBoxPosition.BottomRight;
			// Depends on the field initializer of m_colorCategory having already run, so the UI
			// color starts at the default category color.
			m_colorCategoryUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorCategory);
		}
		#endregion


		#region CreateCategoryFont
		private void CreateCategoryFont()
		{
			// Disposes whatever m_fontCategoryRef currently holds before replacing it. The field
			// is null during construction, so nothing is disposed then.
			m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxXYCategory);

			// Delete old font.
			if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();

			m_fontCategoryRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontCategory, this);
		}
		#endregion


		#region CreateIntensityScales
		private void CreateIntensityScales()
		{
			// Passes this as the parent and drops the earlier reference without disposing it.
			// SetIntensityScales disposes the old object before it calls this.
			m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
		}
		#endregion


		#region Position
		/// <summary>
		/// Position.
		/// </summary>
		[Description("Position.")]
		public LegendBoxPositionXY Position
		{
			// The cast between the two position enums goes by underlying value, so their members
			// must line up.
			get { return (LegendBoxPositionXY)m_position; }
			set 
			{
				// If the box was positioned manually, rjrdv is cleared before the new value is
				// stored, whatever that value is, including Manual again.
				if (m_position == LegendBoxPosition.Manual) rjrdv = false;
				m_position = (LegendBoxPosition)value;
				OnPropertyChanged(this, this, 16U);
			}
		}
		#endregion


		#region CreateOffset
		protected override void CreateOffset()
		{
			// Only forwards to the base class.
			base.CreateOffset();
		}
		#endregion


		#region Categorization
		/// <summary>
		/// Items categorization.
		/// </summary>
		[Description("Items categorization.")]
		public LegendBoxCategorization Categorization
		{
			get { return m_enumCategorization; }
			set 
			{ 
				m_enumCategorization = value;
				OnPropertyChanged(this, this, 16U);
			}
		}
		#endregion


		#region rjxkm
		/// <summary>
		/// Are there any categories.
		/// </summary>
		internal override bool IsCategorized()
		{
			return m_enumCategorization == LegendBoxCategorization.None ? false : true;
		}
		#endregion


		#region Dispose
		/// <summary>
		/// Managed objects are disposed only when disposing is true. The references are cleared in
		/// both cases, and the base class is disposed last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
				if (m_legendBoxIntensityScale != null) m_legendBoxIntensityScale.Dispose();
			}
			m_fontCategoryRef = null;
			m_fontCategory = null;
			m_legendBoxIntensityScale = null;

			base.Dispose(disposing);
		}
		#endregion


		#region SetIntensityScales
		private void SetIntensityScales(LegendBoxSurfaces intensityScales)
		{
			// The old object is disposed only when it differs from the incoming one, so assigning
			// the current instance again keeps it alive. Assigning null disposes the old object,
			// and the else branch then builds a fresh default, so the property never stays null.
			if (m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != intensityScales) m_legendBoxIntensityScale.Dispose();
			m_legendBoxIntensityScale = intensityScales;
			if (m_legendBoxIntensityScale != null)
			{
				// Moves the incoming object under this legend box.
				m_legendBoxIntensityScale.SetNewParent(this);
			}
			else 
			{
				CreateIntensityScales();
			}
		}
		#endregion


		#region CategoryFont
		/// <summary>
		/// Category font.
		/// </summary>
		[Description("Category font.")]
		public WpfFont CategoryFont
		{
			get { return m_fontCategoryRef; }
			set 
			{
				// Follows the same rule as the intensity scales: the old font is disposed only
				// when a different font replaces it.
				if (m_fontCategoryRef != null && m_fontCategoryRef != value) m_fontCategoryRef.Dispose();
				m_fontCategoryRef = value;
				m_fontCategory = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
				// If the new font cannot be converted, for example because it is null, a default
				// category font is created instead.
				if (m_fontCategory == null)
					CreateCategoryFont();
				OnPropertyChanged(this, this, 16U);
			}
		}
		#endregion


		#region CategoryColor
		/// <summary>
		/// Category title color.
		/// </summary>
		[Description("Category title color.")]
		public Color CategoryColor
		{
			get { return m_colorCategoryUI; }
			set 
			{ 
				// Updates the UI color and the rendering color together, so the two cannot drift
				// apart.
				ChartTools.SetColorAndUpdateColorRD(ref m_colorCategoryUI, value, ref m_colorCategory);
				OnPropertyChanged(this, this, 0);
			}
		}
		#endregion


		#region IntensityScales
		/// <summary>
		/// Intensity scales.
		/// </summary>
		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales 
		{
			get { return m_legendBoxIntensityScale; }
			set 
			{
				SetIntensityScales(value);
				OnPropertyChanged(this, this, 0U);
			}
		}
		#endregion


		#region RaiseSeriesTitleMouseMoveOver
		internal void RaiseSeriesTitleMouseMoveOver(bool isOver, SeriesBaseXY series)
		{
			// isOver chooses between the On and Off events. Event arguments are built only when
			// that event has subscribers.
			if (isOver)
			{
				if (m_seriesTitleMouseMoveOverOn != null)
				{
					var h = new SeriesTitleDeviceMovedEventArgs();
					h.Series = series;
					m_seriesTitleMouseMoveOverOn(this, h);
				}
			}
			else
			{
				if (m_seriesTitleMouseMoveOverOff != null)
				{
					var h = new SeriesTitleDeviceMovedEventArgs();
					h.Series = series;
					m_seriesTitleMouseMoveOverOff(this, h);
				}
			}
		}
		#endregion


		#region SeriesTitleMouseMoveOverOn
		/// <summary>
		/// Occurs when the mouse pointer moves in over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
		{ add {m_seriesTitleMouseMoveOverOn += value;} remove {m_seriesTitleMouseMoveOverOn -= value;} }
		#endregion


		#region SeriesTitleMouseMoveOverOff
		/// <summary>
		/// Occurs when the mouse pointer moves out over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves out over the series title.")]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        { add { m_seriesTitleMouseMoveOverOff += value; } remove { m_seriesTitleMouseMoveOverOff -= value; } }
		#endregion


		#region AlignmentInSegmentGap
		/// <summary>
		/// LegendBox alignment between Segments.
		/// </summary>
		[Description("LegendBox alignment between Segments.")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
            get { return m_alignmentInSegmentGap; }
			// Raises a change only when the value actually differs. Position and Categorization
			// raise a change on every assignment.
			set { if (value != m_alignmentInSegmentGap) { m_alignmentInSegmentGap = value; OnPropertyChanged(this, this, 0U); } }
		}
		#endregion


		#region AlignmentInVerticalMargin
		/// <summary>
		/// LegendBox vertical alignment.
		/// </summary>
		[Description("LegendBox vertical alignment.")]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get { return m_alignmentInVerticalMargin; }
			set { if (value != m_alignmentInVerticalMargin) { m_alignmentInVerticalMargin = value; OnPropertyChanged(this, this, 0U); } }
		}
		#endregion


		#region SegmentIndex
		/// <summary>
		/// LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..
		/// </summary>
		[Description("LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..")]
		public int SegmentIndex
		{
			get { return m_iSegmentIndex; }
			set
			{
				if (m_iSegmentIndex != value)
				{
					m_iSegmentIndex = value;
					OnPropertyChanged(this, this, 1048576U);
				}
			}
		}
		#endregion


		#region rjswv
		internal override void SetPositionValue(LegendBoxPosition position)
		{
			// Only forwards to the base class.
			base.SetPositionValue(position);
		}
		#endregion


		#region OnDeserialized
		/// <summary>
		/// Runs after the serialized fields are restored. It rebuilds the two non-serialized fields
		/// from their serialized counterparts.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)        
		{
			m_colorCategory = m_colorCategoryUI.ToColorRD();
			m_fontCategory = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
		}
		#endregion


		#region ToString
		public override string ToString()
		{
			return "";
		}
		#endregion
	}

	#endregion
}
