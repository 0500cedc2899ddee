/*
 * Defines a legend-box item title whose Font, Color and Text dependency properties are mirrored
 * into internal fields and into a BorderedFilledTitle renderer that it owns. Each property-changed
 * callback updates those fields, passes the new value on to the renderer, and invalidates the
 * chart. The text and font callbacks also clear the cached text measurement. Construct creates the
 * font before the renderer, because the renderer copies the font. Only the text, the UI colour and
 * the WpfFont fields are serialized, and OnDeserialized rebuilds the rest; ClonePrivates copies
 * renderer state from a source instance during a Freezable clone.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Titles
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox item title.")]
	public class LegendBoxItemTitle : ChartNode
	{
		public static readonly DependencyProperty FontProperty = DependencyProperty.Register("Font", typeof(WpfFont), typeof(LegendBoxItemTitle), new PropertyMetadata(null, FontChanged));

		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(LegendBoxItemTitle), new PropertyMetadata(Colors.White, ColorChanged));

		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LegendBoxItemTitle), new PropertyMetadata("Title", TextChanged));

		/// <summary>
		/// Backing copy of Text. TextChanged compares against it, so assigning an equal string does
		/// no work.
		/// </summary>
		internal string m_strTitleText = "Title";

		/// <summary>
		/// Renderer-side colour. It is not serialized and is derived again from m_colorUI in
		/// OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;

		internal Color m_colorUI;

		[NonSerialized]
		internal BorderedFilledTitle m_borderedFilledTitle;

		[NonSerialized]
		internal SharedFont m_font;

		/// <summary>
		/// Platform font exposed through Font. It is serialized and, after deserialization,
		/// converted back into m_font.
		/// </summary>
		internal WpfFont m_fontRef;

		/// <summary>
		/// Cached text measurement. It is emptied on text or font changes and after
		/// deserialization, so the text is measured again.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rectTextMeasured = RectangleRD.Empty;

		[Description("Gets or sets title font. This is a dependency property.")]
		public WpfFont Font
		{
			get
			{
				return (WpfFont)GetValue(FontProperty);
			}
			set
			{
				SetValue(FontProperty, value);
			}
		}

		[Description("Gets or sets color. This is a dependency property..")]
		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}

		[Description("Gets or sets title text. This is a dependency property.")]
		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		public LegendBoxItemTitle()
			: this(null)
		{
		}

		public LegendBoxItemTitle(IChartNode owner)
			: base(owner)
		{
			Construct();
		}

		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose releases the owned font and renderer. The references are
			// cleared in both cases.
			if (disposing)
			{
				if (m_fontRef != null)
				{
					m_fontRef.Dispose();
				}
				if (m_borderedFilledTitle != null)
				{
					m_borderedFilledTitle.Dispose();
				}
			}
			m_fontRef = null;
			m_font = null;
			m_borderedFilledTitle = null;
			base.Dispose(disposing);
		}

		protected virtual void Construct()
		{
			// The font must exist first, because CreateBorderedFilledTitle converts m_font for the
			// renderer.
			CreateFont();
			m_colorUI = m_color.ToPlatColor();
			CreateBorderedFilledTitle();
			// The renderer already exists at this point. ColorChanged compares against m_colorUI,
			// which is set above, so this only brings the property in line with the fields.
			SetCurrentValue(ColorProperty, m_colorUI);
		}

		/// <summary>
		/// Builds the renderer from the text, font and colour; Construct and OnDeserialized call it.
		/// </summary>
		private void CreateBorderedFilledTitle()
		{
			m_borderedFilledTitle = new BorderedFilledTitle(this);
			m_borderedFilledTitle.m_strTitleText = m_strTitleText;
			m_borderedFilledTitle.m_font = m_font;
			// Any earlier platform font held by the renderer is disposed before it is replaced.
			if (m_borderedFilledTitle.m_fontRef != null)
			{
				m_borderedFilledTitle.m_fontRef.Dispose();
			}
			m_borderedFilledTitle.m_fontRef = m_font.ToPlatFont(m_borderedFilledTitle);
			ChartTools.SetColorRD(ref m_borderedFilledTitle.m_color, m_color, ref m_borderedFilledTitle.m_colorUI);
		}

		protected virtual void CreateFont()
		{
			m_font = DefaultFonts.Create(FontUsage.LegendBoxItemTitle);
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
			}
			m_fontRef = m_font.ToPlatFont(this);
			// FontChanged finds this same non-null font already in m_fontRef and returns at once.
			// That matters because the renderer has not been created yet during Construct.
			SetCurrentValue(FontProperty, m_fontRef);
		}

		private void SetColor(Color color)
		{
			m_colorUI = color;
			// Keeps the renderer colour m_color derived from the UI colour.
			m_color = m_colorUI.ToColorRD();
		}

		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool flag = base.SetSubNodeOwners(ownerNode);
			// A null shared font means Construct has not run. It runs here, and the owner change
			// is then reported as true.
			if (m_font == null)
			{
				Construct();
				flag = true;
			}
			if (m_fontRef != null)
			{
				flag |= m_fontRef.SetSubNodeOwners(this);
			}
			return flag;
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// m_colorUI is serialized but m_color is not, so SetColor derives m_color from it.
			SetColor(m_colorUI);
			m_font = m_fontRef.ToSharedFont();
			CreateBorderedFilledTitle();
			m_rectTextMeasured = RectangleRD.Empty;
		}

		internal static void FontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle legendBoxItemTitle = (LegendBoxItemTitle)(object)d;
			WpfFont wpfFont = (WpfFont)e.NewValue;
			// Setting the same non-null font again does nothing. A different font replaces the
			// renderer's platform font, disposing the old one first.
			if (legendBoxItemTitle.m_fontRef == wpfFont && wpfFont != null)
			{
				return;
			}
			legendBoxItemTitle.m_fontRef = wpfFont;
			legendBoxItemTitle.m_font = legendBoxItemTitle.m_fontRef.ToSharedFont();
			if (legendBoxItemTitle.m_borderedFilledTitle.m_fontRef != null)
			{
				legendBoxItemTitle.m_borderedFilledTitle.m_fontRef.Dispose();
			}
			legendBoxItemTitle.m_borderedFilledTitle.m_font = legendBoxItemTitle.m_font;
			legendBoxItemTitle.m_borderedFilledTitle.m_fontRef = legendBoxItemTitle.m_font.ToPlatFont(legendBoxItemTitle.m_borderedFilledTitle);
			legendBoxItemTitle.m_rectTextMeasured = RectangleRD.Empty;
			legendBoxItemTitle.InvalidateChart(65536u, null);
		}

		internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle legendBoxItemTitle = (LegendBoxItemTitle)(object)d;
			Color color = (Color)e.NewValue;
			// Unlike the text and font callbacks, this leaves the measurement cache alone and
			// passes 0 to InvalidateChart.
			if (legendBoxItemTitle.m_colorUI != color)
			{
				legendBoxItemTitle.SetColor(color);
				legendBoxItemTitle.m_borderedFilledTitle.m_color = legendBoxItemTitle.m_color;
				legendBoxItemTitle.InvalidateChart(0u, null);
			}
		}

		internal static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxItemTitle legendBoxItemTitle = (LegendBoxItemTitle)(object)d;
			string text = (string)e.NewValue;
			if (!(legendBoxItemTitle.m_strTitleText == text))
			{
				legendBoxItemTitle.m_strTitleText = text;
				legendBoxItemTitle.m_borderedFilledTitle.m_strTitleText = legendBoxItemTitle.m_strTitleText;
				legendBoxItemTitle.m_rectTextMeasured = RectangleRD.Empty;
				// This flag value differs from the ones the font and colour callbacks pass.
				legendBoxItemTitle.InvalidateChart(65552u, null);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			// A clone starts from a fresh instance whose constructor has already built a renderer,
			// which ClonePrivates then overwrites.
			return new LegendBoxItemTitle();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			LegendBoxItemTitle legendBoxItemTitle = sourceFreezable as LegendBoxItemTitle;
			// Copies the source renderer's text, font and colour, plus the cached measurement, so
			// the clone does not need to measure the text again.
			BorderedFilledTitle sourceTitle = legendBoxItemTitle.m_borderedFilledTitle;
			m_borderedFilledTitle.m_strTitleText = sourceTitle.m_strTitleText;
			m_borderedFilledTitle.m_font = sourceTitle.m_font;
			if (m_borderedFilledTitle.m_fontRef != null)
			{
				m_borderedFilledTitle.m_fontRef.Dispose();
			}
			m_borderedFilledTitle.m_fontRef = sourceTitle.m_font.ToPlatFont(m_borderedFilledTitle);
			ChartTools.SetColorRD(ref m_borderedFilledTitle.m_color, sourceTitle.m_color, ref m_borderedFilledTitle.m_colorUI);
			m_rectTextMeasured = legendBoxItemTitle.m_rectTextMeasured;
		}
	}
}
