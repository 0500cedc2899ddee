/*
 * Holds a 2D line's width, pattern, pattern scale, antialiasing and color as a chart node. The
 * color is kept in three forms: the WPF color, which is serialized, and a ColorRD plus its int
 * value, which SetColor rebuilds from it. Each public setter stores its value, clamping width and
 * pattern scale, and then calls OnPropertyChanged. DeepCopy and the deserialization hook write or
 * restore the cached forms directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Line drawing parameters.
	/// </summary>
	/// <version>V11.0</version>
	[Serializable]
	[Description("Line drawing parameters.")]
	public class LineStyle : ChartNode, IComparable
	{
		/// <summary>
		/// Width of line.
		/// </summary>
		[Description("Width of line.")]
		public double Width
		{
			get
			{
				return m_dWidth;
			}
			set
			{
				// Values below 1.0 are raised to 1.0, so 0.5 becomes 1.0 while 2.5 is kept.
				if (value < 1.0)
					m_dWidth = 1.0;
				else
					m_dWidth = value;

				OnPropertyChanged(this, this, 48u, "");
			}
		}
		internal double m_dWidth = 1.0;

		/// <summary>
		/// Pattern of line.
		/// </summary>
		[Description("Pattern of line.")]
		public LinePattern Pattern
		{
			get { return m_enumPattern; }
			set
			{
				m_enumPattern = value;

				OnPropertyChanged(this, this, 48u, "");
			}
		}
		internal LinePattern m_enumPattern = LinePattern.Solid;

		/// <summary>
		/// Pattern scale.
		/// </summary>
		[Description("Pattern scale.")]
		public int PatternScale
		{
			get { return m_iPatternScale; }
			set
			{
				// The value is assigned first and clamped afterwards, so 0 or -3 ends up as 1.
				m_iPatternScale = value;
				if (m_iPatternScale < 1)
					m_iPatternScale = 1;

				OnPropertyChanged(this, this, 48u, "");
			}
		}
		internal int m_iPatternScale = 1;

		/// <summary>
		/// Gets and sets anti-aliased line.
		/// </summary>
		[Description("Gets and sets anti-aliased line.")]
		public LineAntialias AntiAliasing
		{
			get { return m_enumAntiAliasing; }
			set
			{
				m_enumAntiAliasing = value;

				OnPropertyChanged(this, this, 48u, "");
			}
		}
		internal LineAntialias m_enumAntiAliasing;

		/// <summary>
		/// Line color.
		/// </summary>
		[Description("Line color.")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return m_colorUI;
			}
			set
			{
				SetColor(value);
				OnPropertyChanged(this, this, 48u, "");
			}
		}
		/// <summary>
		/// This field is not serialized; OnDeserialized rebuilds it from m_colorUI.
		/// </summary>
		[NonSerialized()]
		internal ColorRD m_color = (ColorRD)DefaultColors.SeriesForBlackBackground[0];
		internal System.Windows.Media.Color m_colorUI;


		#region Keeping up to date "cached" forms for better rendering performance

		[NonSerialized()]
		internal int m_iColorCached;
		[NonSerialized()]
		internal global::ElvaRo.RenderingDefinitions.LineJointMitering m_dashStyle;

		#endregion


		/// <summary>
		/// Empty constructor.
		/// </summary>
		public LineStyle()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor for specified chart node as parameter.
		/// </summary>
		/// <param name="owner">Owner chart node.</param>
		public LineStyle(IChartNode owner)
			: base(owner)
		{
			// Converts the default ColorRD back to a WPF color and passes it through SetColor, so
			// all three color forms start out consistent.
			SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
			InitCache();
		}

		internal void InitCache()
		{
		}

		/// <summary>
		/// Stores m_colorUI and derives m_color and m_iColorCached from it. Every color change has
		/// to go through here, or the cached forms fall out of step with Color.
		/// </summary>
		internal void SetColor(System.Windows.Media.Color color)
		{
			m_colorUI = color;

			//for performance sake: cache to RD color equivalent
			m_color = m_colorUI.ToColorRD();

			//for performance sake: cache to color
			m_iColorCached = m_color.Color;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext ctx)
		{
			// Non-serialized fields come back at their defaults after deserialization. The color
			// caches are therefore rebuilt from the serialized m_colorUI, and the dash style is
			// reset to Rounded.
			SetColor(m_colorUI);
			m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
		}

		/// <summary>
		/// Deep copies this instance.
		/// </summary>
		/// <returns>A deep copy of this instance.</returns>
		internal LineStyle DeepCopy()
		{
			// The copy is created with no owner, and its fields are assigned directly, so no
			// OnPropertyChanged fires and the setter clamps are not rerun.
			LineStyle line = new LineStyle();

			ChartTools.SetColorAndUpdateColorWPF(ref line.m_color, m_color, ref line.m_colorUI);
			line.m_iColorCached = m_iColorCached;
			line.m_enumAntiAliasing = m_enumAntiAliasing;
			line.m_dashStyle = m_dashStyle;
			line.m_enumPattern = m_enumPattern;
			line.m_dWidth = m_dWidth;
			line.m_iPatternScale = m_iPatternScale;

			return line;
		}

		public override string ToString()
		{
			return "";
		}

		public int CompareTo(LineStyle other)
		{
			// Returns 0 only when other does not compare unequal to this, and -1 otherwise. It
			// never returns 1, so it reports sameness rather than an order.
			if (this != other) return -1;
			return 0;
		}

		public int CompareTo(object obj)
		{
			// A null argument, or one that is not a LineStyle, yields -1.
			if (obj is LineStyle) return CompareTo(obj as LineStyle); else return -1;
		}
	}
}
