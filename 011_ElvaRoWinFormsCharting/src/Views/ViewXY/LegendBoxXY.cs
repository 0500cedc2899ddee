using System;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// Legend box that shows series name and custom icon.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[DescriptionAttribute("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY : LegendBoxBase
	{            
        
		#region Events

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [DescriptionAttribute("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [DescriptionAttribute("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);        

		#endregion // Events

		#region Events (event handler)

        [NonSerializedAttribute]
        internal CSDiagnosticsProfile_UIInteraction mCSDiagnosticsProfile_UIInteraction = null;
        
        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;


		#endregion // Events (event handler)

		#region Public properties

        /// <summary>
        /// Legend position.
        /// </summary>
        [DescriptionAttribute("Position.")]
        [DefaultValue(Charting.LegendBoxPosition.BottomRight)]
        public new LegendBoxPositionXY Position
        {
            get { return (LegendBoxPositionXY)this.m_position; }
            set
            {
                // Leaving Manual position clears the manually-moved flag so automatic placement
                // takes effect again. The flag is checked against the old position, before it is
                // overwritten.
                if (m_position == LegendBoxPosition.Manual) m_bManuallyMoved = false;
                m_position = (LegendBoxPosition)value;
                // Flag 16 is used for changes that affect layout (position, categorization,
                // category font); colour and alignment changes below pass 0.
                base.NotifyBranchVisual(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Legend categorization.
        /// </summary>
        [DescriptionAttribute("Items categorization.")]
        [DefaultValue(LegendBoxCategorization.None)]
        public LegendBoxCategorization Categorization
        {
            get { return this.m_enumCategorization; }
            set
            {
                this.m_enumCategorization = value;
                base.NotifyBranchVisual(this, this, 16u, "");
            }
        }

		internal LegendBoxCategorization m_enumCategorization;

		/// <summary>
		/// Legend category font.
		/// </summary>
		[DescriptionAttribute("Category font.")] 
		public Font CategoryFont
		{
			get 
			{
				return this.m_fontCategoryRef;
			}

			set 
			{
				// The old font is disposed only when a different instance is assigned; reassigning
				// the same Font keeps it alive. The caller hands ownership of the new Font to this
				// legend box, which disposes it on replacement or Dispose.
				if (this.m_fontCategoryRef != null && this.m_fontCategoryRef != value)
				{
					this.m_fontCategoryRef.Dispose();
				}
					

				this.m_fontCategoryRef = value;                
				this._fontCategory_RD = LogicTools.BorrowFontRD(this.m_fontCategoryRef);
				// When no rendering font can be borrowed from the assigned Font, the default
				// category font replaces it, so the assigned Font is disposed and
				// m_fontCategoryRef no longer refers to it.
				if (_fontCategory_RD == null)
					this.CreateDefaultCategoryFont();
				// Mark branch dirty!
				base.NotifyBranchVisual(this, this, 16u, "");
			}
		}

        internal Font m_fontCategoryRef;

		/// <summary>
		/// Legend category font RD representation.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.FontRD _fontCategory_RD;

		/// <summary>
		/// Legend category title color.
		/// </summary>
		[DescriptionAttribute("Category title color.")] 
		[DefaultValue(typeof(System.Drawing.Color), "White")]
		public Color CategoryColor
		{
			get 
			{
				return this.m_colorCategoryUI;
			}

			set
			{
                ChartTools.SetColor(ref this.m_colorCategoryUI, value, ref _colorCategory_RD);
                // Mark branch dirty!
                base.NotifyBranchVisual(this, this, 0u, "");
			}
		}

		internal Color m_colorCategoryUI;

		/// <summary>
        /// Legend category title color RD representation.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD _colorCategory_RD = LogicTools.CreateColorRD(DefaultColors.LegendBoxCategory);

		/// <summary>
		/// Intensity scales.
		/// </summary>
        [DescriptionAttribute("Intensity scales.")]        
		public LegendBoxSurfaces IntensityScales
		{
			get { return this.m_legendBoxIntensityScale; }
			set
			{
				this.SetIntensityScales( value );

				// Mark branch dirty!
				base.NotifyBranchVisual( this, this, 0u, "" );
			}
		}

		internal LegendBoxSurfaces m_legendBoxIntensityScale;

		/// <summary>
		/// Index of Segment, on which LegendBox is drawn..
		/// </summary>
		[DescriptionAttribute("LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..")]
		public int SegmentIndex
		{
			get 
			{
				return this.m_iSegmentIndex;
			}

			set
			{
				if ( this.m_iSegmentIndex != value )
				{
					this.m_iSegmentIndex = value;
					// Mark branch dirty!
					base.NotifyBranchVisual( this, this, 1048576u, "" );
				}
			}
		}

		internal int m_iSegmentIndex;

		/// <summary>
		/// Alignment within Segment.
		/// </summary>
		[DescriptionAttribute("LegendBox alignment between Segments.")]
		[DefaultValue(ElvaRo.WinForms.Charting.AlignmentInSegmentGap.Near)]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get 
			{
				return this.m_alignmentInSegmentGap;
			}

			set
			{
				if ( value != this.m_alignmentInSegmentGap )
				{
					this.m_alignmentInSegmentGap = value;
					// Mark branch dirty!
					base.NotifyBranchVisual( this, this, 0u, "" );
				}
			}
		}

		internal AlignmentInSegmentGap m_alignmentInSegmentGap;
        
		/// <summary>
		/// LegendBox alignment in vertical margin.
		/// </summary>
		[DescriptionAttribute("LegendBox vertical alignment.")]
		[DefaultValue(AlignmentInVerticalMargin.Center)]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get
			{
				return this.m_alignmentInVerticalMargin;
			}

			set
			{
				if ( value != this.m_alignmentInVerticalMargin )
				{
					this.m_alignmentInVerticalMargin = value;
					// Mark branch dirty!
					base.NotifyBranchVisual( this, this, 0u, "" );
				}
			}
		}

		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin =	ElvaRo.WinForms.Charting.AlignmentInVerticalMargin.Center;
		#endregion


		#region LegendBox

		/// <summary>
		/// Legend grid constructor.
		/// </summary>
		public LegendBoxXY() : this( null ) {}

		/// <summary>
		/// Legend grid constructor.
		/// </summary>
		/// <param name="owner"></param>
		public LegendBoxXY(IChartNode owner) : base(owner)
		{
			this.Initialize();			
		}


		private void Initialize()
		{
			// The category font must exist before the colour copy below; the colour itself comes
			// from the rendering colour created at field initialisation.
			this.CreateDefaultCategoryFont();
			this.CreateIntensityScales();
            
			m_bVisible = true;
			this.m_position = LegendBoxPosition.BottomRight;
            // The UI colour is derived from the rendering colour so both start in agreement.
            this.m_colorCategoryUI = LogicTools.ToColor(_colorCategory_RD);			
		}

		/// <summary>
		/// Creates the default category font.
		/// </summary>
		private void CreateDefaultCategoryFont()
		{
            this._fontCategory_RD = LCUtils.CreateFontRD(DefaultFonts.LegendBoxCategory);            
            // Any existing category font is disposed before it is replaced with one built from the
            // default rendering font, so calling this again does not leak a Font.
            if (this.m_fontCategoryRef != null)
            {
                this.m_fontCategoryRef.Dispose();
            }
            this.m_fontCategoryRef = LogicTools.ToFont(_fontCategory_RD, this);
		}

		private void CreateIntensityScales()
		{            
			this.m_legendBoxIntensityScale = new LegendBoxSurfaces( this );
		}

		/// <summary>
		/// Create legendbox offsets.
		/// </summary>
		protected override void CreateOffset()
		{
			base.CreateOffset();
		}

        /// <summary>
		/// Is categorization enabled.
		/// </summary>
		/// <returns></returns>
		internal override bool HasCategories()
		{
			// Any categorization other than None means entries are grouped into categories.
			return this.m_enumCategorization != LegendBoxCategorization.None;
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if ( this.m_fontCategoryRef != null )
				{
					this.m_fontCategoryRef.Dispose();
				}

				if ( this.m_legendBoxIntensityScale != null )
				{                    
					this.m_legendBoxIntensityScale.Dispose();
				}                
			}
            // References are cleared even when disposing is false, so the finalizer path does not
            // touch managed objects but still drops them.
            this.m_fontCategoryRef = null;
			this._fontCategory_RD = null;
			this.m_legendBoxIntensityScale = null;

			base.Dispose (disposing);
		}

		private void SetIntensityScales(LegendBoxSurfaces scales)
		{
			// Free old entities!
			if ( this.m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != scales )
				this.m_legendBoxIntensityScale.Dispose();

			// Set/remove entities...
			this.m_legendBoxIntensityScale = scales;

			// Passing null never leaves the property null: a fresh empty LegendBoxSurfaces is
			// created instead. A non-null value is re-owned by this legend box.
			if ( m_legendBoxIntensityScale != null )
			{
				this.m_legendBoxIntensityScale.SetOwner( this ); // Become entity owner!
			}
			else
			{
				this.CreateIntensityScales();
			}
		}

		#endregion

		#region Mouse interaction with legendbox

		/// <summary>
		/// Tells that mouse entered or left the name of a Series in legendbox. 
		/// </summary>
		/// <param name="entered">True if mouse entered, otherwise false. </param>
		/// <param name="series">Series on which mouse is over </param>
		internal void OnSeriesTitleMouseMoveOver(Boolean entered, ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
		{
			// Event arguments are built only when a handler is attached. Exactly one of the two
			// events is raised per call, chosen by entered.
			if ( entered )
			{
				if ( this.SeriesTitleMouseMoveOverOn != null )
				{
					SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
					args.Series = series;					
					this.SeriesTitleMouseMoveOverOn( this, args );
				}
			}
			else
			{
				if ( this.SeriesTitleMouseMoveOverOff != null )
				{
					SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
					args.Series = series;					
					this.SeriesTitleMouseMoveOverOff( this, args );
				}
			}
		}

		#endregion

        /// <summary>
        /// Relocates this component. 
        /// </summary>
        /// <param name="position">Funtional new location </param>
        internal override void Relocate(LegendBoxPosition position)
        {
            base.Relocate(position);
        }

		#region Serialization

        /// <summary>
        /// Called after this component is deserialized.
        /// </summary>
        /// <param name="context"></param>
		[OnDeserialized]
		 private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		 {
            // The rendering colour and font are not serialized, so they are rebuilt here from the
            // serialized UI values. If the category font cannot be borrowed, _fontCategory_RD
            // stays null, since the default font is not recreated on this path.
            _colorCategory_RD = LogicTools.CreateColorRD(m_colorCategoryUI);
            _fontCategory_RD = LogicTools.BorrowFontRD(m_fontCategoryRef);
		 }

		#endregion


        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string is returned so this object shows no text where its ToString is
            // displayed.
            return "";
        }
	} // end of class
}
