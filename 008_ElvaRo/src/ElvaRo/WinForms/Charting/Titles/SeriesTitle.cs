/*
 * Series title used as a base for most series titles. It holds a pixel offset point, alignment, a
 * margin limit and auto-placement flags, and supports locking the title to data values. Dragging
 * and locking both convert a pixel position into data coordinates stored in natzo. Each conversion
 * uses the parent series' own X and Y axes, or else the first X and Y axes of the chart's XY view.
 * The constructor chain ends in LocalObjectConstructor, which sets the defaults and creates a zero
 * offset point. The offset point is owned here: it is replaced through _SetOffset, re-parented on
 * owner change, and disposed with the title.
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
	/// Series title class. It's a base class for most of series titles.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Series title class. It's a base class for most of series titles.")]
	public class SeriesTitle : BorderedFilledTitle
	{
		#region Constructors

		/// <summary>Creates new title instance and places it into NULL owner.</summary>
		public SeriesTitle() : this(null, global::gtaxp.mytnx)
		{
		}

		/// <summary>Creates new title instance.</summary>
		public SeriesTitle(IChartNode owner)	: this(owner, global::gtaxp.mytnx)
        {
        }


		internal SeriesTitle(IChartNode owner,	global::gtaxp serializationMode)
			: base(owner, serializationMode)
		{
			// Runs after the base constructor, so these defaults override any set there.
			LocalObjectConstructor();
		}

		#endregion


		#region Deserialization 

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Only the color is rebuilt from its UI value after loading. The font is not touched
			// here.
			m_color = ChartExtensions.ColorToRD(m_colorUI);
        }

		#endregion


		#region Internal variables

		/// <summary>
		/// Pixel offset from the aligned position, owned by this title.
		/// </summary>
		internal PointIntXY m_offset;
		internal bool m_bLockAutoPosition;
		[NonSerialized]
		internal TitleAutoPlacementState m_autoPlacementState;
		/// <summary>The auto-placement entry of this title (m_autoLabelItem; SeriesTitleLocation = AutoLabelItem).</summary>
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Views.ViewXY.SeriesTitleLocation m_autoLabelItem;
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		/// <summary>
		/// Defaults: left and center alignment, margin limit on, auto-placement on.
		/// </summary>
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Left;
		internal bool m_bLimitInsideGraphMargins = true;
		internal bool m_bAutoPlacement = true;
		#endregion


		#region Internal methods - Private methods

		private void LocalObjectConstructor()  //will be called after Public constructor
		{
			this.m_bVisible = false;            //set as disabled by default
			// New titles start hidden, with this text, no rotation and red color.
			this.m_strTitleText = "Title";
			this.m_dAngle = 0.0;
			ChartTools.AssignColor(ref this.m_color, ColorRD.Red, ref this.m_colorUI);
	        this.m_enumHorizAlign = AlignmentHorizontal.Left;
	        this.m_enumVertAlign = AlignmentVertical.Center;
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
			// Any previous point is disposed, then a zero point is created with this title as its
			// parent.
			m_offset = new PointIntXY(this, 0, 0); 
		}
		

		protected override void CreateShadow()     //overrided function, because it has local title offset point
		{
			// Base shadow first, then 200-alpha black, drop-shadow style and a 1-pixel offset.
			base.CreateShadow();
			ChartTools.AssignColor(ref this.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref this.m_shadow.m_colorUI);
			this.m_shadow.m_style = TextShadowStyle.DropShadow;
			this.m_shadow.m_offset.m_iX = 1;
			this.m_shadow.m_offset.m_iY = 1;
		}
		#endregion
		
		
		#region Internal methods - Offset
		
		private void _SetOffset(PointIntXY value)
		{ 
			// The current point is not disposed when the same instance is assigned again. A null
			// value recreates a zero point only after initialization.
			if (this.m_offset != null && this.m_offset != value) 
				this.m_offset.Dispose(); 
			this.m_offset = value;
			if (m_offset != null) 
				m_offset.ChangeParentChartNode(this);
			else if (m_bInitialized)
				this.CreateOffset();         
		} 
		#endregion


		#region Base class overrides and basic functions - Misc 

		private void _SetLockAutoPosition(bool b)
		{
			m_bLockAutoPosition = b;
			if (m_bLockAutoPosition == true)
			{
				// With an empty draw rectangle, locking only sets the flag and leaves the drag
				// state and natzo unchanged.
				if (this.m_rectDraw != RectangleRD.Empty)
				{
					this.m_iDraggedOffsetStartX = 0;
					this.m_iDraggedOffsetStartY = 0;
					this.m_iMouseXDiffer = 0;
					this.m_iMouseYDiffer = 0;

					// The anchor is the rectangle center: X is truncated after adding 1, and Y is
					// rounded with Math.Round. For example, X=100 and Width=50 give 126. Y=200 and
					// Height=31 give 215.5, which rounds to 216.
					this.m_iStartItemPaddleXPos = (int)(m_rectDraw.X + 1f + m_rectDraw.Width / 2f);
					double d = m_rectDraw.Y  + m_rectDraw.Height / 2.0;
					this.m_iStartItemPaddleYPos = (int)System.Math.Round(d);
					this.m_iMouseXClick = this.m_iStartItemPaddleXPos;
					this.m_iMouseYClick = this.m_iStartItemPaddleYPos;

					// Data coordinates are recorded only for SeriesBaseXY parents. Other parents
					// keep the previous natzo.
					if (this.m_Parent is SeriesBaseXY)
					{
						SeriesBaseXY owner = this.m_Parent as SeriesBaseXY;
						double dataX = 0.0;
						double dataY = 0.0;
						// The series' own X axis is preferred, then the first X axis of the
						// chart's view. If neither is available, dataX stays 0.0.
						if (owner.xAxis != null)
							owner.xAxis.CoordToValue(this.m_iStartItemPaddleXPos, out dataX, false, false);
						else if ((ChartExtensions.IsValid(this.m_Chart, false)
							&& this.m_Chart.m_viewXY != null
							&& this.m_Chart.m_viewXY.m_listXAxes != null
							&& this.m_Chart.m_viewXY.m_listXAxes.Count > 0))
							this.m_Chart.m_viewXY.m_listXAxes[0].CoordToValue(this.m_iStartItemPaddleXPos, out dataX, false, false);
						// Y follows the same fallback order, and dataY stays 0.0 when no axis is
						// found.
						if (owner.yAxis != null)
							owner.yAxis.CoordToValue(this.m_iStartItemPaddleYPos, out dataY, false);
						else if ((ChartExtensions.IsValid(this.m_Chart, false)
							&& this.m_Chart.m_viewXY != null
							&& this.m_Chart.m_viewXY.m_listYAxes != null
							&& this.m_Chart.m_viewXY.m_listYAxes.Count > 0))
							this.m_Chart.m_viewXY.m_listYAxes[0].CoordToValue(this.m_iStartItemPaddleYPos, out dataY, false);
						// Stores the data position matching the locked anchor.
						this.natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(dataX, dataY);
					}
				}
			}
			else
			{
				//LockAutoPosition disabled.
				this.m_bDraggedByUser = false;
				// Unlocking drops the user-drag flag and sets natzo to NaN in both coordinates.
				this.natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(double.NaN, double.NaN);
			}
		}


		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// The base moves the title first, and then the title is marked as dragged by the user,
			// whatever its parent is.
			base.SetItemDragPosition(x, y, FinalPosition);

			//Set default calculations for Autoplacement axes and update position variables.
			this.m_bDraggedByUser = true;

			//Calculate DATA coords
			if (this.m_Parent is ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
			{
				ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY owner = this.m_Parent as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY;
				double dataX = 0.0, dataY = 0.0;
				// The pixel x and y are converted with the same axis fallback as in locking. A
				// value stays 0.0 when no axis is found.
				if (owner.xAxis != null)
					owner.xAxis.CoordToValue(x, out dataX, false, false);
				else if ((ChartExtensions.IsValid(this.m_Chart, false)
					&& this.m_Chart.m_viewXY != null
					&& this.m_Chart.m_viewXY.m_listXAxes != null
					&& this.m_Chart.m_viewXY.m_listXAxes.Count > 0))
					this.m_Chart.m_viewXY.m_listXAxes[0].CoordToValue(x, out dataX, false, false);
				if (owner.yAxis != null)
					owner.yAxis.CoordToValue(y, out dataY, false);
				else if ((ChartExtensions.IsValid(this.m_Chart, false)
					&& this.m_Chart.m_viewXY != null
					&& this.m_Chart.m_viewXY.m_listYAxes != null
					&& this.m_Chart.m_viewXY.m_listYAxes.Count > 0))
					this.m_Chart.m_viewXY.m_listYAxes[0].CoordToValue(y, out dataY, false);

				// The data position is recorded on every drag step, final or not.
				this.natzo = new ElvaRo.RenderingDefinitions.PointDouble2D(dataX, dataY);
			}
			else
            {
                // A parent that is not SeriesBaseXY raises an exception after the base move and
                // the flag have already been applied.
                throw new Exception("Unexpected series type for PointShape " + m_Parent.ToString());
            }
		}

		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// Either the base or the offset point reporting a change makes the result true.
			bool bRes = base.ChangeParentChartNode(owner);
			if (m_offset != null)
				bRes |= m_offset.ChangeParentChartNode(this);
			return bRes;
		}

		#endregion

		
		#region Misc

		public override string ToString()
		{
			// Returns an empty string, so this object shows no text where ToString is used.
			return "";
		}

		#endregion


		#region Public properties
		
		[Description("Vertical alignment within Y axis.")]
		public AlignmentVertical VerticalAlign
		{ 
			get { return m_enumVertAlign; }
			set { this.m_enumVertAlign = value; this.ExecPropertyChanged(this, this, 0U, ""); }
		}

		[Description("Horizontal alignment within X axis.")]
		public AlignmentHorizontal HorizontalAlign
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
			// Passes 1U to ExecPropertyChanged, where the other setters pass 0U.
			set { this.m_bAutoPlacement = value; this.ExecPropertyChanged(this, this, 1U, ""); } 
		}

		[Description("Lock title position to current X and Y data values. Prevent automatic title placement routine from relocating the title.")]
		public bool LockAutoPosition 
		{ 
			get { return this.m_bLockAutoPosition; } 
			// The lock logic runs before the notification, so listeners see the updated drag
			// state.
			set { this._SetLockAutoPosition(value); this.ExecPropertyChanged(this, this, 0U, ""); } 
		}
		#endregion
	}
}
