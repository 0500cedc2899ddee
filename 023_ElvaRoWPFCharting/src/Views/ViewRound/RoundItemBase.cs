using System;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Axes;
using System.Windows;

namespace ElvaRo.WPF.Charting.Views.ViewRound
{

	/// <summary>
	/// Base class for items used in ViewRound.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(GeneralTypeConverter)),
	Description("Base class for items used in ViewRound.")
	]
	public class RoundItemBase : HighlightingItemBase, ILegendBoxObjectContainer
	{
		#region --- Internal fields ---
		[NonSerialized] internal bool rbmdm = true; // draw data must be rebuilt (the chart and the series read it under this name)
		
		// Is the series drawn outside the graph area?
		internal bool m_bDrawOutside;
		// Is the series included in view fit?
		internal bool m_bIncludeInAutoFit = true;
		// Assigned polar axis index.
		internal int m_iAssignPolarAxisIndex;
		// Is the series shown in LegendBox?
		internal bool m_bShowInLegendBox = true;
		// Order in the legend box (-1 = unsorted; the chart's polar legend sorts by it).
		internal int m_iLegendBoxOrderIndex = -1;
		// Units text.
		internal string m_strUnitsText = StringTable.Get(326);
		// Legend box values format.
		internal string m_strLegendBoxValuesFormat = StringTable.Get(328);
		// Series title.
		internal RoundSeriesTitle m_title;
		// Value range palette.
		internal ValueRangePalette m_palette;
		// Center clipping.
		internal CenterClipping m_centerClipping;
		// Legend box object.
		[NonSerialized]
		internal LegendBoxObject m_legendBoxObject;
		// Assigned polar axis.
		[NonSerialized]
		internal AxisPolar m_axis;
		/// <summary>
		/// Runtime-only state. It is not serialized and starts as true so the first draw
		/// recalculates.
		/// </summary>
		[NonSerialized]
		internal bool m_bUpdateRequired = true;
		[NonSerialized]
		internal PointFloat m_labelPosition;
		
		#endregion


		#region --- Public operators ---

		/// <summary>
		/// Returns the legend box object of the item.
		/// </summary>
		/// <param name="s">Item.</param>
		/// <returns>Legend box object.</returns>
		public static implicit operator LegendBoxObject(RoundItemBase s)
		{
			// The argument must be non-null, because the conversion dereferences it.
			return s.m_legendBoxObject;
		}
		
		#endregion

		#region --- Public constructors ---

		/// <summary>
		/// Constructor.
		/// </summary>
		public RoundItemBase()
		{
			this.Initialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner) : base(owner)
		{
			// The owner constructors replace the field-initializer strings with their own table
			// entries, so the defaults differ by constructor.
			this.m_bIncludeInAutoFit = true;
			this.m_bShowInLegendBox = true;
			this.m_strUnitsText = StringTable.Get(332);
			this.m_strLegendBoxValuesFormat = StringTable.Get(438);
			this.m_bUpdateRequired = true;
			this.Initialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner, AxisPolar axis) : base(owner)
		{
			this.m_bIncludeInAutoFit = true;
			this.m_bShowInLegendBox = true;
			this.m_strUnitsText = StringTable.Get(442);
			this.m_strLegendBoxValuesFormat = StringTable.Get(444);
			this.m_bUpdateRequired = true;
			// The axis is stored before Initialize runs, so the title, palette and legend object
			// are created with the axis already known.
			this.m_axis = axis;
			this.Initialize();
		}
		
		#endregion


		#region --- Private constructor methods ---

		// Constructor.
		private void Initialize()
		{
			// Title and palette come before the legend box object, which is created last from this
			// item.
			this.CreateDefaultTitle();
			this.CreateDefaultPalette();
			this.CreateLegendBoxObject();
		}

		// Create default palette.
		private void CreateDefaultPalette()
		{
			this.m_palette = new ValueRangePalette();
			this.m_palette.SetNewParent(this);
		}
		
		#endregion


		#region --- Internal methods ---

		// Set series title.
		internal void SetTitle(RoundSeriesTitle title)
		{
			ChartNode.SetChildVal<RoundSeriesTitle>(ref this.m_title, title, this, null);
		}

		/// <summary>
		/// These base versions do nothing, and overrides supply the behaviour. TryGetMessage
		/// reports no message with an empty string.
		/// </summary>
		internal virtual void UpdateValue(double value)
		{
		}

		internal virtual void FreeDrawData(bool all = false)
		{
		}

		internal virtual bool TryGetMessage(out string message)
		{
			message = "";
			return false;
		}

		// Legend box object of the item.
		LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return this.m_legendBoxObject;
		}
		
		#endregion


		#region --- Private methods ---

		// Series title related.
		private void CreateDefaultTitle()
		{
			this.m_title = new RoundSeriesTitle(this, FontUsage.SeriesBaseRoundTitle);
			this.m_title.m_bVisible = false;
			this.m_title.m_strTitleText = StringTable.Get(416);
			this.m_title.m_dAngle = 0.0;
			ChartTools.SetColorAndUpdateColorRD(ref this.m_title.m_colorUI, System.Windows.Media.Colors.Red, ref this.m_title.m_color);
			// Title shadow: black at alpha 200, offset 1 pixel right and 1 pixel down.
			ChartTools.SetColorAndUpdateColorWPF(ref this.m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref this.m_title.m_shadow.m_colorUI);
			this.m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			this.m_title.m_shadow.m_offset.m_iX = 1;
			this.m_title.m_shadow.m_offset.m_iY = 1;
		}

		// Legend box object.
		private void CreateLegendBoxObject()
		{
			this.m_legendBoxObject = new LegendBoxObject(this);
			// A new legend object needs its layout rebuilt, so an update is flagged.
			this.m_bUpdateRequired = true;
		}

		internal virtual void FreeLegendBoxIconData()
		{
		}

		// Set value range palette.
		private void SetPalette(ValueRangePalette palette)
		{
			// A same-instance reassign is not disposed. A null value falls back to a default
			// palette, so Validate always has an object to run on.
			if (this.m_palette != null && this.m_palette != palette)
			{
				this.m_palette.Dispose();
			}
			this.m_palette = palette;
			if (this.m_palette != null)
			{
				this.m_palette.SetNewParent(this);
			}
			else
			{
				this.CreateDefaultPalette();
			}
			this.m_palette.rblhk();
		}

		// Set drawing outside the graph area. Returns true if changed.
		internal bool SetDrawOutside(bool drawOutside)
		{
			// This returns true only on an actual change, which lets ClipInsideGraph skip
			// notifying when nothing changed.
			if (this.m_bDrawOutside != drawOutside)
			{
				this.m_bDrawOutside = drawOutside;
				this.m_bUpdateRequired = true;
				return true;
			}
			return false;
		}

		internal virtual void RefreshData()
		{
		}
		
		#endregion


		#region --- Public methods ---

		/// <summary>
		/// Gets amplitude range within given angle range.
		/// </summary>
		/// <param name="minAmplitude">Minimum amplitude.</param>
		/// <param name="maxAmplitude">Maximum amplitude.</param>
		/// <param name="minAngle">Minimum angle.</param>
		/// <param name="maxAngle">Maximum angle.</param>
		/// <returns>True if range was resolved.</returns>
		public virtual bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			// The base version cannot resolve a range. It returns false with the widest possible
			// bounds, and callers should use the bounds only when the result is true.
			minAmplitude = double.MinValue;
			maxAmplitude = double.MaxValue;
			return false;
		}
		
		#endregion


		#region --- Protected methods ---

		// Called when object is disposed.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_legendBoxObject != null)
				{
					this.m_legendBoxObject.Dispose();
				}
			}
			// The reference is cleared on both dispose paths. The implicit conversion then yields
			// null.
			this.m_legendBoxObject = null;
			base.Dispose(disposing);
		}
		
		#endregion


		#region --- Private methods ---

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The legend box object is not serialized, so it is recreated here. That also marks
			// the item as needing an update.
			this.CreateLegendBoxObject();
		}

		#endregion
		#region --- Public properties ---

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[
		Description("Is the series visible."),
		DefaultValue(true)
		]
		public bool Visible
		{
			get
			{
				return this.m_bVisible;
			}
			set
			{
				this.m_bVisible = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		/// <summary>
		/// Defined if series is clipped inside the main chart circle.
		/// </summary>
		[
		Description("Defines if the series data outside main chart circle is clipped."),
		DefaultValue(true)
		]
		public bool ClipInsideGraph
		{
			get
			{
				// ClipInsideGraph is the inverse of m_bDrawOutside. Setting true stores false.
				return !this.m_bDrawOutside;
			}
			set
			{
				if (this.SetDrawOutside(!value))
				{
					// Notification, with flag 32, is raised only when the clip state really
					// changed.
					this.OnPropertyChanged(this, this, 32U, "");
				}
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[
		Description("Cursor tracking enabled."),
		DefaultValue(true)
		]
		public bool CursorTrackEnabled
		{
			get
			{
				return this.m_bEnableCursorTracking;
			}
			set
			{
				this.m_bEnableCursorTracking = value;
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}
		#endregion
	}
}
