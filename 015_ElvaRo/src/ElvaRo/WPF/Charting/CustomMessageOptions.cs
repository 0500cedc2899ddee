using System;
using System.Windows.Media;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Options for rendering custom messages (colors and font size).
	/// </summary>
	[Serializable]
	[Description("Options for rendering custom messages (colors and font size).")]
	public class CustomMessageOptions : ChartNode
	{
		internal System.Windows.Media.Color _foregroundColor;
		internal System.Windows.Media.Color _backgroundColor;
		internal WpfFont m_font;
		/// <summary>
		/// Neither non-serialized field is restored on deserialization, and field initializers
		/// don't run then, so m_defaultFontKind is not FontUsage.Default afterwards.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontData;
		internal const double DefaultSize = 10;
		[NonSerialized] internal FontUsage m_defaultFontKind = FontUsage.Default;
		internal bool _SetChartMessageAsCustomMessage;
		internal MessageSeverity _customMessageSeverity;
		internal PointDoubleXY m_offset;

		/// <summary>
		/// Initializes a new instance of <see cref="CustomMessageOptions"/>. Default font is used.
		/// </summary>
		public CustomMessageOptions()
		{
			// Default text colour is opaque bright green.
			this._foregroundColor = System.Windows.Media.Color.FromArgb(255, 10, 255, 10);
			// Alpha 20 of 255 (about 8% opaque) gives a faint red tint, so the chart stays visible
			// behind the message.
			this._backgroundColor = System.Windows.Media.Color.FromArgb(20, 255, 0, 0);
			this._SetChartMessageAsCustomMessage = false;
			this._customMessageSeverity = MessageSeverity.Warning;

			// Default offset is DefaultSize (10) on both axes, that is, 10 dips from the chart's
			// top-left corner.
			m_offset = new PointDoubleXY(this, DefaultSize, DefaultSize);
			// m_defaultFontKind is already FontUsage.Default here because field initializers run before the
			// constructor body.
			CreateDefaultFont();
			UpdateInternals();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CustomMessageOptions"/>.
		/// </summary>
		/// <param name="foregroundColor">Text color.</param>
		/// <param name="backgroundColor">Background color. ARGB alpha is smaller for transparent background.</param>
		public CustomMessageOptions(System.Windows.Media.Color foregroundColor, System.Windows.Media.Color backgroundColor, WpfFont font, bool auto, MessageSeverity severity, PointDoubleXY offset)
		{
			this._foregroundColor = foregroundColor;
			this._backgroundColor = backgroundColor;
			this.m_font = font;
			this.m_fontData = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(this.m_font);
			this._SetChartMessageAsCustomMessage = auto;
			this._customMessageSeverity = severity;
			this.m_offset = offset;
			UpdateInternals();
		}

		private void CreateDefaultFont()
		{
			m_fontData = DefaultFonts.Create(m_defaultFontKind);
			m_font = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontData, this);
		}

		private void UpdateInternals()
		{
		}

		/// <summary>
		/// Text color.
		/// </summary>
		public System.Windows.Media.Color ForegroundColor {
			get
			{
				return _foregroundColor;
			}
			set {
				_foregroundColor = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Background color.
		/// </summary>
		public System.Windows.Media.Color BackgroundColor {
			get
			{
				return _backgroundColor;
			}
			set {
				_backgroundColor = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Font used for drawing.
		/// </summary>
		public WpfFont Font {
			get
			{
				return m_font;
			}
			set
			{
				m_font = value;
				// Setting null keeps the previous m_fontData.
				if (m_font != null)
				{
					m_fontData = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_font);
					m_font.SetNewParent(this);
				}
				// Font changes pass 524288 to OnPropertyChanged, where the other setters pass 0.
				OnPropertyChanged(this, this, 524288, "");
			}
		}

		/// <summary>
		/// Determines whether SetChartMessage method calls will set show the chart message as custom message.
		/// </summary>
		public bool SetChartMessageAsCustomMessage {
			get
			{
				return _SetChartMessageAsCustomMessage;
			}
			set
			{
				_SetChartMessageAsCustomMessage = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Custom message severity.
		/// </summary>
		public MessageSeverity CustomMessageSeverity 
		{
			get
			{
				return _customMessageSeverity;
			}
			set
			{
				// Unlike the other setters, this one makes no OnPropertyChanged call.
				_customMessageSeverity = value;
			}
		}


		/// <summary>
		/// Offset from top-left corner of chart in dips.
		/// </summary>
		[Description("Offset from top-left corner of chart in dips.")]
		public PointDoubleXY Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

	}
}
