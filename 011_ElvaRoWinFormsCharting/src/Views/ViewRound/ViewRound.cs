using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
	public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
	{
		public DraggableObject Series;
	}

	/// <summary>
	/// When handlers set Cancel, it is presumably used to stop the pending change; OldValue and
	/// NewValue carry the current and requested values.
	/// </summary>
	public class BeforePropChangeEventArgs<T> : ChartEventArgs
	{
		public bool Cancel;
		public T OldValue;
		public T NewValue;

		/// <summary>
		/// Internal constructor: only this library can create these arguments, either directly or
		/// through the derived types.
		/// </summary>
		internal BeforePropChangeEventArgs()
		{
		}
	}
	public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<ElvaRo.RenderingDefinitions.PointUnitCircle> { }
	public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float> { }

	/// <summary>
	/// CancelRendering lets handlers ask that the change is not followed by a render.
	/// </summary>
	public class AfterPropChangeEventArgs<T> : ChartEventArgs
	{
		public bool CancelRendering;
		public T OldValue;
		public T NewValue;

		internal AfterPropChangeEventArgs()
		{
		}
	}

	public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<float> { }
	public class PannedRoundEventArgs : AfterPropChangeEventArgs<ElvaRo.RenderingDefinitions.PointUnitCircle> { }

	// ***********************************************************************
	//
	//
	// LegendBox
	//
	//
	// ***********************************************************************

	/// <summary>
	/// LegendBox shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxRound : LegendBoxBase
	{
		internal PolarLegendBoxCategorization m_enumCategorization;
		internal Color m_colorCategoryUI;

		[NonSerialized] internal ColorRD m_colorCategory;

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxRound() : this(null) {}
		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxRound(IChartNode owner) : base(owner)
		{
			init();
		}
		private void init()
		{
			// Sets up both the UI color and its rendering counterpart from the default legend
			// category color.
			ChartTools.cyjff(ref m_colorCategoryUI, DefaultColors.LegendBoxCategory, ref m_colorCategory);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raises either the On or the Off event, depending on bTurnOn; nothing is allocated when
		/// there are no subscribers to that event.
		/// </summary>
		internal void fireSeriesTitleMouseMoveOver(bool bTurnOn, DraggableObject series)
		{
			if (bTurnOn)
			{
				if (SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
					args.Series = series;
					SeriesTitleMouseMoveOverOn(this, args);
				}
			}
			else
			{
				if (SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleDeviceMovedEventArgs args = new SeriesTitleDeviceMovedEventArgs();
					args.Series = series;
					SeriesTitleMouseMoveOverOff(this, args);
				}
			}
		}

		#region Properties
		/// <summary>
		/// Series value label font.
		/// </summary>
		[Description("Series value label font.")]
		[Browsable(false)]
		public Font ValueLabelFont
		{
			get
			{
				return m_fontValueTextRef;
			}
		}
		/// <summary>
		/// Series value label color.
		/// </summary>
		[Description("Series value label color.")]
		[Browsable(false)]
		public Color ValueLabelColor
		{
			get
			{
				return m_colorSeriesValueUI;
			}
		}
		/// <summary>
		/// Units text font.
		/// </summary>
		[Description("Units text font.")]
		[Browsable(false)]
		public Font UnitsFont
		{
			get
			{
				return m_fontUnitsTextRef;
			}
		}
		/// <summary>
		/// Units text color.
		/// </summary>
		[Description("Units text color.")]
		[Browsable(false)]
		[DefaultValue(typeof(Color), "White")]
		public Color UnitsColor
		{
			get
			{
				return m_colorUnitsUI;
			}
		}

		/// <summary>
		/// m_colorCategory is not serialized, so it is rebuilt from the serialized UI color once
		/// deserialization has finished.
		/// </summary>
		[OnDeserialized]
		private void onDeserialized(StreamingContext context)
		{
			m_colorCategory = tcwxo.hqdsx(m_colorCategoryUI);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion

		internal override void wugeu(LegendBoxPosition value)
		{
			base.wugeu(value);
		}


		// ******** Event definitions here ****************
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


		/// <summary>
		/// Position of the legend box in relation to rest of the chart.
		/// </summary>
		[Description("Position of the legend box in relation to rest of the chart.")]
		[DefaultValue(LegendBoxPosition.BottomRight)]
		public new LegendBoxPosition Position
		{
			get { return m_position; }
			set
			{
				// Leaving Manual position clears nvjfy, which is tested against the old position
				// before the new one is assigned.
				if (m_position == LegendBoxPosition.Manual)
					nvjfy = false;
				m_position = value;
				// This notification uses code 16u rather than the general PropertyChanged value
				// used elsewhere.
				ysris(this, this, 16u, "");
			}
		}
	}
}
