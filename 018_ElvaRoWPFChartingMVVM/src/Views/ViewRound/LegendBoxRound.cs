using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Drawing = System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using Windows = System.Windows;
using Media = System.Windows.Media;
using Controls = System.Windows.Controls;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;

using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Titles;

using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

using ElvaRo;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
	// LegendBox for Round view
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxRound : LegendBoxBase
	{
		/// <summary>
		/// Defaults to BottomRight and uses the shared base callback, so a change goes through
		/// LegendBoxBase.PositionChanged.
		/// </summary>
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(LegendBoxPosition), typeof(LegendBoxRound), new PropertyMetadata(LegendBoxPosition.BottomRight, LegendBoxBase.mtxhi));

		// Category settings
		internal PolarLegendBoxCategorization m_enumCategorization;
		internal Color m_colorCategoryUI;
		[NonSerialized]
		internal ColorRD m_colorCategory;

		// Constructors and initializers
		public LegendBoxRound() : this(null)
		{
		}
		public LegendBoxRound(IChartNode owner) : base(owner)
		{
			Construct();
		}
		private void Construct()
		{
			// Sets the UI color and its render-side copy together so the two start in step.
			ChartTools.SetColorAndUpdateColorRD(ref m_colorCategoryUI, DefaultColors.LegendBoxCategory, ref m_colorCategory);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// Event raising
		internal void RaiseSeriesTitleDeviceMoveOverOnOff(bool currentMoveOverTitle, HighlightingItemBase series)
		{
			// True raises the On event and false raises the Off event. Event args are only built
			// when a handler is attached.
			if (currentMoveOverTitle)
			{
				if (SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
					e.Series = series;

					SeriesTitleMouseMoveOverOn(this, e);
				}
			}
			else
			{
				if (SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
					e.Series = series;

					SeriesTitleMouseMoveOverOff(this, e);
				}
			}
		}
		[Category("Chart"),
		Description("Occurs when the mouse pointer moves in over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(Object sender, SeriesTitleDeviceMovedEventArgs e);
		[Category("Chart"),
		Description("Occurs when the mouse pointer moves out over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(Object sender, SeriesTitleDeviceMovedEventArgs e);


		// Miscellaneous public properties
		[Description("Gets or sets position. This is a dependency property.")]
		public LegendBoxPosition Position
		{
			get { return (LegendBoxPosition)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}


		// Miscellaneous public properties (hidden from designer)
		[Description("Series value label font."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public WpfFont ValueLabelFont
		{
			get { return m_fontValueTextRef; }
		}
		[Description("Series value label color."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Color ValueLabelColor
		{
			get { return m_colorSeriesValueUI; }
		}
		[Description("Units text font."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public WpfFont UnitsFont
		{
			get { return m_fontUnitsTextRef; }
		}
		[Description("Units text color."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Color UnitsColor
		{
			get { return m_colorUnitsUI; }
		}


		// Serialization callback
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// m_colorCategory is not serialized, so rebuild it from the serialized UI color after
			// loading.
			m_colorCategory = ChartTools.CalcColor(m_colorCategoryUI);
		}


		// Public methods
		public override string ToString()
		{
			return "";
		}
		internal override void mtyxj(LegendBoxPosition legendBoxPosition)
		{
			base.mtyxj(legendBoxPosition);
			// Set the skip flag so writing the same position back into the dependency property
			// does not run PositionChanged again and re-apply what base.SetPosition already did.
			m_bSkipDependencyPropertyChangedCallback = true;
			SetCurrentValue(PositionProperty, legendBoxPosition);
			// Cleared straight away so that later user changes to Position run the callback as
			// normal.
			m_bSkipDependencyPropertyChangedCallback = false;
		}
	}
}
