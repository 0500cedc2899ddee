/*
 * Polygon series title: a bordered, filled title that owns a pixel offset point and carries
 * polygon alignment, auto-placement and position-lock settings. The constructor runs the base
 * setup first and then LocalObjectConstructor, which hides the title, sets its text and red color,
 * and creates a zero offset point. The offset point belongs to this title: _SetOffset and
 * CreateOffset dispose a replaced point, ChangeParentChartNode re-parents it, and Dispose releases
 * it. Each property setter stores its value and then calls ExecPropertyChanged. AutoPlacement
 * passes 1U to that call, while the other setters pass 0U.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Polygon series title class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Polygon series title class.")]
	public class PolygonSeriesTitle : BorderedFilledTitle
	{
		#region Internal variables

		/// <summary>
		/// Marked NonSerialized, so it is null after deserialization until it is assigned again.
		/// </summary>
		[NonSerialized]
		internal PolygonTitleGeometry m_polygonGeometry;
		/// <summary>
		/// Pixel offset from the aligned position, owned by this title and re-parented to it
		/// whenever it is set or the title moves to another owner.
		/// </summary>
		internal PointIntXY m_offset;
		internal bool m_bLimitInsideGraphMargins;
		internal bool m_bAutoPlacement;
		/// <summary>
		/// Changed only through _SetLockAutoPosition, which also resets or clears the drag state.
		/// </summary>
		internal bool m_bLockAutoPosition;
		/// <summary>
		/// NonSerialized, like the placement entry below, so deserialized titles start without
		/// auto-placement state.
		/// </summary>
		[NonSerialized]
		internal TitleAutoPlacementState m_autoPlacementState;
		/// <summary>The auto-placement entry of this title (m_autoLabelItem; SeriesTitleLocation = AutoLabelItem).</summary>
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Views.ViewXY.SeriesTitleLocation m_autoLabelItem;
		/// <summary>
		/// Both alignments default to the center of gravity.
		/// </summary>
		internal PolygonTitleAlignmentVertical m_enumVertAlign = PolygonTitleAlignmentVertical.CenterOfGravity;
		internal PolygonTitleAlignmentHorizontal m_enumHorizAlign = PolygonTitleAlignmentHorizontal.CenterOfGravity;
		/// <summary>The GDI title font (90 % of m_font) that the GDI polygon pass stores and the GDI title pass draws with (m_fontGDIModified).</summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.SharedFont m_scaledFont;

		#endregion


		#region Constructors

		/// <summary>Creates new title instance and places it into NULL owner.</summary>
		public PolygonSeriesTitle()
			: this(null)
		{
		}

		/// <summary>Creates new title instance.</summary>
		public PolygonSeriesTitle(IChartNode owner)
			: base(owner, global::gtaxp.mytnx)
		{
			// Runs after the base constructor has finished, so the defaults set there are applied
			// last.
			LocalObjectConstructor();
		}

		#endregion


		#region Deserialization 

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Rebuilds the rendering-side color and font from their UI-side counterparts, so both
			// describe the same values after loading.
			m_color = ChartExtensions.ColorToRD(m_colorUI);
			m_font = ChartExtensions.ToFontInfo(m_fontRef);
		}

		#endregion


		#region Private methods

		private void LocalObjectConstructor()  //will be called after Public constructor
		{
			this.m_bVisible = false;            //set as disabled by default
			this.m_strTitleText = "Aj";
			this.m_dAngle = 0.0;
			// AssignColor sets both m_color and m_colorUI, keeping the pair in step.
			ChartTools.AssignColor(ref this.m_color, ColorRD.Red, ref this.m_colorUI);
			CreateOffset();
		}

		#endregion


		#region Base class overrides and basic functions - Initialize, Dispose

		protected override void Dispose(bool disposing)
		{
			// The offset point is disposed only on an explicit dispose, but the reference is
			// cleared in both cases.
			if (disposing && m_offset != null)
			{
				m_offset.Dispose();
			}
			this.m_offset = null;

			base.Dispose(disposing);
		}

		
		private void CreateOffset()     //create offset point   
		{
			if (m_offset != null) 
				m_offset.Dispose();
			// The new point is created with this title as its parent, at (0, 0).
			m_offset = new PointIntXY(this, 0, 0); 
		}
		

		/// <summary>Initialize font with default style and size.</summary>
		protected override void CreateFont()  //overrided function, because it has local font size
		{
			// The previous font reference is disposed before the new one is built from
			// m_fontUsage.
			if (this.m_fontRef != null) 
				this.m_fontRef.Dispose();
			this.m_font = global::gtaxq.uwaha(m_fontUsage);
			this.m_fontRef = ChartExtensions.ToFont(m_font, this);
		}
			
		
		/// <summary>Initialize drop shadow for text.</summary>
		protected override void CreateShadow()     //overrided function, because it has local title offset point
		{
			// The base shadow is created first and then overridden: 200-alpha black, a drop shadow
			// and a 1-pixel offset on each axis.
			base.CreateShadow();
			ChartTools.AssignColor(ref this.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref this.m_shadow.m_colorUI);
			this.m_shadow.m_style = TextShadowStyle.DropShadow;
			this.m_shadow.m_offset.m_iX = 1;
			this.m_shadow.m_offset.m_iY = 1;
		}

		
		private void _SetOffset(PointIntXY value)
		{ 
			// The old point is disposed only when it is a different object, so assigning the
			// current point again leaves it usable. A null value creates a fresh zero point once
			// the title is initialized. Before that, the field stays null.
			if (this.m_offset != null && this.m_offset != value) 
				this.m_offset.Dispose(); 
			this.m_offset = value;
			if (m_offset != null) 
				m_offset.ChangeParentChartNode(this);
			else if (m_bInitialized)
				this.CreateOffset();         
		}

		private void _SetLockAutoPosition(bool b)
		{
			m_bLockAutoPosition = b;
			if (m_bLockAutoPosition == true)
			{
				// Locking pins the drag anchor to the center of the current draw rectangle and
				// restarts drag tracking there. For example, X=100 and Width=51 give 125.5, which
				// the cast truncates to 125.
				RectangleRD titleArea = m_rectDraw;

				this.m_iDraggedOffsetStartX = 0;
				this.m_iDraggedOffsetStartY = 0;
				this.m_iMouseXDiffer = 0;
				this.m_iMouseYDiffer = 0;

				this.m_iStartItemPaddleXPos = (int)(titleArea.X + (titleArea.Width / 2));
				this.m_iStartItemPaddleYPos = (int)(titleArea.Y + (titleArea.Height / 2));

				this.m_iMouseXClick = this.m_iStartItemPaddleXPos;
				this.m_iMouseYClick = this.m_iStartItemPaddleYPos;
				// The drag position is passed as non-final (false).
				this.SetItemDragPosition((int)(titleArea.X + (titleArea.Width / 2)), (int)(titleArea.Y + (titleArea.Height / 2)), false);
			}
			else
			{
				//LockAutoPosition disabled.
				this.m_bDraggedByUser = false;
				// Unlocking clears the user-drag flag and sets natzo to NaN in both coordinates.
				this.natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(double.NaN, double.NaN);
			}
		}
		#endregion


		#region Base class overrides and basic functions - Misc 
		
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			try
			{
				// The result is true if either the base or the offset point reports a change. Any
				// exception from either call makes this method return false.
				bool bRes = base.ChangeParentChartNode(owner);
				if (m_offset != null)
					bRes |= m_offset.ChangeParentChartNode(this);
				return bRes;
			}
			catch
			{
				return false;
			}
		}
		#endregion


		#region Public properties
		
		[Description("Vertical alignment within Y axis.")]
		public ElvaRo.WinForms.Charting.PolygonTitleAlignmentVertical VerticalAlign
		{ 
			get { return m_enumVertAlign; }
			set { this.m_enumVertAlign = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Horizontal alignment within X axis.")]
		public ElvaRo.WinForms.Charting.PolygonTitleAlignmentHorizontal HorizontalAlign
		{ 
			get { return m_enumHorizAlign; }
			set { this.m_enumHorizAlign = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}
		
		[Description("Title offset of its aligned position.")]
		public PointIntXY Offset 
		{ 
			get { return this.m_offset; } 
			set { this._SetOffset(value); this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("If set, limits text inside graph margins area.")]
		public bool LimitInsideGraphMargins 
		{ 
			get { return this.m_bLimitInsideGraphMargins; } 
			set { this.m_bLimitInsideGraphMargins = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Place title automatically on chart near the series data.")]
		public bool AutoPlacement 
		{ 
			get { return this.m_bAutoPlacement; } 
			set { this.m_bAutoPlacement = value; this.ExecPropertyChanged(this, this, 1U, ""); } 
		}

		[Description("Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title.")]
		public bool LockAutoPosition 
		{ 
			get { return this.m_bLockAutoPosition; } 
			// _SetLockAutoPosition runs before the change notification, so listeners see the
			// updated drag state.
			set { this._SetLockAutoPosition(value); this.ExecPropertyChanged(this, this, 0U, ""); } 
		}


		#endregion
	}
}
