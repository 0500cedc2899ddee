/*
 * Holds the settings of a legend box in an XY chart view: category font and color, an
 * intensity-scale sub-object, the segment it is drawn in and its alignment there, plus mouse-over
 * events for series titles. The font and the color each exist twice, as a WPF-facing value and as
 * a rendering value. The setters, the constructor and the post-deserialization hook keep each pair
 * in step. Most property setters end with NotifyPropertyChanged, passing a Properties hint about
 * what changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    [Serializable]
    [Description("Legend box shows the series names and line/point styles in a box.")]
    public class LegendBoxXY : LegendBoxBase
	{
		#region internal fields
		//additional info categorization
		internal LegendBoxCategorization m_enumCategorization;
		// category UI
		internal System.Windows.Media.Color m_colorCategoryUI;
		// additional info for intensity scale
		internal LegendBoxSurfaces m_legendBoxIntensityScale;
		internal int m_iSegmentIndex;
		internal AlignmentInSegmentGap m_alignmentInSegmentGap;
		[NonSerialized] internal LegendBoxXYRenderer m_renderer;
		/// <summary>
		/// Rendering font built from m_fontCategoryRef. It is not serialized, so
		/// OnDeserializedMethod rebuilds it from the serialized WPF font.
		/// </summary>
		[NonSerialized] internal ChartFont m_fontCategory;
		internal WpfFont m_fontCategoryRef;
		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;
		/// <summary>
		/// Rendering color, gray by default. The constructor derives m_colorCategoryUI from it, and
		/// after deserialization it is rebuilt from m_colorCategoryUI instead.
		/// </summary>
		[NonSerialized] internal ColorRD m_colorCategory = ChartTools.ToColorRD(DefaultColors.Gray2);
		#endregion

		#region public properties
		[Description("Position.")]
		public LegendBoxPositionXY Position
		{
			get { return (LegendBoxPositionXY)m_position; }
			// Whenever the current position is Manual, the manual-located flag is cleared before
			// the new value is stored, even when the new value is Manual again.
			set
			{
				if (m_position == LegendBoxPosition.Manual)
					m_bManualLocated = false;
				m_position = (LegendBoxPosition)value;
				NotifyPropertyChanged(this, this, Properties.Position);
			}
		}

        [Description("Items categorization.")]
		public LegendBoxCategorization Categorization
		{
			get { return m_enumCategorization; }
			set { m_enumCategorization = value; NotifyPropertyChanged(this, this, Properties.Position); }
		}

		[Description("Category font.")]
		public WpfFont CategoryFont
		{
			get { return m_fontCategoryRef; }
			set 
			{
               // The old font is disposed only when a different instance comes in, so reassigning
               // the same font does not dispose the one being kept.
               if (m_fontCategoryRef != null && m_fontCategoryRef != value) m_fontCategoryRef.Dispose();
               m_fontCategoryRef = value;
               m_fontCategory = ChartTools.FromWpfFont(m_fontCategoryRef);
               // If the conversion yields no rendering font, CreateFonts builds the default light
               // font and replaces m_fontCategoryRef with a new WpfFont, disposing the one just
               // assigned.
               if (m_fontCategory == null) CreateFonts();
               NotifyPropertyChanged(this, this, Properties.Position);
            }
		}

		[Description("Category title color.")]
		public System.Windows.Media.Color CategoryColor
		{
			get { return m_colorCategoryUI; }
			// SetColor updates both the UI color and the rendering color, so callers never set
			// m_colorCategory directly.
			set { ChartTools.SetColor(ref m_colorCategoryUI, value, ref m_colorCategory); NotifyPropertyChanged(this, this, Properties.None); }
		}

        [Description("Intensity scales.")]
        public LegendBoxSurfaces IntensityScales
        {
            get { return m_legendBoxIntensityScale; }
            set
            {
                SetIntensityScales(value);
                NotifyPropertyChanged(this, this, Properties.None);
            }
        }

		[Description("LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..")]
		public int SegmentIndex
		{
			get { return m_iSegmentIndex; }
			set
			{
				// Assigning the current index again raises no notification.
				if (m_iSegmentIndex != value)
				{
					m_iSegmentIndex = value;
					NotifyPropertyChanged(this, this, Properties.LegendBoxAlignmentInSegmentGap);
				}
			}
		}

		[Description("LegendBox alignment between Segments.")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get { return m_alignmentInSegmentGap; }
			set
			{
				if (value != m_alignmentInSegmentGap)
				{
					m_alignmentInSegmentGap = value;
					NotifyPropertyChanged(this, this, Properties.None);
				}
			}
        }

        [Description("LegendBox vertical alignment.")]
        public AlignmentInVerticalMargin AlignmentInVerticalMargin
        {
            get { return m_alignmentInVerticalMargin; }
            set
            {
                if (value != m_alignmentInVerticalMargin)
                {
                    m_alignmentInVerticalMargin = value;
                    NotifyPropertyChanged(this, this, Properties.None);
                }
            }
        }

        #endregion

        #region public events
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        [field: NonSerialized, Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        [field: NonSerialized, Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
        #endregion

	   #region public methods
		public LegendBoxXY()
			: this(null)
		{
		}

		public LegendBoxXY(IChartNode owner)
			: base(owner)
		{
			CreateLegendBoxXY();
		}

        /// <summary>
        /// Builds the default fonts and the intensity-scale object first, then makes the box
        /// visible at the bottom right. The UI color is taken from the rendering default so both
        /// start equal.
        /// </summary>
        private void CreateLegendBoxXY()
		{
			CreateFonts();
			CreateSurfaceScale();
			m_bVisible = true;
			m_position = LegendBoxPosition.BottomRight;
            m_colorCategoryUI = ChartTools.ToUiColor(m_colorCategory);
		}

		private void CreateFonts()
		{
			m_fontCategory = TaskXYManager.CreateChartFontLight(ChartXY.m_fFontCategorySize);
			if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
            m_fontCategoryRef = ChartTools.ToWpfFont(m_fontCategory, this);
		}

		private void CreateSurfaceScale()
		{
			m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
		}

		protected override void CreateOffset()
		{
			base.CreateOffset();
		}

        /// <summary>
        /// Any categorization other than None counts as additional info to show.
        /// </summary>
        internal override bool IsAdditionalInfoVisible()
        {
            return m_enumCategorization != LegendBoxCategorization.None;
        }
        #endregion

        #region destructor
		/// <summary>
		/// The category font and the intensity scale are disposed only on an explicit dispose. The
		/// references are cleared on both paths, and the base cleanup runs last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if(m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
                    if(m_legendBoxIntensityScale != null) m_legendBoxIntensityScale.Dispose();
			}
            m_fontCategoryRef = null;
			m_fontCategory = null;
			m_legendBoxIntensityScale = null;

			base.Dispose(disposing);
        }
        #endregion

		#region private methods
		/// <summary>
		/// The previous scale is disposed only when it is replaced by a different object. A
		/// non-null scale is re-parented to this box. Null is replaced by a fresh
		/// LegendBoxSurfaces, so the field stays non-null after a set.
		/// </summary>
		private void SetIntensityScales(LegendBoxSurfaces scale)
		{
			if (m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != scale)
				m_legendBoxIntensityScale.Dispose();
			m_legendBoxIntensityScale = scale;
			if (m_legendBoxIntensityScale != null)
				m_legendBoxIntensityScale.SetParent(this);
			else
				CreateSurfaceScale();
        }

		internal override void AddSelfToOwnerList(ChartNode node)
		{
			if (m_bActive && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listLegendBoxes != null)
				m_owner.Chart.m_viewXY.m_listLegendBoxes.Remove((LegendBoxXY)(object)node);
        }
        #endregion

        #region internal methods
		/// <summary>
		/// The flag picks the event: true raises SeriesTitleMouseMoveOverOn and false raises
		/// SeriesTitleMouseMoveOverOff. Each event carries the hit series. The event arguments are
		/// built only when that event has subscribers.
		/// </summary>
		internal void FireSeriesTitleMouseMoveOverOn(bool on, SeriesXY.SeriesBaseXY seriesHit)
		{
			if (on)
			{
				if (SeriesTitleMouseMoveOverOn != null)
				{
					var arg = new SeriesTitleDeviceMovedEventArgs();
					arg.Series = seriesHit;
					SeriesTitleMouseMoveOverOn(this, arg);
				}
			}
			else
			{
				if (SeriesTitleMouseMoveOverOff != null)
				{
					var arg = new SeriesTitleDeviceMovedEventArgs();
					arg.Series = seriesHit;
					SeriesTitleMouseMoveOverOff(this, arg);
				}
			}
		}

        internal override void SetPosition(LegendBoxPosition position)
        {
            base.SetPosition(position);
        }
        
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            m_colorCategory = ChartTools.ToColorRD(m_colorCategoryUI);

            //font
            m_fontCategory = ChartTools.FromWpfFont(m_fontCategoryRef);
        }

        public override string ToString()
        {
            return "";
        }
        #endregion
	}
}
