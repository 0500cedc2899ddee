/*
 * Describes an angular and amplitude band drawn on a polar view and tied to one polar axis, with
 * title, fill and border style objects. Property setters store a value and pass a flag value to
 * rjxjx. CalculateDrawData turns the stored angles and amplitudes into radii, border offsets, fill
 * and border draw data and a title position, then clears m_bNeedsUpdate. rjxkk rotates the sector
 * while it is dragged, and IsPositionOver hit-tests a point against the same angle and amplitude
 * ranges. Cached geometry fields are not serialized and are reset in OnDeserialized.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;


using SVP = global::xtpes;
using TMR = global::xtozs;
using NOXT = global::xtpar;
using PATH = global::xtoyp;
using KST = global::xtoyw;
using LSP = global::xtoue;
using LAA = global::xtouf;

namespace ElvaRo.WPF.Charting.SeriesPolar
{
	/// <summary>
	/// Sector class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Sector class.")]
	public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
	{
		/// <summary>
		/// Edge style.
		/// </summary>
		[Description("Edge style.")]
		public enum BorderStyle
		{
			/// <summary>
			/// Border is not drawn.
			/// </summary>
			[Description("Border is not drawn.")]
			None = 0,
			/// <summary>
			/// Border is drawn out of area.
			/// </summary>
			[Description("Border is drawn out of area.")]
			Outer = 1,
			/// <summary>
			/// Border is drawn in center of edge.
			/// </summary>
			[Description("Border is drawn in center of edge.")]
			Center = 2,
			/// <summary>
			/// Border is container in the sector draw area.
			/// </summary>
			[Description("Border is container in the sector draw area.")]
			Inner = 3
		}
		#region Construction / Destruction
		/// <summary>
		/// Border placement. CalculateDrawData moves the radii and angles only for Inner and Outer,
		/// and None suppresses the border draw data.
		/// </summary>
		internal Sector.BorderStyle m_edgeStyle = BorderStyle.None;

		/// <summary>
		/// Position of the assigned axis in the owner's m_listAxesPolar, or -1 when no axis is
		/// assigned. rjxjy resolves rjrdy from it when rjrdy is null.
		/// </summary>
		internal int m_iAssignPolarAxisIndex = 0;

		/// <summary>
		/// Begin angle in degrees as the user set it. m_dBeginAngle holds the same angle in
		/// radians, and the setters and the drag code keep the two in step.
		/// </summary>
		internal double m_dBeginAngleUI = 0;

		/// <summary>
		/// End angle in degrees. It defaults to 10, which matches the radian default of
		/// m_dEndAngle.
		/// </summary>
		internal double m_dEndAngleUI = 10;

		/// <summary>
		/// Begin angle in radians, used for all geometry.
		/// </summary>
		internal double m_dBeginAngle = 0.0;

		/// <summary>
		/// End angle in radians. The default is 10 degrees converted, about 0.1745.
		/// </summary>
		internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);

		/// <summary>
		/// Lower amplitude bound. The hit test checks min &lt;= amplitude &lt;= max inclusively, so
		/// min greater than max never matches.
		/// </summary>
		internal double m_dMinAmplitude = 0;

		internal double m_dMaxAmplitude = 10;

		/// <summary>
		/// Tolerance: a span within this of 2π counts as a full circle in the hit test, and a
		/// rendered radius difference down to minus this is still drawn.
		/// </summary>
		internal double m_dRoundingAccuracy = .0001;

		internal bool m_bIsBehind = true;

        /// <summary>
        /// Filled by the draw routine through ref in CalculateDrawData.
        /// </summary>
        [NonSerialized]
		internal RectangleRD m_rectSectorBounds;
        
		/// <summary>
		/// Set at the end of CalculateDrawData from the mid angle, the outer radius and the title
		/// offsets.
		/// </summary>
		[NonSerialized]
		internal PointFloat m_pointTitlePosition;
        
		/// <summary>
		/// Raised by clipping changes, ReleaseDrawData, axis resolution and deserialization, and
		/// cleared at the end of CalculateDrawData. Its early returns leave it raised.
		/// </summary>
		[NonSerialized]
		internal bool m_bNeedsUpdate = true;
        
		[NonSerialized]
		internal bool m_bDragStarted = false;
        
		/// <summary>
		/// Begin angle captured when the Selecting state is seen. Drag adds the mouse angle change
		/// to it.
		/// </summary>
		[NonSerialized]
		private double m_dDragStartBeginAngle = 0;
        
		/// <summary>
		/// End angle captured together with the begin angle, so a drag keeps the sector width.
		/// </summary>
		[NonSerialized]
		private double m_dDragStartEndAngle = 0;
        
		/// <summary>
		/// Mouse angle on the axis at drag start, which is the baseline for the angle change.
		/// </summary>
		[NonSerialized]
		private double m_dDragStartMouseAngle = 0f;
        
		/// <summary>
		/// (-1, -1) marks a center not yet computed. OnDeserialized restores this marker.
		/// </summary>
		[NonSerialized]
		private PointFloat m_pointCenter = new PointFloat(-1f, -1f);
        
		/// <summary>
		/// Radii stay -1 until CalculateDrawData computes them.
		/// </summary>
		[NonSerialized]
		private double m_dInnerRadius = -1;
        
		[NonSerialized]
		private double m_dOuterRadius = -1f;
        
		[NonSerialized]
		private double m_dAxisRadius = -1f;

		internal bool m_bShowInLegendBox = true;

		private const bool m_bClipInsideGraphDefault = true;

		/// <summary>
		/// When true, rendered radii are limited by rjwaf, and rjxkk ignores input while
		/// bKeyboardConfig is set.
		/// </summary>
		private bool m_bClipInsideGraph = m_bClipInsideGraphDefault;

		/// <summary>
		/// Controls amplitude clamping in CalculateDrawData and the inner-circle exclusion in
		/// IsPositionOver.
		/// </summary>
		private CenterClipping m_CenterClipping = CenterClipping.Center;

		/// <summary>
		/// Sector construction.
		/// </summary>
		public Sector() : base()
		{
			// Builds the default fill, title, border and legend object so none of them is null
			// after construction.
			this.Initialize();
		}

		/// <summary>
		/// Sector construction.
		/// </summary>
		/// <param name="owner">View polar asocciated to the sector.</param>
		/// <param name="axisPolar">Axis polar for sector.</param>
		public Sector(ViewPolar owner, AxisPolar axisPolar) : base(owner)
		{
			// Stored even when null. rjxjy later resolves a null axis from the index.
			rjrdy = axisPolar;
			// The index is only looked up when both the axis and the owner exist.
			if(axisPolar != null && owner != null)
			{
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
			}
			else
			{
				// Index 0 makes rjxjy pick the first axis of the view once the sector is attached.
				m_iAssignPolarAxisIndex = 0;
			}

			this.Initialize();
		}
		/// <summary>
		/// Each Setup method disposes the object it replaces. The legend object is created last,
		/// after the style objects exist.
		/// </summary>
		private void Initialize()
		{
			this.SetupDefaultFill();
			this.SetupDefaultTitle();
			this.SetupDefaultBorderLineStyle();

			this.m_legendBoxObject = new LegendBoxObject(this);
		}
		
		/// <summary>
		/// Setups the dafault sector title.
		/// </summary>
		private void SetupDefaultTitle()
		{
			// Disposes the previous title first, so calling this again does not leave the old
			// title alive.
			if(this.m_title != null)
				this.m_title.Dispose();

			this.m_title = new PolarSectorTitle(this, NOXT.rjqxp);
			// rjxjy takes the parent node, so the title becomes the parent of its shadow.
			this.m_title.m_shadow.rjxjy(m_title);
			// Titles start hidden and the default text is set anyway.
			this.m_title.m_bVisible = false;
			this.m_title.m_strTitleText = SVP.rjwxm(34785/*Sector*/);
			this.m_title.m_dAngle = 0;
  
			ChartTools.rjqsc(ref this.m_title.m_color, ColorRD.Black, ref this.m_title.m_colorUI);
			// The shadow color has alpha 200, but the shadow style is set to Off right after.
			ChartTools.rjqsc(ref this.m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref this.m_title.m_shadow.m_colorUI);
			this.m_title.m_shadow.m_style = ElvaRo.WPF.Charting.TextShadowStyle.Off;
			this.m_title.m_shadow.m_offset.m_iX = 1;
			this.m_title.m_shadow.m_offset.m_iY = 1;
		}

		/// <summary>
		/// Initializes the default sector style.
		/// </summary>
		private void SetupDefaultFill()
		{
			// Disposes the replaced fill.
			if(this.m_fill != null)
				this.m_fill.Dispose();
            
			this.m_fill = new Fill(this);

            // The default fill color is ARGB (200, 253, 178, 76). The gradient color is gray with
            // alpha 150, while the fill type is set to Solid.
            ChartTools.SetColor( ref m_fill.m_colorUI, PATH.rjomk(ColorRD.FromArgb(200, 253, 178, 76)), ref m_fill.m_color );
            ChartTools.SetColor( ref m_fill.m_colorGradientUI, PATH.rjomk(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.rjqzu );
			this.m_fill.m_enumGradientFillType = GradientFill.Solid;   
		}
    
		/// <summary>
		/// Creates the default border line style of the sector.
		/// </summary>
		private void SetupDefaultBorderLineStyle()
		{
			// Disposes the replaced border style.
			if(this.m_lineStyleBorder != null)
				this.m_lineStyleBorder.Dispose();

			this.m_lineStyleBorder = new LineStyle(this);    
			// A width of 1 means CalculateDrawData builds a border whenever the border style is
			// not None.
			this.m_lineStyleBorder.m_dWidth = 1;
        }
		
		/// <summary>
		/// Disposes the old title only when a different instance is given, then attaches the new
		/// one. Passing null leaves no title, and rjxjy recreates a default one.
		/// </summary>
		private void SetTitle(PolarSectorTitle title)
		{
			if((m_title != null) && (m_title != title))
				m_title.Dispose();

			m_title = title;
			if(m_title != null)
				m_title.rjxjy(this);
		}

		private void SetFill(Fill fill)
		{
			// Returns early on the same instance so the fill being assigned is not disposed.
			if(m_fill == fill)
				return;

			if(m_fill != null)
				m_fill.Dispose();

			m_fill = fill;
			if(m_fill != null)
				m_fill.rjxjy(this);
		}

		/// <summary>
		/// Follows the same pattern as SetTitle: dispose the old style only if it differs, then
		/// attach the new one to this sector.
		/// </summary>
		private void SetBorderLineStyle(LineStyle lineStyle)
		{
			if((this.m_lineStyleBorder != null) && (this.m_lineStyleBorder != lineStyle))
				this.m_lineStyleBorder.Dispose();

			this.m_lineStyleBorder = lineStyle;
			if(this.m_lineStyleBorder != null)
				this.m_lineStyleBorder.rjxjy(this);
		}

		/// <summary>
		/// Returns true only on a real change, so ClipInsideGraph notifies only then. It also
		/// raises m_bNeedsUpdate.
		/// </summary>
		private bool SetClipInsideGraph(bool clipInsideGraph)
		{
			if(clipInsideGraph == m_bClipInsideGraph)
				return false;

			m_bClipInsideGraph      = clipInsideGraph;
			this.m_bNeedsUpdate = true;
			return true;
		}

		/// <summary>
		/// Returns whether the mode changed, letting the CenterClipping setter skip notification on
		/// a repeated value.
		/// </summary>
		private bool SetCenterClipping(CenterClipping centerClipping)
		{
			if(centerClipping == m_CenterClipping)
				return false;

			m_CenterClipping      = centerClipping;
			this.m_bNeedsUpdate = true;
			return true;
		}

		/// <summary>
		/// Attaches to the parent, resolves the axis from the stored index and attaches title, fill
		/// and border. Any of them that is null is recreated with defaults. Returns true when
		/// anything was attached, resolved or created.
		/// </summary>
		internal override bool rjxjy(IChartNodeInt parent)
		{
			bool bAdded = base.rjxjy(parent);
			// A non-negative index with no axis yet triggers resolution. An index of -1 leaves the
			// sector without an axis.
			if(0 <= m_iAssignPolarAxisIndex && rjrdy == null)
			{
				// Without rjleg the axis list cannot be reached, so this returns false even if the
				// base call attached.
				if(rjleg == null)
					return false;

				this.m_bNeedsUpdate = true;
				// The index is used without a range check, so it must be within the owner's axis
				// list.
				rjrdy = rjleg.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
				bAdded = true;
			}

			if(m_title != null)
				bAdded |= m_title.rjxjy(this);
			else
			{
				this.SetupDefaultTitle();
				bAdded = true;
			}

			if(m_fill != null)
				bAdded |= m_fill.rjxjy(this);
			else
			{
				this.SetupDefaultFill();
				bAdded = true;
			}

			if(m_lineStyleBorder != null)
				bAdded |= m_lineStyleBorder.rjxjy(this);
			else
			{
				this.SetupDefaultBorderLineStyle();
				bAdded = true;
			}

			return bAdded;
		}

		/// <summary>
		/// Runs after deserialization. It resets the non-serialized caches to their sentinel
		/// values, recreates the legend object and rebuilds runtime colors from the serialized UI
		/// colors, so title and fill must be present in the stream.
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			m_bNeedsUpdate = true;
			m_pointCenter = new PointFloat(-1f, -1f);
			m_rectSectorBounds = default(RectangleRD);
			m_dInnerRadius = -1;
			m_dOuterRadius = -1;
			m_dAxisRadius = -1;
			m_pointTitlePosition = new PointFloat(0f, 0f);

			m_legendBoxObject      = new LegendBoxObject(this);
			m_title.m_color             = PATH.ToColorRD(m_title.m_colorUI);
			m_title.m_shadow.m_color    = PATH.ToColorRD(m_title.m_shadow.m_colorUI);
			m_fill.m_color              = PATH.ToColorRD( m_fill.m_colorUI );
			m_fill.rjqzu				= PATH.ToColorRD( m_fill.m_colorGradientUI );
		}

		/// <summary>
		/// Destroys sector.
		/// </summary>
		/// <param name="disposing">True if everything must be destroyed</param>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only when disposing is true. Their references are cleared
			// in both cases.
			if(disposing)
			{
				if(m_fill != null)
					m_fill.Dispose();
				if(m_fillLegendIcon != null)
					m_fillLegendIcon.Dispose();
				if(m_title != null)
					m_title.Dispose();
				if(m_lineStyleBorder != null)
					m_lineStyleBorder.Dispose();
				if(m_legendBoxObject != null)
					m_legendBoxObject.Dispose();

				DisposeDrawData();
			}

			m_fill = null;
			m_fillLegendIcon = null;
			m_title = null;
			m_lineStyleBorder = null;
			m_drawData = null;

			base.Dispose(disposing);
		}
		#endregion

		#region DDSection
		/// <summary>
		/// Frees only the fill and border draw data. Main and legend draw data stay until
		/// DisposeDrawData.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			this.ReleaseDrawData();
		}

		/// <summary>
		/// Releases the fill and border draw data and calls rjqzw on the fill. It raises
		/// m_bNeedsUpdate so the next CalculateDrawData rebuilds them.
		/// </summary>
		internal void ReleaseDrawData()
		{
			TMR.rjorp(ref m_drawDataFill);
			TMR.rjorp(ref m_drawDataBorder);

			if(m_fill != null)
				m_fill.rjqzw();

			this.m_bNeedsUpdate = true;
		}
        
		/// <summary>
		/// Releases main and legend draw data and the legend icon fill, then empties both legend
		/// box rectangles so no stale area remains.
		/// </summary>
		internal void DisposeDrawData()
		{
			TMR.rjnck(m_drawData);
			TMR.rjnck(m_drawDataLegend);
      
			if(m_fillLegendIcon != null)
				m_fillLegendIcon.Dispose();

			m_drawData = null;
			m_fillLegendIcon = null;
			m_drawDataLegend = null;
      
			if(m_legendBoxObject != null)
			{
				m_legendBoxObject.rjrxb = RectangleRD.Empty;
				m_legendBoxObject.rjrxa = RectangleRD.Empty;
			}
		}
		#endregion

		/// <summary>
		/// When rjqpt is set and the change comes from a point shape, line style, fill or round
		/// axis title, flags 32 and 64 are added. The call is then forwarded with this sector as
		/// sender whatever sender came in.
		/// </summary>
		internal override void rjxjx(object sender, object source, uint flags, string propertyName)
		{
			if(rjqpt != null)
			{
				if(source is PointShapeStyle || source is LineStyle || source is Fill || source is RoundAxisTitle)
				{
					flags |= 32;
					flags |= 64;
				}
			}

			base.rjxjx(this, source, flags, propertyName);
		}
    
		#region Public Property Accessors

		/// <summary>
		/// Border location relative to sector edge.
		/// </summary>		
		[Description("Border location relative to sector edge.")]
		public Sector.BorderStyle BorderLocation
		{
			get
			{
				return m_edgeStyle;
			}
			set
			{
				// Notifies with flag 32 on every assignment, even when the value is unchanged.
				m_edgeStyle = value;
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Index of polar axis assigned to this series.
		/// </summary>
		[Description("Index of polar axis assigned to this series.")]
		public int AssignPolarAxisIndex
		{
			get
			{
				return m_iAssignPolarAxisIndex;
			}
			set
			{
				// Does nothing while rjqpt is null, so the index is not stored. Otherwise -1
				// detaches the axis, a valid index selects that axis and any other value throws.
				// For example, with 3 axes, 2 picks the third and 3 throws.
				if(this.rjqpt != null)
				{
					AxisPolar axOld = rjrdy;
					if(value == -1)
						rjrdy = null;
					else if(value >= 0 && value < this.rjleg.m_viewPolar.m_listAxesPolar.Count)
						rjrdy = this.rjleg.m_viewPolar.m_listAxesPolar[value];
					else
						throw new Exception(SVP.rjwxm(34794/*Invalid value.*/));
					// Flags 32 + 64 are sent only when the axis instance actually changes.
					if(rjrdy != axOld)
						this.rjxjx(this, this, 32 + 64, "");

					// Stores -1 whenever no axis results, keeping the index consistent with rjrdy.
					m_iAssignPolarAxisIndex = rjrdy != null ? value : -1;
				}
			}
		}

		/// <summary>
		/// Sector title.
		/// </summary>
		[Description("Sector title.")]
		public PolarSectorTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				// Notifies with flag 0 after the title is swapped.
				SetTitle(value);
				this.rjxjx(this, this, 0, "");
			}
		}

		/// <summary>
		/// Fill.
		/// </summary>
		[Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				// A fill change notifies with flags 32 + 64, unlike most geometry setters, which
				// send 32.
				SetFill(value);
				this.rjxjx(this, this, 32 + 64, "");
			}
		}

		/// <summary>
		/// Borderline style.
		/// </summary>
		[Description("Borderline style.")]
		public LineStyle BorderlineStyle
		{
			get
			{
				return m_lineStyleBorder;
			}
			set
			{
				SetBorderLineStyle(value);
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Sector begin angle.
		/// </summary>
		[Description("Sector begin angle.")]
		public double BeginAngle
		{
			get
			{
				return m_dBeginAngleUI;
			}
			set
			{
				m_dBeginAngleUI = value;
				// Converted without normalization, so 90 gives π/2 and 400 stays above 2π. The hit
				// test normalizes later.
				m_dBeginAngle = MathRoutines.DegreesAsRadians(value);
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Sector end angle.
		/// </summary>
		[Description("Sector end angle.")]
		public double EndAngle
		{
			get
			{
				return m_dEndAngleUI;
			}
			set
			{
				m_dEndAngleUI = value;
				// Same conversion as BeginAngle. An end below the begin is allowed, and the hit
				// test treats it as a span in the other direction.
				m_dEndAngle = MathRoutines.DegreesAsRadians(value);
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Sector min amplitude.
		/// </summary>
		[Description("Sector min amplitude.")]
		public double MinAmplitude
		{
			get
			{
				return m_dMinAmplitude;
			}
			set
			{
				// No ordering check against MaxAmplitude.
				m_dMinAmplitude = value;
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Sector max amplitude.
		/// </summary>
		[Description("Sector max amplitude.")]
		public double MaxAmplitude
		{
			get
			{
				return m_dMaxAmplitude;
			}
			set
			{
				m_dMaxAmplitude = value;
				this.rjxjx(this, this, 32, "");
			}
		}

		/// <summary>
		/// Is the sector behind series or on front of it.
		/// </summary>
		[Description("Is the sector behind series or on front of it.")]
		public bool Behind
		{
			get
			{
				return m_bIsBehind;
			}
			set
			{
				// Stored and reported with flag 0. It is not used in the geometry here.
				m_bIsBehind = value;
				this.rjxjx(this, this, 0, "");
			}
		}

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[Description("Is the series visible.")]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				// IsPositionOver returns false while this is false.
				m_bVisible = value;
				this.rjxjx(this, this, 0, "");
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description("Enlists the series title text in Legend box of the chart.")]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
			set
			{
				// Uses flag 16, which no other setter here sends.
				m_bShowInLegendBox=value;
				this.rjxjx(this, this, 16, "");
			}
		}
 
		/// <summary>
		/// Defines if the sector is drawn outside the main chart circle.
		/// </summary>
		[Description("Defines if the sector is drawn outside the main chart circle.")]
		public bool ClipInsideGraph
		{
			get
			{
				return m_bClipInsideGraph;
			}
			set
			{
				// Notifies only when SetClipInsideGraph reports a change.
				if(this.SetClipInsideGraph(value))
					this.rjxjx(this, this, 0, "");
			}
		}

		/// <summary>
		/// Defines how the sector should be clipped at the center of the graph.
		/// </summary>
		[Description("Defines how the sector should be clipped at the center of the graph.")]
		public CenterClipping CenterClipping
		{
			get
			{
				return m_CenterClipping;
			}
			set
			{
				// Notifies only when SetCenterClipping reports a change.
				if(this.SetCenterClipping(value))
					this.rjxjx(this, this, 0, "");

			}
		}
		#endregion

		/// <summary>
		/// Owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Owner view.")]
		public ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolarBase OwnerView
		{
			get
			{
				// Null when rjqpt is not a ViewPolarBase.
				return this.rjqpt as ViewPolarBase;
			}
		}

		/// <summary>
		/// Sector title.
		/// </summary>
		internal PolarSectorTitle m_title;
		/// <summary>
		/// Sector fill.
		/// </summary>
		internal Fill m_fill;
		/// <summary>
		/// Sector border line style.
		/// </summary>
		internal LineStyle m_lineStyleBorder;
		/// <summary>
		/// Fill to be drawn in legend icon.
		/// </summary>
		internal Fill m_fillLegendIcon = null;
		/// <summary>
		/// Sector legend display data.
		/// </summary>
		[NonSerialized]
		internal TMR m_drawDataLegend = null;
		/// <summary>
		/// Sector draw data.
		/// </summary>
		[NonSerialized]
		internal TMR m_drawData = null;
		/// <summary>
		/// Draw data for sector's fill.
		/// </summary>
		[NonSerialized]
		internal TMR m_drawDataFill = null;
		/// <summary>
		/// Draw data for sector's border.
		/// </summary>
		[NonSerialized]
		internal TMR m_drawDataBorder = null;
		/// <summary>
		/// Instance of helper object for add to legend box  processing.
		/// </summary>
		[NonSerialized]
		internal LegendBoxObject m_legendBoxObject = null;

		//////////////////////////////////////////////////////////////////////
		// Overloaded Operators Handler (static + windows messages)         //
		//////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Operator converts Sector to Legend object container.
		/// </summary>
		/// <param name="s">Sector to be converted.</param>
		/// <returns>Reference to converted legend.</returns>
		public static implicit operator LegendBoxObject(Sector s)
		{
			// Dereferences s, so a null sector throws NullReferenceException.
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.rjxko()
		{
			return m_legendBoxObject;
		}

		//////////////////////////////////////////////////////////////////////
		// Public Functions                                                 //
		//////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Clears the data.
		/// </summary>
		public void Clear()
		{
		}
    
		#region Windows messages and property provider section
		/// <summary>
		/// Sets the sector cursor. 
		/// </summary>
		public override void SetProperCursor()
		{
			// Drag shows the Hand cursor, Resize shows HSplit and every other state shows Default.
			if(rjrda == InteractionState.Drag)
				this.SetChartCursor(MouseCursors.Hand);
			else if(rjrda == InteractionState.Resize)
				this.SetChartCursor(MouseCursors.HSplit);
			else
				this.SetChartCursor(MouseCursors.Default);
		}

		/// <summary>
		/// Message processing for "mouse move".
		/// </summary>
		/// <param name="me">Device handler.</param>
		/// <param name="ets">Event type.</param>
		/// <param name="keyState">key state.</param>
		/// <param name="bIsLocked">Locked message flag.</param>
		/// <param name="bKeyboardConfig">Keyboard configuration</param>
		/// <param name="bIsMouseControlActive">Mouse control flag.</param>
		/// <returns>Flag which indicates state changing.</returns>
		internal override bool rjxkk(UserInteractiveDeviceEventArgs me, UserInteractiveDeviceEventType ets, KST keyState, bool bIsLocked, bool bKeyboardConfig, bool bIsMouseControlActive)
		{
			// Without a renderer, or with clipping on under keyboard configuration, the sector is
			// forced Idle and reports no change.
			if(rjleg == null || rjleg.m_rd == null || (m_bClipInsideGraph && bKeyboardConfig))
			{
				rjrda = InteractionState.Idle;
				return false;
			}

			// The base handler runs first, and the state checks below read rjrda after it.
			base.rjxkk(me, ets, keyState, bIsLocked, bKeyboardConfig, bIsMouseControlActive);

			double x0;
			double x1;
			if(rjrda == InteractionState.Selecting)
			{
				// Records the mouse angle and both current angles as the drag baseline. The
				// amplitude output is discarded.
				rjrdy.rjvzg(m_iMouseX, m_iMouseY, rjrdy.rjvzr / 2, out this.m_dDragStartMouseAngle, out x1, false);
				
				this.m_dDragStartBeginAngle = m_dBeginAngle;
				this.m_dDragStartEndAngle = m_dEndAngle;
			}
			else if(rjrda == InteractionState.Drag)
			{
				x0 = 0;
				x1 = 0;
				
				this.rjrdy.rjvzg(m_iMouseX, m_iMouseY, rjrdy.rjvzr / 2, out x0, out x1, false);
				// The angle change is added to both angles. For example, a baseline mouse angle of
				// 0.5 with angles 0 and 0.2, and a mouse now at 0.8, gives 0.3 and 0.5, which is
				// about 17.19° and 28.65°.
				double dAngleDif = x0 - this.m_dDragStartMouseAngle;
			
				m_dBeginAngle = m_dDragStartBeginAngle + dAngleDif;
				m_dEndAngle = m_dDragStartEndAngle + dAngleDif;

				m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
				m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);

				// Dragging sets rjrdc but does not call rjxjx.
				rjrdc = true;
			}
			else if(rjrda == InteractionState.Release)
			{
				// Release returns to Idle unless rjrdq is set.
				if(!rjrdq)
				{
					rjrda = InteractionState.Idle;
				}
			}

			// The cursor is left unchanged while locked.
			if(!bIsLocked)  SetProperCursor();
			// A difference between rjrdb and rjrda sets rjrdc and is the return value.
			if(rjrdb != rjrda)
				rjrdc = true;

			return rjrdb != rjrda;
		}

		/// <summary>
		/// Forces the sector to be in IDLE state.
		/// </summary>
		internal void ForceIdle()
		{
			// Sets the state directly, without a cursor update or notification.
			this.rjrda = InteractionState.Idle;
		}

		/// <summary>
		/// Checks if the given position is over the object.
		/// </summary>        
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// No axis or a hidden sector never hits.
			if(rjrdy == null || !m_bVisible) return false;

			if(useDIP)
				UserInteractiveObject.rjrds(ref x, ref y);
            
			double dAngle;
			double dAmplitude;

			// Maps the point to an angle and an amplitude, using half of rjvzr as the radius, as
			// CalculateDrawData does.
			rjrdy.rjvzg(x, y, rjrdy.rjvzr / 2, out dAngle, out dAmplitude, false);
			// In InnerCircle mode, points below the axis minimum amplitude, or above the maximum
			// when reversed, are excluded.
			if(m_CenterClipping == CenterClipping.InnerCircle && !rjrdy.m_bAmplitudeReversed && dAmplitude < rjrdy.m_dMinAmplitude)
				return false;

			if(m_CenterClipping == CenterClipping.InnerCircle && rjrdy.m_bAmplitudeReversed && dAmplitude > rjrdy.m_dMaxAmplitude)
				return false;

			bool bIsWithinAmplitude = m_dMinAmplitude <= dAmplitude && dAmplitude <= m_dMaxAmplitude;
			// A span of about 2π in either direction makes the angle irrelevant. For example, 0 to
			// 360° gives 2π.
			if((m_dEndAngle - m_dBeginAngle) >= 2 * Math.PI - m_dRoundingAccuracy || (m_dEndAngle - m_dBeginAngle) <= -2 * Math.PI + m_dRoundingAccuracy) // Full sector.
				return bIsWithinAmplitude;
            
			// C# % keeps the dividend's sign, so negative angles get 2π added. For example, -30°
			// gives -π/6 and then 11π/6.
			double dBeginAngle = m_dBeginAngle % (2 * Math.PI);
			double dEndAngle = m_dEndAngle % (2 * Math.PI);
			dBeginAngle = dBeginAngle < 0 ? dBeginAngle + 2 * Math.PI : dBeginAngle;
			dEndAngle = dEndAngle < 0 ? dEndAngle + 2 * Math.PI : dEndAngle;

			// The unnormalized degree values tell whether the span was given increasing or
			// decreasing.
			double dBeginAngleUI = m_dBeginAngleUI;
			double dEndAngleUI = m_dEndAngleUI;

			// The normalized end lies below the begin. For begin -10° and end 10°, this gives
			// about 6.11 and 0.17, so the two outer disjuncts accept angles ≥ 6.11 or ≤ 0.17.
			if(dEndAngle < dBeginAngle) // Crossing zero.
			{
				if(dBeginAngleUI < dEndAngleUI)
				{
					if(bIsWithinAmplitude)
						return (dBeginAngle <= dAngle && dAngle <= dEndAngle) || (dBeginAngle <= dAngle && dAngle >= dEndAngle) || (dBeginAngle >= dAngle && dAngle <= dEndAngle);
					else
						return false;
				}
				else
					return (bIsWithinAmplitude) && (dBeginAngle >= dAngle && dAngle >= dEndAngle);
			}
			else
			{
				// No zero crossing after normalization. For begin 30° and end 60°, the last branch
				// accepts 30° to 60°.
				if(dBeginAngleUI > dEndAngleUI)
				{
					if(bIsWithinAmplitude)
						return (dBeginAngle >= dAngle && dAngle >= dEndAngle) || (dBeginAngle >= dAngle && dAngle <= dEndAngle) || (dBeginAngle <= dAngle && dAngle >= dEndAngle);
					else
						return false;
				}
				else
					return (bIsWithinAmplitude) && (dBeginAngle <= dAngle && dAngle <= dEndAngle);
			}
		}
		#endregion
        
		/// <summary>
		/// Calculates static data for drawing.
		/// </summary>
		internal void CalculateDrawData()
		{
			// Returns with m_bNeedsUpdate still raised when the axis or rjleg is missing or rjvzr
			// is below 1.
			if(rjrdy == null || rjleg == null) return;

			if(rjrdy.rjvzr < 1)
				return;

			// The center comes from the axis, and the axis radius is half of rjvzr.
			this.m_pointCenter = this.rjrdy.rjwao;
			this.m_dAxisRadius = rjrdy.rjvzr / 2;

			double dMaxAmplitude = 0, dMinAmplitude = 0;

			if(rjrdy != null)
			{
				double dOuterRadius, dInnerRadius;

				rjrdy.rjvze(out dInnerRadius, out dOuterRadius);
				// Clamps the sector amplitudes according to the clipping mode. In both branches
				// dMaxAmplitude ends up as the amplitude for the inner radius and dMinAmplitude as
				// the one for the outer radius.
				if(rjrdy.m_bAmplitudeReversed)
				{
					// InnerCircle on a reversed axis caps both amplitudes at the axis maximum.
					if(m_CenterClipping == CenterClipping.InnerCircle)
					{
						dMaxAmplitude = Math.Min(m_dMaxAmplitude, rjrdy.m_dMaxAmplitude);
						dMinAmplitude = Math.Min(m_dMinAmplitude, rjrdy.m_dMaxAmplitude);
					}
					else if(m_CenterClipping == CenterClipping.Center)
					{
						dMaxAmplitude = Math.Min(m_dMaxAmplitude, this.m_dAxisRadius / dOuterRadius + rjrdy.m_dMinAmplitude);
						dMinAmplitude = Math.Min(m_dMinAmplitude, this.m_dAxisRadius / dOuterRadius + rjrdy.m_dMinAmplitude);
					}
					else
					{
						dMaxAmplitude = m_dMaxAmplitude;
						dMinAmplitude = m_dMinAmplitude;
					}
				}
				else
				{
					// Not reversed, so the sector's minimum goes to the inner edge. InnerCircle
					// raises both amplitudes to at least the axis minimum.
					if(m_CenterClipping == CenterClipping.InnerCircle)
					{
						dMaxAmplitude = Math.Max(m_dMinAmplitude, rjrdy.m_dMinAmplitude);
						dMinAmplitude = Math.Max(m_dMaxAmplitude, rjrdy.m_dMinAmplitude);
					}
					else if(m_CenterClipping == CenterClipping.Center)
					{
						dMaxAmplitude = Math.Max(m_dMinAmplitude, this.m_dAxisRadius / -dOuterRadius + rjrdy.m_dMaxAmplitude);
						dMinAmplitude = Math.Max(m_dMaxAmplitude, this.m_dAxisRadius / -dOuterRadius + rjrdy.m_dMaxAmplitude);
					}
					else
					{
						dMaxAmplitude = m_dMinAmplitude;
						dMinAmplitude = m_dMaxAmplitude;
					}
				}

				// Inner radius is taken at the begin angle with the inner amplitude, and outer
				// radius at the end angle with the outer amplitude.
				this.m_dInnerRadius = this.m_pointCenter.rjnnx(rjrdy.rjvzf(m_dBeginAngle, dMaxAmplitude, false));
				this.m_dOuterRadius = this.m_pointCenter.rjnnx(rjrdy.rjvzf(m_dEndAngle, dMinAmplitude, false));
			}
			
			double dBeginAngleError = 0;
			double dEndAngleError = 0;
			double dBeginAngle = this.m_dBeginAngle;
			double dEndAngle = this.m_dEndAngle;
            
			double dDrawBorderWidth = 0;
			// Reads the border style directly, so m_lineStyleBorder must not be null here.
			dDrawBorderWidth = m_lineStyleBorder.m_dWidth;
			if(0 < m_lineStyleBorder.m_dWidth)
			{
				// Border offsets are skipped when the sector's amplitude extent lies beyond the
				// clamped inner amplitude.
				if(!(!rjrdy.m_bAmplitudeReversed && m_dMaxAmplitude < dMaxAmplitude) && !(rjrdy.m_bAmplitudeReversed && m_dMinAmplitude > dMaxAmplitude))
				{
					switch(m_edgeStyle)
					{
						// Inner narrows the band by half the width on each side and offsets the
						// angles. For example, width 2 and inner radius 50 give 51 and atan(1/51),
						// about 0.0196 rad.
						case BorderStyle.Inner:
							this.m_dInnerRadius += dDrawBorderWidth / 2;
							this.m_dOuterRadius -= dDrawBorderWidth / 2;
							dBeginAngleError = Math.Atan(dDrawBorderWidth / 2 / this.m_dInnerRadius);
							dEndAngleError = Math.Atan(dDrawBorderWidth / 2 / this.m_dOuterRadius);
							break;
						// Outer widens the band instead, using negative angle offsets. Center has
						// no case, so it is left unadjusted.
						case BorderStyle.Outer:
							this.m_dInnerRadius -= dDrawBorderWidth / 2;
							this.m_dOuterRadius += dDrawBorderWidth / 2;
							dBeginAngleError = -Math.Atan(dDrawBorderWidth / 2 / this.m_dInnerRadius);
							dEndAngleError = -Math.Atan(dDrawBorderWidth / 2 / this.m_dOuterRadius);
							break;
					}
				}
			}

			// A reversed axis negates the sector angles before adding the axis rendered angle.
			if(rjrdy.m_bReversed)
			{
				dBeginAngle = -this.m_dBeginAngle + rjrdy.m_dAngularAxisRenderedAngleRad;
				dEndAngle = -this.m_dEndAngle + rjrdy.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				dBeginAngle = this.m_dBeginAngle + rjrdy.m_dAngularAxisRenderedAngleRad;
				dEndAngle = this.m_dEndAngle + rjrdy.m_dAngularAxisRenderedAngleRad;
			}
			// Swaps so the begin is never greater than the end before drawing.
			if(dEndAngle < dBeginAngle)
			{
				double z = dBeginAngle;
				dBeginAngle = dEndAngle;
				dEndAngle = z;
			}
            
			PointFloat[] pg = null;

			ColorRD clrBrush = m_fill.m_color;
			// While not Idle, Blink increments rjleg.rjpcb and uses rjleg.rjpbj, and Simple uses a
			// default highlight color.
			if(rjrda != InteractionState.Idle)
			{
				if(m_mouseHighlight == Highlight.Blink)
				{
					rjleg.rjpcb++;
					clrBrush = this.rjleg.rjpbj;
				}
				else if(m_mouseHighlight == Highlight.Simple)
					clrBrush = PATH.ToColorRD(DefaultColors.rjqul);
			}

			// Old border data is released before it is rebuilt or set to null.
			TMR.rjorp(ref m_drawDataBorder);
			double dRenderedInnerRadius, dRenderedOuterRadius;
			// rjwaf yields the radii actually rendered, taking the clip flag into account.
			rjrdy.rjwaf(out dRenderedInnerRadius, out dRenderedOuterRadius, this.m_dInnerRadius, this.m_dOuterRadius, m_bClipInsideGraph);
			double dRenderedRadiusDiff = dRenderedOuterRadius - dRenderedInnerRadius;
			// Draws while the rendered band is not thinner than minus the tolerance.
			if(-m_dRoundingAccuracy <= dRenderedRadiusDiff)
			{
				// When clipping moved the outer radius, the first call fills pg with the unclipped
				// outline for the border. The second call fills the bounds with the clipped
				// radius. Both write m_drawDataFill, and the second runs last.
				if(m_bClipInsideGraph && (dRenderedOuterRadius != this.m_dOuterRadius))
				{
					RectangleRD rdAux = default(RectangleRD);
					rjleg.m_rd.rjxbq(m_pointCenter, dBeginAngle, dEndAngle, dBeginAngleError, dEndAngleError, this.m_dOuterRadius, clrBrush, clrBrush, this.m_dOuterRadius - this.m_dInnerRadius, ref pg, ref rdAux, ref m_drawDataFill);

					PointFloat[] pgAux = null;
					rjleg.m_rd.rjxbq(m_pointCenter, dBeginAngle, dEndAngle, dBeginAngleError, dEndAngleError, dRenderedOuterRadius, clrBrush, clrBrush, dRenderedRadiusDiff, ref pgAux, ref this.m_rectSectorBounds, ref m_drawDataFill);
				}
				else
					rjleg.m_rd.rjxbq(m_pointCenter, dBeginAngle, dEndAngle, dBeginAngleError, dEndAngleError, dRenderedOuterRadius, clrBrush, clrBrush, dRenderedRadiusDiff, ref pg, ref this.m_rectSectorBounds, ref m_drawDataFill);
			}

			// The border needs an outline, a positive width, a style other than None and the same
			// amplitude condition as the offsets.
			if(pg != null && 0 < dDrawBorderWidth && m_edgeStyle != BorderStyle.None
				&& !(!rjrdy.m_bAmplitudeReversed && m_dMaxAmplitude < dMaxAmplitude) && !(rjrdy.m_bAmplitudeReversed && m_dMinAmplitude > dMaxAmplitude))
				m_drawDataBorder = rjleg.m_rd.rjwzw(pg, false, (float)dDrawBorderWidth, (LSP)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (LAA)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.rjnsw(), m_lineStyleBorder.rjram, true, false);
			else
				m_drawDataBorder = null;
           
			// Mid angle of the drawn span. For example, 0 to π/2 gives π/4.
			double dTitleAngle = (dBeginAngle + ((dEndAngle - dBeginAngle) / 2)) % (2 * Math.PI);

			RectangleRD rdText = rjleg.rjpft(m_title.m_strTitleText, m_title.rjnbb);
            
			// The title is placed at m_iRadialOffsetPercentage percent of the outer radius,
			// truncated to int. Radius 100 at 50% and angle 0 moves x by 50. Y subtracts the sine
			// term.
			float fTitlePosX = this.m_pointCenter.X + (int)(this.m_dOuterRadius * m_title.m_iRadialOffsetPercentage / 100 * System.Math.Cos(dTitleAngle));
			float fTitlePosY = this.m_pointCenter.Y - (int)(this.m_dOuterRadius * m_title.m_iRadialOffsetPercentage / 100 * System.Math.Sin(dTitleAngle));
			
			// Wraps a negative angle. Cosine and sine below are unaffected by the 2π shift.
			if(dTitleAngle < 0) dTitleAngle += 2 * Math.PI;
            
			// Shifts by half the text size along the angle. Note that Y adds the sine here,
			// whereas above it subtracts it.
			fTitlePosX +=  (int)(Math.Cos(dTitleAngle) * rdText.Width / 2);
			fTitlePosY += (int)(Math.Sin(dTitleAngle) * rdText.Height / 2);
			
			m_pointTitlePosition = new PointFloat(fTitlePosX , fTitlePosY);
			// The user offset is applied last, on top of the computed position.
			m_pointTitlePosition.X += m_title.m_pointOffset.X;
			m_pointTitlePosition.Y += m_title.m_pointOffset.Y;

			// Marks the cached geometry as current.
			this.m_bNeedsUpdate = false;
		}

		/// <summary>
		/// Overidden ToString operator of sector class.
		/// </summary>
		/// <returns>String representation of sector.</returns>
		public override string ToString()
		{
			// Returns an empty string rather than any sector data.
			return "";
		}
	}
}
