/*
 * Base for items drawn in a round (polar) chart view. It holds the settings each item shares:
 * visibility, clipping, legend order, units and value format, the polar axis, a title and a
 * palette. Explicit interface members expose these settings to the legend box. Every constructor
 * runs RoundItem_Init, which creates a hidden title, a default palette and a legend box object
 * bound to this item. Property setters report changes through ExecPropertyChanged with numeric
 * codes, and virtual methods return neutral defaults until a subclass overrides them.
 */
using System;
using System.Runtime.Serialization;

using System.ComponentModel;

using System.Drawing.Drawing2D;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using static ElvaRo.WinForms.Charting.ChartTools;

using ElvaRo.RenderingEngine;

using System.Drawing.Drawing2D;



namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
	/// <summary>
	/// Base class for items used in ViewRound.
	/// </summary>

	[ Serializable ]
	[ TypeConverter(typeof(ExpandableObjectConverter)) ]
	[Description("Base class for items used in ViewRound.")]
	public class RoundItemBase : HighlightingItemBase, ILegendBoxObjectContainer, ILegendBoxItem
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual void FreeDrawLegendBoxData() { }
		/// <summary>
		/// The base reports that no legend box settings exist, and the name comes back as the type
		/// default.
		/// </summary>
		internal virtual bool SeriesHasLegendBoxSettings(out string legendBoxName) { legendBoxName = default; return false; }


		#region Variables

		/// <summary>
		/// Stored inverted from ClipInsideGraph: true means data outside the main circle is not
		/// clipped.
		/// </summary>
		internal bool			m_bDrawOutside = false;

		internal int			m_iLegendBoxOrderIndex = -1;

		internal bool			m_bIncludeInAutoFit = true;

		internal bool			m_bShowInLegendBox = true;

		internal string			m_strUnitsText = "";

		internal string			m_strLegendBoxValuesFormat = "";

		/// <summary>
		/// Index of the polar axis this item is assigned to; it starts at the first axis.
		/// </summary>
		internal int			m_iAssignPolarAxisIndex = 0;

		internal RoundSeriesTitle m_title = null;

		internal ValueRangePalette		m_palette = null;
		internal bool m_bInitialized = true; // a null palette is replaced by a new default

		internal CenterClipping 		m_centerClipping = CenterClipping.None;

		/// <summary>
		/// Not serialized, so after deserialization this holds false; OnDeserialized sets it back
		/// to true through InitLegendBoxData.
		/// </summary>
		[ NonSerialized ]
		internal bool 			m_bRenderDataDirty = true;

		[ NonSerialized ]
		internal LegendBoxObject m_legendBoxObject = null;

		/// <summary>
		/// Not serialized, so a deserialized item has no axis until one is assigned, and the legend
		/// treats it as not valid.
		/// </summary>
		[ NonSerialized ]
		internal AxisPolar m_axisPolar = null;

		[ NonSerialized ]
		internal PointFloat m_pointTemp = new PointFloat();
		#endregion



		#region IChartObjectContainer Members



		/// <summary>
		/// Lets the item be used wherever a LegendBoxObject is expected, giving the object created
		/// in InitLegendBoxData.
		/// </summary>
		public static implicit operator LegendBoxObject(RoundItemBase s)
		{
			return s.m_legendBoxObject;
		}

		/// <summary>
		/// Gets LegendBoxObject associated with the item.
		/// </summary>
		/// <returns>LegendBoxObject</returns>
		LegendBoxObject ILegendBoxObjectContainer.whdez()
		{
			return m_legendBoxObject;
		}

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public RoundItemBase() : base ()
		{
			RoundItem_Init();
		}		

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner Round view.</param>
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner): base (owner)
		{
			m_strUnitsText = "";
			// The owner-based constructors set this value format, while the parameterless
			// constructor keeps the empty string from the field initializer.
			m_strLegendBoxValuesFormat = "f01";
			m_bRenderDataDirty = true;
			RoundItem_Init();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner Round view.</param>
		/// <param name="axis">Polar axis used.</param>
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner, AxisPolar axis)
			:base(owner)
		{
			m_axisPolar = axis;
			m_strUnitsText = "";
			m_strLegendBoxValuesFormat = "f01";
			m_bRenderDataDirty = true;
			RoundItem_Init();
		}		

		/// <summary>
		/// Creates the title, then the palette, then the legend box object, so every constructor
		/// leaves all three non-null.
		/// </summary>
		private void RoundItem_Init()
		{	
			InitTitle();
			InitPalette();
			InitLegendBoxData();
		}

		private void InitPalette()
		{
			m_palette = new ValueRangePalette();
		}

		internal void SetTitle(RoundSeriesTitle title)
		{
			// Re-parents the given title to this item and stores it in m_title through the ref
			// argument.
			ChartNode.ChangeNodeParentWithoutImplInit<RoundSeriesTitle>(ref m_title, title, this, null);
		}

		private void InitTitle()
		{
			m_title = new RoundSeriesTitle(this);
			// The title starts hidden, with placeholder text, no rotation, red text and a
			// one-pixel drop shadow in black with alpha 200.
			m_title.m_bVisible = false;
			m_title.m_strTitleText = "title";
			m_title.m_dAngle = 0.0;

			ChartTools.AssignColorUI(ref m_title.m_colorUI, Color.Red, ref m_title.m_color);
			ChartTools.AssignColor(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
		}

		private void InitLegendBoxData()
		{
			m_legendBoxObject = new LegendBoxObject(this);
			m_bRenderDataDirty = true;
		}
		

		internal virtual void OnRangeChanged(double dValue)
		{
		}
		internal virtual void FreeDrawData(bool bAlsoFreeExpensiveData = false)
		{
		}
		internal virtual void UpdateExpensiveDataDependingOnPointLineDataCount()
		{
		}
		internal virtual bool GetSuitableFileTypeForSaving(out String strFileType)
		{
			strFileType = "";
			return false;
		}

		/// <summary>
		/// Replaces the palette. The old one is disposed only when it is a different instance, so
		/// passing the current palette again keeps it usable.
		/// </summary>
		private void SetPalette_internal(ValueRangePalette palette)
		{	
			if(m_palette != null && m_palette != palette)
			{
				m_palette.Dispose();
			}
			m_palette = palette;
			if(m_palette != null)
			{
				// A non-null palette is re-parented to this item before its actual steps are
				// recomputed.
				m_palette.ChangeParentChartNode(this);
			}
			else if(m_bInitialized)
			{
				InitPalette();
			}

			m_palette.UpdateStepsActual();
		}

		/// <summary>
		/// The base has no data for any angle range, so it returns false and reports the widest
		/// possible bounds; subclasses override this to give real amplitude limits.
		/// </summary>
		public virtual bool GetMinMaxFromAngleRange(out Double minAmplitude, out Double maxAmplitude, Double minAngle, Double maxAngle)
		{
			minAmplitude = Double.MinValue;
			maxAmplitude = Double.MaxValue;
			return false;
		}

		/// <summary>
		/// Returns true only when the value changes, so callers can skip change notification when
		/// nothing changed.
		/// </summary>
		internal bool SetDrawOutside(bool bDrawOutside)
		{
			if(m_bDrawOutside != bDrawOutside)
			{
				m_bDrawOutside = bDrawOutside;
				// Changing outside does not affect 3D model. 
				m_bRenderDataDirty = true;

				return true;
			}
			return false;
		}


		#region ILegendBoxItem Members
		bool ILegendBoxItem.IsValid 
		{
			get
			{
				// An item counts as valid for the legend only once it has a polar axis.
				return m_axisPolar != null ;
			}
		}
		bool ILegendBoxItem.IsShownInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
		}
		bool ILegendBoxItem.IsVisible
		{
			get
			{
				return m_bVisible;
			}
		}
		bool ILegendBoxItem.RenderWithScale
		{
			get { return false; }

		}

		bool ILegendBoxItem.IsHighlighted
		{
			get
			{
				return IsHighlighted();
			}
		}
		/// <summary>
		/// Grouping is not supported, so each item reports group 0.
		/// </summary>
		int ILegendBoxItem.LegendBoxIndex
		{
			get
			{
				// this item does not support grouping
				return 0;
			}
		}
		BorderedFilledTitle ILegendBoxItem.Title
		{
			get
			{
				return m_title;
			}	
		}
		BorderedFilledTitle ILegendBoxItem.YAxisUnits
		{
			get
			{
				// With no axis there are no units, so this returns null and UnitsText returns an
				// empty string.
				if(m_axisPolar == null)
				{
					return null;
				}
				return m_axisPolar.m_units;
			}	
		}
		String ILegendBoxItem.UnitsText
		{
			get
			{
				if(m_axisPolar == null)
				{
					return String.Empty;
				}
				return m_axisPolar.m_units.m_strTitleText ;
			}	
		}
		ValueRangePalette ILegendBoxItem.Palette
		{
			get
			{
				return m_palette;
			}	
		}
		bool ILegendBoxItem.IsPaletted
		{
			get
			{
				return false;
			}	
		}
		ColorRD ILegendBoxItem.ContourLineColor
		{
			get
			{
				throw new NotImplementedException();
			}	
		}
		ColorRD ILegendBoxItem.ToneColor
		{
			get
			{
				throw new NotImplementedException();
			}	
		}
		double ILegendBoxItem.ContourLineWidth
		{
			get
			{
				throw new NotImplementedException();
			}	
		}
		SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
		{ get { return m_eInteraction; } }
		bool ILegendBoxItem.HasWireframeEnabled
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		SurfaceWireframeType3D ILegendBoxItem.WireframeType3D
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		double ILegendBoxItem.WireframeLineWidth
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		ColorRD ILegendBoxItem.WireframeLineColor
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		LinePattern ILegendBoxItem.WireframeLinePattern
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Stores the rectangle computed for the title area; the other two setters below do the
		/// same for the color box and the check box. All three are ignored if the legend object has
		/// been released.
		/// </summary>
		void ILegendBoxItem.whdeu(RectangleRD T0)
		{
			if(m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rectTitle = T0;
			}
		}
		void ILegendBoxItem.whdew(RectangleRD T0)
		{
			if(m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rectColorBox = T0;
			}
		}
		void ILegendBoxItem.whdev(RectangleRD T0)
		{
			if(m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rectCheckBox = T0;
			}
		}

		void ILegendBoxItem.whdex(int T0, int T1, int T2, int T3, bool T4, IRenderingEngine T5, LegendBoxBase T6)
		{
			throw new NotImplementedException();
		}
		void ILegendBoxItem.whdey(int x0, int y0, int x, int y, gtawf ctrans, LegendBoxBase legend)
		{
			throw new NotImplementedException();
		}
		#endregion

		[Description("Is the series visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get 
			{ 
				return m_bVisible; 
			}
			set 
			{ 
				m_bVisible = value;
				// Visible notifies with code 0 on every assignment, even when the value does not
				// change.
				ExecPropertyChanged(this,
					this, 
					0, 
					"");
			}
		}

		[Description("Defines if the series data outside main chart circle is clipped.")]
		[DefaultValue(true)]
		public bool ClipInsideGraph
		{
			// Setting true clears m_bDrawOutside. Notification with code 32 is sent only if
			// SetDrawOutside reports a change.
			set
			{
				if(SetDrawOutside(!value))
				{
					ExecPropertyChanged(this,
						this,
						32,
						"");
				}
			}
			get
			{
				return !m_bDrawOutside;
			}
		}

		[Description("Cursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			set
			{
				m_bEnableCursorTracking = value;
				ExecPropertyChanged(this,
					this, 
					0, 
					"");
			}
			get
			{
				return m_bEnableCursorTracking;
			}
		}

		[Description("Series index in LegendBox")]
		[DefaultValue(-1)]
		public int LegendBoxOrderIndex
		{
			set 
			{
				m_iLegendBoxOrderIndex = value;
				// Order changes notify with code 16, a different code from the visibility and
				// clipping changes.
				ExecPropertyChanged(this,
					this, 
					16,
					"");
			}
			get 
			{
				return m_iLegendBoxOrderIndex;
			}
		}

		/// <summary>
		/// Recreates the legend box object and marks render data dirty, because both fields are
		/// excluded from serialization.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			InitLegendBoxData();
		}

		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only on the explicit dispose path. Their references are
			// cleared in both cases so the item no longer holds them.
			if (disposing)
			{
				if(m_legendBoxObject != null)
				{ 
					m_legendBoxObject.Dispose();
				}
				m_palette?.Dispose();
				m_title?.Dispose();
			}
			m_palette = null;
			m_title = null;
			m_legendBoxObject = null;
			base.Dispose(disposing);
		}


		}
}
