/*
 * Describes a chart font as WPF dependency properties for family, size in 1/96-inch units, bold
 * and italic. Each property is mirrored into a private field, and the change callbacks compare
 * against that field to skip repeat work. An accepted change recomputes the derived Height from
 * the size and the family's line spacing. UpdateOwnerFonts then rebuilds the cached shared fonts
 * on whichever chart object is the parent, and SetProperty(0) is called. The public setters also
 * raise OnPropertyChanged, Size through SizeInternal only when the value differs. Constructors
 * fill the fields and current values first and end with Construct, which guarantees a family and
 * computes line spacing and height.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using Drawing = System.Drawing;
using ElvaRo.WPF.Charting.TypeConverters;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
	[Serializable]
	[Description("WPF font. Converts WPF font to Winforms font.")]
	[TypeConverter(typeof(WpfFontTypeConverter))]
	public class WpfFont : ChartNode
	{
		public enum DeviceCap
		{
			DRIVERVERSION = 0,
			TECHNOLOGY = 2,
			HORZSIZE = 4,
			VERTSIZE = 6,
			HORZRES = 8,
			VERTRES = 10,
			BITSPIXEL = 12,
			PLANES = 14,
			NUMBRUSHES = 16,
			NUMPENS = 18,
			NUMMARKERS = 20,
			NUMFONTS = 22,
			NUMCOLORS = 24,
			PDEVICESIZE = 26,
			CURVECAPS = 28,
			LINECAPS = 30,
			POLYGONALCAPS = 32,
			TEXTCAPS = 34,
			CLIPCAPS = 36,
			RASTERCAPS = 38,
			ASPECTX = 40,
			ASPECTY = 42,
			ASPECTXY = 44,
			SHADEBLENDCAPS = 45,
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
			SIZEPALETTE = 104,
			NUMRESERVED = 106,
			COLORRES = 108,

			PHYSICALWIDTH = 110, // Physical Width in device units
			PHYSICALHEIGHT = 111, // Physical Height in device units
			PHYSICALOFFSETX = 112, // Physical Printable Area x margin
			PHYSICALOFFSETY = 113, // Physical Printable Area y margin
			SCALINGFACTORX = 114, // Scaling factor x
			SCALINGFACTORY = 115, // Scaling factor y
			VREFRESH = 116,  // Current vertical refresh rate of the display device (for displays only) in Hz
			DESKTOPVERTRES = 117, // Vertical height of entire desktop in pixels
			DESKTOPHORZRES = 118, // Horizontal width of entire desktop in pixels
			BLTALIGNMENT = 119  // Preferred blt alignment
		}

		/// <summary>
		/// Mirror of the Family property; OnFamilyChanged and EnsureFontFamily keep it in step with
		/// the property value, and line spacing and ToString read it directly.
		/// </summary>
		internal FontFamily m_ffWpfFontFamily;

		/// <summary>
		/// Size text returned by ToString; rebuilt on every size change or supplied verbatim by one
		/// constructor, and null until then, so ToString falls back to formatting m_dFontSize.
		/// </summary>
		private string m_strSizeDescriptor;

		/// <summary>Identifies the Family dependency property.</summary>
		public static readonly DependencyProperty FamilyProperty =
			DependencyProperty.Register(global::tawgm.rbqwg(48528), typeof(FontFamily), typeof(WpfFont),
				new PropertyMetadata(null, OnFamilyChanged));

		internal static void OnFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WpfFont font = (WpfFont)d;
			FontFamily family = (FontFamily)e.NewValue;
			// Skips work when the field already matches; this also stops the nested callback
			// raised by EnsureFontFamily's SetCurrentValue from repeating the update.
			if (font.m_ffWpfFontFamily == family && family != null)
				return;

			font.m_ffWpfFontFamily = family;
			// A null family would make the LineSpacing read below fail, so the default family is
			// substituted and written back to the property.
			if (font.m_ffWpfFontFamily == null)
				font.EnsureFontFamily();
			// Line spacing must be refreshed before CalculateHeight, which multiplies the size by
			// it.
			font.m_fLineSpacing = (float)font.m_ffWpfFontFamily.LineSpacing;
			font.CalculateHeight();

			UpdateOwnerFonts(font);
			font.SetProperty(0);
		}

		/// <summary>Refreshes the cached fonts of the object that owns this font.</summary>
		private static void UpdateOwnerFonts(WpfFont font)
		{
			// Only the first branch whose type test matches the parent runs. Each branch rebuilds
			// the parent's shared render fonts from its font references with ToSharedFont, and
			// some also discard cached sizes or draw data so they are not reused with the old
			// font. A parent of any other type is left untouched.
			if (font.m_Parent is Titles.TitleBase)
			{
				Titles.TitleBase title = font.m_Parent as Titles.TitleBase;
				title.m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(title.m_fontRef);
				// The cached measured size becomes (-1, -1) and the measured rectangle becomes
				// empty, so the previous measurement of the title text is not kept.
				title.rbnbf = new RenderingDefinitions.SizeFloat(-1f, -1f);
				title.m_rectTextMeasured = RenderingDefinitions.RectangleRD.Empty;
				if (title.m_Parent is SeriesXY.BarSeries)
				{
					SeriesXY.BarSeries barSeries = title.m_Parent as SeriesXY.BarSeries;
					if (barSeries.m_aValues != null)
					{
						int count = barSeries.m_aValues.Length;
						// When the title belongs to a bar series, every value's rbkue rectangle is
						// reset to empty as well.
						for (int i = 0; i < count; i++)
							barSeries.m_aValues[i].rbkue = RenderingDefinitions.RectangleRD.Empty;
					}
				}
				else if (title is Titles.ChartTitle)
				{
					Titles.ChartTitle chartTitle = title as Titles.ChartTitle;
					// A chart title whose parent is the chart clears that chart's rbiyg.
					if (chartTitle.m_Parent is LightningChart)
						(chartTitle.m_Parent as LightningChart).rbiyg = null;
				}
			}
			else if (font.m_Parent is Axes.AxisBase)
			{
				Axes.AxisBase axis = font.m_Parent as Axes.AxisBase;
				axis.m_labelsFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(axis.m_labelsFontRef);
				// -1 resets the cached maximum value-label size.
				axis.m_fValueLabelMaxSize = -1f;
			}
			else if (font.m_Parent is Axes.AxisPolarBase)
			{
				Axes.AxisPolarBase polarAxis = font.m_Parent as Axes.AxisPolarBase;
				polarAxis.m_labelsFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(polarAxis.m_labelsFontRef);
				if (polarAxis.m_Parent is Views.ViewPolar.ViewPolar)
				{
					Views.ViewPolar.ViewPolar view = polarAxis.m_Parent as Views.ViewPolar.ViewPolar;
					// A polar view discards axis, legend icon, series and view draw data so all of
					// it is rebuilt with the new label font.
					view.FreeAxesDrawData();
					view.FreeAllLegendBoxIconData();
					view.FreeAllSeriesDrawData(false);
					view.FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				}
			}
			else if (font.m_Parent is Annotations.AnnotationTextStyle)
			{
				Annotations.AnnotationTextStyle textStyle = font.m_Parent as Annotations.AnnotationTextStyle;
				textStyle.m_font = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(textStyle.FontInternal);
				if (textStyle.m_Parent is Annotations.AnnotationBase)
					(textStyle.m_Parent as Annotations.AnnotationBase).FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
			}
			else if (font.m_Parent is Views.LegendBoxBase)
			{
				Views.LegendBoxBase legend = font.m_Parent as Views.LegendBoxBase;
				// All three legend text fonts are rebuilt whichever one changed, followed by the
				// category font of the specific legend kind.
				legend.m_fontSeriesTitle = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legend.m_fontSeriesTitleRef);
				legend.m_fontUnitsText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legend.m_fontUnitsTextRef);
				legend.m_fontValueText = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legend.m_fontValueTextRef);
				if (font.m_Parent is Views.ViewXY.LegendBoxXY)
				{
					Views.ViewXY.LegendBoxXY legendXY = font.m_Parent as Views.ViewXY.LegendBoxXY;
					legendXY.m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendXY.m_fontCategoryRef);
				}
				else if (font.m_Parent is Views.View3D.LegendBox3D)
				{
					Views.View3D.LegendBox3D legend3D = font.m_Parent as Views.View3D.LegendBox3D;
					legend3D.m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legend3D.m_fontCategoryRef);
				}
				else if (font.m_Parent is Views.ViewPolar.LegendBoxPolar)
				{
					Views.ViewPolar.LegendBoxPolar legendPolar = font.m_Parent as Views.ViewPolar.LegendBoxPolar;
					legendPolar.rblru = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendPolar.m_fontCategoryRef);
				}
				// The owning view then drops its legend box icon data.
				if (legend.m_Parent is Views.ViewBase)
					(legend.m_Parent as Views.ViewBase).FreeAllLegendBoxIconData();
			}
			else if (font.m_Parent is DataCursor.ResultTable)
			{
				// Both the title and the data row render fonts are rebuilt.
				DataCursor.ResultTable resultTable = font.m_Parent as DataCursor.ResultTable;
				resultTable.m_titleRenderFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(resultTable.m_titleFont);
				resultTable.m_dataRowRenderFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(resultTable.m_dataRowFont);
			}
			else if (font.m_Parent is DataCursor.DataCursor)
			{
				DataCursor.DataCursor dataCursor = font.m_Parent as DataCursor.DataCursor;
				dataCursor.m_labelFontRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(dataCursor.m_labelFont);
			}
			else if (font.m_Parent is CustomMessageOptions)
			{
				(font.m_Parent as CustomMessageOptions).m_fontData = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font);
			}
		}

		[Description("Gets or sets font family. This is a dependency property.")]
		[TypeConverter(typeof(FontFamilyConverter))]
		public FontFamily Family
		{
			get { return (FontFamily)GetValue(FamilyProperty); }
			set
			{
				SetValue(FamilyProperty, value);
				// Raised after SetValue so listeners see the updated font; it runs even when the
				// value was unchanged and no callback fired.
				OnPropertyChanged(this, this, 65536u, "");
			}
		}

		/// <summary>Font size in 1/96 inch. (1 dip/pixel = 1/96 inch)</summary>
		[Description("Gets or sets font size in inch/96 units (DIP). This is a dependency property.")]
		public double Size
		{
			get { return (double)GetValue(SizeProperty); }
			set
			{
				// SizeInternal runs first and already updates the field, height, owners and
				// current value, so the SetValue that follows reaches OnSizeChanged with an equal
				// field and returns early.
				SizeInternal = value;
				SetValue(SizeProperty, value);
			}
		}

		/// <summary>
		/// Starts at 12 to match the Size property's default metadata, so a fresh font agrees with
		/// the property without a callback.
		/// </summary>
		private double m_dFontSize = 12;

		/// <summary>Identifies the Size dependency property.</summary>
		public static readonly DependencyProperty SizeProperty =
		  DependencyProperty.Register(global::tawgm.rbqwg(48543), typeof(double), typeof(WpfFont),
			new PropertyMetadata(12.0d, OnSizeChanged));
		/// <summary>
		/// Handles size changes arriving through the property system, such as bindings, rather than
		/// through SizeInternal; it updates the same state but raises no OnPropertyChanged.
		/// </summary>
		internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WpfFont font = (WpfFont)d;
			double fontSize = (double)e.NewValue;
			if (font.m_dFontSize == fontSize)
				return;
			font.m_dFontSize = fontSize;
			font.CalculateHeight();
			font.m_strSizeDescriptor = fontSize.ToString(global::tawgm.rbqwg(48726));

			UpdateOwnerFonts(font);

			font.SetProperty(0);
		}

		/// <summary>Font size setter for normal users, when DependencyProperty Size is not To/from-Binded.</summary>
		internal double SizeInternal
		{
			get { return m_dFontSize; }
			set
			{
				// Equal values return at once, so repeated assignments raise nothing.
				if (value == m_dFontSize)
					return;
				m_dFontSize = value;
				m_strSizeDescriptor = m_dFontSize.ToString(global::tawgm.rbqwg(48695));
				CalculateHeight();

				// The field is updated before SetCurrentValue, so the OnSizeChanged callback it
				// triggers finds an equal field and does nothing; SetCurrentValue also leaves an
				// existing binding in place.
				this.SetCurrentValue(SizeProperty, value);

				UpdateOwnerFonts(this);
				OnPropertyChanged(this, this, 65536u, "");
			}
		}


		/// <summary>Gets or sets bold.</summary>
		[Description("Gets or sets bold. This is a dependency property.")]
		public bool Bold
		{
			get { return (bool)GetValue(BoldProperty); }
			set { SetValue(BoldProperty, value); OnPropertyChanged(this, this, 65536u, ""); }
		}

		/// <summary>
		/// Defaults to false like the Bold property metadata; OnBoldChanged compares against it.
		/// </summary>
		internal bool m_bBold = false;

		/// <summary>Identifies the Bold dependency property.</summary>
		public static readonly DependencyProperty BoldProperty =
		  DependencyProperty.Register(global::tawgm.rbqwg(48516), typeof(bool), typeof(WpfFont),
			new PropertyMetadata(false, OnBoldChanged));
		internal static void OnBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WpfFont font = (WpfFont)d;
			bool bold = (bool)e.NewValue;
			if (font.m_bBold == bold)
				return;
			font.m_bBold = bold;
			font.CalculateHeight();
			UpdateOwnerFonts(font);
			font.SetProperty(0);
		}

		/// <summary>Gets or sets italic.</summary>
		[Description("Gets or sets italic. This is a dependency property.")]
		public bool Italic
		{
			get { return (bool)GetValue(ItalicProperty); }
			set { SetValue(ItalicProperty, value); OnPropertyChanged(this, this, 65536u, ""); }
		}

		/// <summary>
		/// Defaults to false like the Italic property metadata; OnItalicChanged compares against
		/// it.
		/// </summary>
		internal bool m_bItalic = false;

		/// <summary>Identifies the Italic dependency property.</summary>
		public static readonly DependencyProperty ItalicProperty =
		  DependencyProperty.Register(global::tawgm.rbqwg(48513), typeof(bool), typeof(WpfFont),
			new PropertyMetadata(false, OnItalicChanged));
		internal static void OnItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WpfFont font = (WpfFont)d;
			bool italic = (bool)e.NewValue;
			if (font.m_bItalic == italic)
				return;
			font.m_bItalic = italic;
			font.CalculateHeight();
			UpdateOwnerFonts(font);
			font.SetProperty(0);
		}

		/// <summary>Identifies the HeightProperty dependency property.</summary>
		public static readonly DependencyProperty HeightProperty =
		  DependencyProperty.Register(global::tawgm.rbqwg(48520), typeof(double), typeof(WpfFont),
			new PropertyMetadata(24.0d, OnHeightChanged));
		/// <summary>
		/// Keeps Height equal to HeightPixels, so any other value written to it is replaced,
		/// including the unscaled value from CalculateHeight. The replacement fires this callback
		/// again, which then finds a match and stops. Example: size 12 with line spacing 1.2 gives
		/// 14 from CalculateHeight; with a DPI factor of 1.25, HeightPixels is 17, so Height
		/// becomes 17.
		/// </summary>
		internal static void OnHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WpfFont font = d as WpfFont;
			if (e.Property == HeightProperty && (double)e.NewValue != font.HeightPixels)
				font.SetCurrentValue(HeightProperty, (double)font.HeightPixels);
		}

		/// <summary>Font height in pixels, scaled by the vertical DPI factor.</summary>
		internal int HeightPixels
		{
			// Rounds size times line spacing to a whole number, scales it by the vertical DPI
			// factor, then truncates; with a factor of 1 the result equals the rounded value.
			get { return (int)(ScaleByLineSpacing((float)m_dFontSize) * DpiHelper.DpiYFactor); }
		}

		/// <summary>
		/// Assigned by the System.Drawing family constructor from its Italic flag; Normal
		/// otherwise.
		/// </summary>
		internal System.Windows.FontStyle m_fontStyle = System.Windows.FontStyles.Normal;

		private static System.Collections.Generic.Dictionary<string, Drawing.Font> m_fontCache = new System.Collections.Generic.Dictionary<string, System.Drawing.Font>();

		/// <summary>Line spacing of the font family in em units.</summary>
		[NonSerialized]
		private float m_fLineSpacing = 1;

		/// <summary>Creates WPF font with default properties.</summary>
		public WpfFont() : base()
		{
			Construct();
		}

		/// <summary>Creates WPF font of a particular font size.</summary>
		/// <param name="size">Font size in 1/96 inch.</param>
		public WpfFont(double size) : base()
		{
			// SizeInternal runs while line spacing is still 1, so Construct must follow to
			// recompute the height with the family's real line spacing.
			SizeInternal = size;
			SetCurrentValue(SizeProperty, size);
			Construct();
		}
		/// <summary>Creates WPF font of a particular font family and size.</summary>
		/// <param name="family">Font family as a string.</param>
		/// <param name="size">Font size in 1/96 inch.</param>
		public WpfFont(string family, double size)
		{
			m_ffWpfFontFamily = new FontFamily(family);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			SizeInternal = size;
			Construct();
		}

		public WpfFont(string family, double size, string strSize, bool bold, bool italics)
		{
			m_ffWpfFontFamily = new FontFamily(family);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			SizeInternal = size;
			// Overwrites the descriptor SizeInternal just built, so ToString shows the caller's
			// text instead of the formatted size.
			m_strSizeDescriptor = strSize;
			// Fields are set before SetCurrentValue so the Bold and Italic callbacks find them
			// equal and skip their work.
			m_bBold = bold;
			m_bItalic = italics;
			SetCurrentValue(BoldProperty, m_bBold);
			SetCurrentValue(ItalicProperty, m_bItalic);

			Construct();

			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
		}

		public WpfFont(string family, double size, bool bold, bool italics)
		{
			m_ffWpfFontFamily = new FontFamily(family);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			SizeInternal = size;
			m_strSizeDescriptor = size.ToString(global::tawgm.rbqwg(48611));
			m_bBold = bold;
			m_bItalic = italics;
			SetCurrentValue(BoldProperty, m_bBold);
			SetCurrentValue(ItalicProperty, m_bItalic);

			Construct();

			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
		}

		/// <summary>Creates WPF font of a particular font family.</summary>
		public WpfFont(string fontFamily)
		{
			m_ffWpfFontFamily = new FontFamily(fontFamily);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			Construct();
		}

		/// <summary>Creates WPF font from the parameters of the standard .net Winforms Font constructor.</summary>
		/// <param name="family">Winforms font family.</param>
		/// <param name="emSize">Winforms Emsize in 1/72 inch units.</param>
		public WpfFont(System.Drawing.FontFamily family, double emSize, System.Drawing.FontStyle fontStyle)
		{
			m_ffWpfFontFamily = new FontFamily(family.Name);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			// Converts points to 1/96-inch units, for example 9 × 96 / 72 = 12.
			SizeInternal = emSize * (96f / 72f);
			m_bBold = fontStyle.HasFlag(System.Drawing.FontStyle.Bold);
			m_bItalic = fontStyle.HasFlag(System.Drawing.FontStyle.Italic);
			SetCurrentValue(BoldProperty, m_bBold);
			SetCurrentValue(ItalicProperty, m_bItalic);
			m_fontStyle = (m_bItalic) ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
			Construct();
		}

		/// <summary>Creates a WPF font based on standard .net Winforms font.</summary>
		public WpfFont(System.Drawing.Font font)
		{
			m_ffWpfFontFamily = new FontFamily(font.FontFamily.Name);
			SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			// font.Size is taken as points and converted the same way, for example 7.5 × 96 / 72 =
			// 10.
			SizeInternal = font.Size * (double)(96f / 72f);
			m_bBold = font.Bold;
			m_bItalic = font.Italic;
			SetCurrentValue(BoldProperty, m_bBold);
			SetCurrentValue(ItalicProperty, m_bItalic);
			Construct();
		}

		/// <summary>Creates a WpfFont.</summary>
		/// <param name="owner">IChartNode The creator (owner) of this font.</param>
		public WpfFont(IChartNode owner)
			: base(owner)
		{
			Construct();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void EnsureFontFamily()
		{
			if (m_ffWpfFontFamily == null)
			{
				// The field is assigned before SetCurrentValue, so the OnFamilyChanged call it
				// raises sees a matching non-null family and returns early.
				m_ffWpfFontFamily = new FontFamily(global::tawgm.rbqwg(48621));
				SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
			}
		}
		/// <summary>
		/// Order matters here: a family must exist before its LineSpacing is read, and line spacing
		/// must be set before CalculateHeight uses it.
		/// </summary>
		protected virtual void Construct()
		{
			EnsureFontFamily();

			m_fLineSpacing = (float)m_ffWpfFontFamily.LineSpacing;

			CalculateHeight();
		}

		/// <summary>Calculates the Height property.</summary>
		internal void CalculateHeight()
		{
			// Writes the size scaled by line spacing without DPI; OnHeightChanged then replaces it
			// with HeightPixels.
			float height = (float)m_dFontSize;
			float pointHeight = ScaleByLineSpacing(height);
			SetCurrentValue(HeightProperty, (double)pointHeight);
		}

		private float ScaleByLineSpacing(float value)
		{
			// Adds 0.5 and truncates, which rounds positive values to the nearest whole number: 12
			// × 1.2 = 14.4, plus 0.5 gives 14.9, which becomes 14, returned as a float.
			return (int)(value * m_fLineSpacing + 0.5f);
		}
		public override string ToString()
		{
			// Uses the stored size text when present, otherwise formats m_dFontSize; either way it
			// follows the family name and a separator string.
			if (m_strSizeDescriptor != null)
				return m_ffWpfFontFamily.ToString() + global::tawgm.rbqwg(48619) + m_strSizeDescriptor;
			else
				return m_ffWpfFontFamily.ToString() + global::tawgm.rbqwg(48619) + m_dFontSize.ToString(global::tawgm.rbqwg(48534));
		}


		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning obtains its new instance here; it starts with default values
			// before properties are copied.
			return new WpfFont();
		}
	}

}
