/*
 * A base class for items drawn in round views: visibility, clipping, cursor tracking and a
 * value-range palette are WPF dependency properties, and each change callback copies the value
 * into a plain internal field. Every constructor builds a hidden title with a drop shadow, a
 * default palette owned by the item, and a legend-box object used for mouse interaction. Because
 * the legend-box object is not serialized, it is recreated after deserialization. Replacing the
 * palette disposes the old one and invalidates the chart. Rendering hooks such as RebuildDrawData
 * and GetMinMaxFromAngleRange are empty defaults that subclasses override.
 */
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
using System.Xml.Serialization;
using System.Runtime.Serialization;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Titles;

using ElvaRo.WPF.BindableCharting.Views.ViewXY;

using ElvaRo;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.BindableCharting.Views.ViewRound
{
	// Base class for items in the ViewRound system
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for items used in ViewRound.")]
	public class RoundItemBase : HighlightingItemBase, ILegendBoxObjectContainer
	{
		// Dependency properties
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, VisibleChanged));
		/// <summary>
		/// ClipInsideGraph is stored inverted: its callback writes !value into m_bDrawOutside, so
		/// the default true matches m_bDrawOutside's initial false.
		/// </summary>
		public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register("ClipInsideGraph", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, ClipInsideGraphChanged));
		/// <summary>
		/// Unlike the other properties here, this one's change callback lives in
		/// UserInteractiveObject.
		/// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty = DependencyProperty.Register("CursorTrackEnabled", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, UserInteractiveObject.CursorTrackEnabledChanged));
		/// <summary>
		/// The registered default is null, but every constructor replaces it with a palette through
		/// CreateValueRangePalette.
		/// </summary>
		public static readonly DependencyProperty ValueRangePaletteProperty = DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(RoundItemBase), new PropertyMetadata(null, ValueRangePaletteChanged));


		// Miscellaneous properties
		internal bool m_bIncludeInAutoFit = true;
		internal bool m_bDrawOutside = false;
		internal int m_iAssignPolarAxisIndex = 0;
		internal Titles.RoundSeriesTitle m_title = null;
		internal ValueRangePalette m_palette = null;
		// For blanking circle in the center
		internal CenterClipping m_centerClipping = CenterClipping.None;


		// Legend box settings
		internal bool m_bShowInLegendBox = true;
		internal string m_strUnitsText = "Units";
		internal string m_strLegendBoxValuesFormat = "0.0";


		// Miscellaneous data structures / working data 
		[NonSerialized]
		internal LegendBoxObject m_lbMouseObject = null;
		/// <summary>
		/// In this class m_axisPolar is assigned only by the constructor that takes an axis; it is
		/// NonSerialized, and OnDeserialized does not restore it.
		/// </summary>
		[NonSerialized]
		internal Axes.AxisPolar m_axisPolar = null;
		[NonSerialized]
		internal bool m_bIsDrawDataDirty = true;
		[NonSerialized]
		internal PointFloat m_titleLocation;


		// Construction and disposal
		public RoundItemBase()
		{
			Construct();
		}
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner) : base(owner)
		{
			Construct();
		}
		[Description("Constructor.")]
		public RoundItemBase(ViewRoundBase owner, Axes.AxisPolar axis) : base(owner)
		{
			// Assigned before Construct so that the axis is already in place while the title, the
			// palette and the legend-box object are created.
			m_axisPolar = axis;
			Construct();
		}
		private void Construct()
		{
			// Initialize sub-items
			CreateTitle();
			CreateValueRangePalette();

			// Miscellaneous
			Initialize();
		}

		private void CreateValueRangePalette()
		{
			m_palette = new ValueRangePalette();
			m_palette.SetSubNodeOwners(this);
			// Mirrors the field into the dependency property. The change callback fires (null to
			// new palette) but returns early, because m_palette already holds this palette, so
			// nothing is disposed and the chart is not invalidated.
			SetCurrentValue(ValueRangePaletteProperty, m_palette);
		}

		internal void SetTitle(RoundSeriesTitle value)
		{
			ChartNode.SetMember(ref m_title, value, this, null);
		}

		private void CreateTitle()
		{
			m_title = new RoundSeriesTitle(this, FontUsage.SeriesBaseRoundTitle);
			m_title.m_bVisible = false;
			m_title.m_strTitleText = "Polar item title";
			m_title.m_dAngle = 0d;

			// Red text, with a drop shadow of black at alpha 200 offset by (1, 1); SetColorRD
			// fills the rendering color first and derives the UI color from it.
			ChartTools.SetColor(ref m_title.m_colorUI, Media.Colors.Red, ref m_title.m_color);
			ChartTools.SetColorRD(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;

			// The fields above were written directly; here each one is copied into its dependency
			// property so that GetValue returns the same defaults.
			m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorUI);

			m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
		}

		// Miscellaneous initializer common to all constructors
		private void Initialize()
		{
			m_lbMouseObject = new LegendBoxObject(this);
			// Field initializers do not run on deserialization, so the dirty flag is set again
			// here, and the NonSerialized legend-box object is recreated.
			m_bIsDrawDataDirty = true;
		}

		// Internal virtual functions common to renderers
		internal virtual void RebuildDrawData(double ignored = 0)
		{
		}
		internal virtual void FreeDrawData(bool engineChanged = false)
		{
		}
		internal virtual bool IsTitleShownInLegendBox(out string title)
		{
			// By default there is no title for the legend box; subclasses override this to supply
			// one.
			title = "";

			return false;
		}
		private void SetValueRangePalette(ValueRangePalette value)
		{
			// A replaced palette is disposed, but passing the same instance again keeps it.
			if ((m_palette != null) && (m_palette != value))
			{
				m_palette.Dispose();
			}

			m_palette = value;
			if (m_palette != null)
			{
				m_palette.SetSubNodeOwners(this);
			}
			else
			{
				// A null value is never kept: a fresh default palette takes its place. Its
				// SetCurrentValue re-enters the callback, which exits because m_palette already
				// matches.
				CreateValueRangePalette();
			}

			m_palette.UpdateSortedScaledPalette();
		}
		public virtual bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			// By default this reports failure and returns the widest possible range as out values.
			minAmplitude = double.MinValue;
			maxAmplitude = double.MaxValue;

			return false;
		}


		// Miscellaneous functions that are specific to this class
		internal bool SetDrawOutside(bool value)
		{
			// Returns true only on an actual change, and only then marks the draw data dirty. For
			// example, setting false when the field is already false returns false and leaves the
			// dirty flag alone.
			if (m_bDrawOutside != value)
			{
				m_bDrawOutside = value;
				m_bIsDrawDataDirty = true;

				return true;
			}
			else
			{
				return false;
			}
		}
		internal virtual void FreeLegendBoxIconData()
		{
		}


		// Implement IDisposable
		protected override void Dispose(bool disposing)
		{
			// The legend-box object is disposed only on explicit disposal, but the reference is
			// cleared in both cases, so the implicit conversion returns null afterwards.
			if (disposing && (m_lbMouseObject != null))
			{
				m_lbMouseObject.Dispose();
			}
			m_lbMouseObject = null;

			base.Dispose(disposing);
		}

		// Serialization callback
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			Initialize();
		}

		// Callback methods for DependencyProperty -members
		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RoundItemBase)d).m_bVisible = (Boolean)e.NewValue;
		}
		internal static void ClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RoundItemBase)d).SetDrawOutside(!(Boolean)e.NewValue);
		}
		internal static void ValueRangePaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A set to the same instance is ignored.
			if (e.NewValue == e.OldValue)
			{
				return;
			}

			RoundItemBase item = (RoundItemBase)d;
			ValueRangePalette pal = (ValueRangePalette)e.NewValue;

			// Exits when the field was already updated, as when CreateValueRangePalette assigns
			// m_palette before calling SetCurrentValue. A null palette always continues, so that
			// SetValueRangePalette can replace it.
			if (item.m_palette == pal && pal != null)
			{
				return;
			}

			item.SetValueRangePalette(pal);
			item.InvalidateChart(SeriesPolar.RegenFlags.DrawData); // palette colours: the item's draw data is rebuilt
		}


		// Implement ILegendBoxObjectContainer
		public static implicit operator LegendBoxObject(RoundItemBase s)
		{
			// Yields the same legend-box object that GetLegendBoxObject returns.
			return s.m_lbMouseObject;
		}
		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return m_lbMouseObject;
		}


		// Public properties
		[Description("Gets or sets visible status. This is a dependency property."), DefaultValue(true)]
		public Boolean Visible
		{
			get { return (Boolean)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}
		[Description("Defines if draw this outside the main chart circle."), DefaultValue(true)]
		public Boolean ClipInsideGraph
		{
			get { return (Boolean)GetValue(ClipInsideGraphProperty); }
			set { SetValue(ClipInsideGraphProperty, value); }
		}
		[Description("Gets or sets if cursor tracking is enabled. This is a dependency property."), DefaultValue(true)]
		public Boolean CursorTrackEnabled
		{
			get { return (Boolean)GetValue(CursorTrackEnabledProperty); }
			set { SetValue(CursorTrackEnabledProperty, value); }
		}
		[Description("Gets or sets color palette for value information. This is a dependency property.")]
		public ValueRangePalette ValueRangePalette
		{
			get { return (ValueRangePalette)GetValue(ValueRangePaletteProperty); }
			set { SetValue(ValueRangePaletteProperty, value); }
		}
	}
}
