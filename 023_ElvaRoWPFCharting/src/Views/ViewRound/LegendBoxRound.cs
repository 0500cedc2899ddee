using System;
using System.ComponentModel;
using System.Windows.Media;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Views.ViewRound
{
	/// <summary>
	/// Legend box of ViewRound. Shows the series names and line/point styles in a box.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(GeneralTypeConverter)),
	Description("LegendBox shows the series names and line/point styles in a box.")
	]
	public class LegendBoxRound : LegendBoxBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bManualPositionSet;
		internal bool mtwly;
		internal bool mtxgn;

		#region --- Private variables ---

		// Category symbol type.
		internal PolarLegendBoxCategorization m_enumCategorization;
		// Color UI for category color.
		internal Color m_colorCategoryUI;
		// Category color for rendering.
		[NonSerialized]
		internal ColorRD m_colorCategory;

		#endregion


		#region --- Public delegates ---

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
		
		#endregion


		#region --- Public constructors ---

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxRound() : this(null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxRound(IChartNode owner) : base(owner)
		{
			// The category colour is set in both UI and rendering form, so the two start in sync.
			this.Initialize();
		}
		
		#endregion


		#region --- Private constructor methods ---

		// Supplementary constructor.
		private void Initialize()
		{
			// SetColor keeps the UI colour and its rendering copy in step. Assigning only one of
			// them would leave the renderer out of date.
			ChartTools.SetColorAndUpdateColorRD(ref this.m_colorCategoryUI, DefaultColors.LegendBoxCategory, ref this.m_colorCategory);
		}
		
		#endregion


		#region --- Internal methods ---

		// Called when object is disposed.
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// Raise device move event.
		internal void RaiseSeriesTitleMouseMove(bool isOver, HighlightingItemBase series)
		{
			// Event args are created only when a handler is subscribed. With none, the call does
			// nothing.
			if (isOver)
			{
				if (this.SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs seriesTitleDeviceMovedEventArgs = new SeriesTitleDeviceMovedEventArgs();
					seriesTitleDeviceMovedEventArgs.Series = series;
					this.SeriesTitleMouseMoveOverOn(this, seriesTitleDeviceMovedEventArgs);
					return;
				}
			}
			else if (this.SeriesTitleMouseMoveOverOff != null)
			{
				SeriesTitleDeviceMovedEventArgs seriesTitleDeviceMovedEventArgs2 = new SeriesTitleDeviceMovedEventArgs();
				seriesTitleDeviceMovedEventArgs2.Series = series;
				this.SeriesTitleMouseMoveOverOff(this, seriesTitleDeviceMovedEventArgs2);
			}
		}

		// Set legend box position.
		internal override void SetPositionValue(LegendBoxPosition position)
		{
			base.SetPositionValue(position);
		}
		#endregion


		#region --- Private methods ---

		/// <summary>
		/// m_colorCategory is not serialized, so after deserialization it is rebuilt from the
		/// serialized UI colour.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			this.m_colorCategory = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(this.m_colorCategoryUI);
		}

		#endregion


		#region --- Public methods ---

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#endregion


		#region --- Public properties ---

		/// <summary>
		/// Series value label font.
		/// </summary>
		[
		Description("Series value label font."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public WpfFont ValueLabelFont
		{
			// These four properties are read-only views of base-class fields. They are hidden from
			// designer serialization because there is nothing to write back.
			get
			{
				return this.m_fontValueTextRef;
			}
		}

		/// <summary>
		/// Series value label color.
		/// </summary>
		[
		Description("Series value label color."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public Color ValueLabelColor
		{
			get
			{
				return this.m_colorSeriesValueUI;
			}
		}
		
		/// <summary>
		/// Units text font.
		/// </summary>
		[
		Description("Units text font."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public WpfFont UnitsFont
		{
			get
			{
				return this.m_fontUnitsTextRef;
			}
		}

		/// <summary>
		/// Units text color.
		/// </summary>
		[
		Description("Units text color."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public Color UnitsColor
		{
			get
			{
				return this.m_colorUnitsUI;
			}
		}
		#endregion

		#region --- Public events ---

		/// <summary>
		/// Occurs when the mouse pointer moves in over the series title.
		/// </summary>
		[
		Category("Chart"),
		Description("Occurs when the mouse pointer moves in over the series title.")
		]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		/// <summary>
		/// Occurs when the mouse pointer moves out over the series title.
		/// </summary>
		[
		Category("Chart"),
		Description("Occurs when the mouse pointer moves out over the series title.")
		]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
		#endregion

		/// <summary>
		/// Position of the legend box in relation to rest of the chart.
		/// </summary>
		[Description("Position of the legend box in relation to rest of the chart.")]
		public LegendBoxPosition Position
		{
			get
			{
				return this.m_position;
			}
			set
			{
				// The old position is tested. Leaving Manual, or setting Manual again, clears the
				// manual-position flag, so a later Manual position is recalculated.
				if (this.m_position == LegendBoxPosition.Manual)
				{
					this.m_bManualPositionSet = false;
				}
				this.m_position = value;
				// Flag 16 is passed with the change. The other setters shown here pass 0 or 32.
				this.OnPropertyChanged(this, this, 16U, "");
			}
		}
	}
}
