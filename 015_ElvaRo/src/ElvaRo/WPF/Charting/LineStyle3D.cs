/*
 * Holds line settings for 3D views in two chart node classes. LineStyle3D mirrors LineStyle's
 * width, pattern, pattern scale, antialiasing and cached color forms, adds a LineOptimization
 * setting, and converts implicitly into a LineStyle. LineStyle3DZoomBox keeps only pattern,
 * pattern scale, antialiasing and color, defaults to the zoom-rectangle color, and its setters
 * raise no property-change notification. In both classes the WPF color is the serialized form, and
 * SetColor or the deserialization hook derives the ColorRD and int caches from it.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Line drawing parameters.
	/// </summary>
	/// <version>V11.0</version>
	[Serializable]
	[Description("Line drawing parameters.")]
	public class LineStyle3D : ChartNode
	{
		/// <summary>
		/// Line width.
		/// </summary>
		[Description("Line width.")]
		public double Width
		{
			get
			{
				return m_dWidth;
			}
			set
			{
				// Unlike in LineStyle, the floor here is 0.0: -2 becomes 0, and 0.5 stays 0.5.
				if (value < 0.0)
					m_dWidth = 0.0;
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
		[NonSerialized()]
		internal ColorRD m_color = DefaultColors.SeriesForBlackBackground[0].ToColorRD();
		internal System.Windows.Media.Color m_colorUI;

		/// <summary>
		/// Line rendering optimization.
		/// </summary>
		[Description("Enable line rendering optimization.")]
		public LineOptimization LineOptimization
		{
			get { return m_enumLineOptimization; }
			set
			{
				m_enumLineOptimization = value;

				// Notifies with 32u, where every other setter in this class passes 48u.
				OnPropertyChanged(this, this, 32u, "");
			}
		}
		internal LineOptimization m_enumLineOptimization = LineOptimization.Normal;

		#region Keeping up to date "cached" forms for better rendering performance

		/// <summary>
		/// Initialized from the default color, then recomputed when the constructor calls SetColor.
		/// </summary>
		[NonSerialized()]
		internal int m_iColorCached = ConversionExtensions.ToArgb(DefaultColors.SeriesForBlackBackground[0]);
		[NonSerialized()]
		internal global::ElvaRo.RenderingDefinitions.LineJointMitering m_dashStyle;

		#endregion

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public LineStyle3D()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor for specified chart node as parameter.
		/// </summary>
		/// <param name="owner">Owner chart node.</param>
		public LineStyle3D(IChartNode owner)
			: base(owner)
		{
			SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
		}

		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
		{
			// Does inline what SetColor does, because the non-serialized caches come back at their
			// defaults. It also resets the dash style to Rounded.
			m_color = m_colorUI.ToColorRD();
			m_iColorCached = m_color.Color;
			m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
		}

		void SetColor(System.Windows.Media.Color color)
		{
			m_colorUI = color;

			//for performance sake: cache to RD color equivalent
			m_color = m_colorUI.ToColorRD();
			
			//for performance sake: cache to color
			m_iColorCached = m_color.Color;
		}

		/// <summary>
		/// Dereferences s, so a null source throws NullReferenceException. The cached int is
		/// recomputed from the copied ColorRD, and LineOptimization is dropped. Width is copied
		/// past LineStyle's setter, so a 3D width of 0.5 arrives as 0.5 despite that setter's 1.0
		/// floor. The resulting LineStyle has no owner.
		/// </summary>
		public static implicit operator LineStyle(LineStyle3D s)
		{
			LineStyle line = new LineStyle();

			ChartTools.SetColorAndUpdateColorWPF(ref line.m_color, s.m_color, ref line.m_colorUI);
			line.m_iColorCached = line.m_color.Color;
			line.m_enumAntiAliasing = s.m_enumAntiAliasing;
			line.m_dashStyle = s.m_dashStyle;
			line.m_enumPattern = s.m_enumPattern;
			line.m_dWidth = s.m_dWidth;
			line.m_iPatternScale = s.m_iPatternScale;

			return line;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return "";
		}
	}

	/// <summary>
	/// Line settings for the zoom box; changing its properties never calls OnPropertyChanged, so
	/// owners get no change notification.
	/// </summary>
	[Serializable]
	[Description("Line drawing parameters.")]
	public class LineStyle3DZoomBox : ChartNode
	{
		/// <summary>
		/// Pattern of line.
		/// </summary>
		[Description("Pattern of line.")]
		public LinePattern Pattern
		{
			get { return m_enumPattern; }
			set
			{
				// Stores the value without notification, unlike the matching setter in
				// LineStyle3D.
				m_enumPattern = value;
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
				m_iPatternScale = value;
				// Same clamp as elsewhere: 0 or a negative value is stored as 1.
				if (m_iPatternScale < 1)
					m_iPatternScale = 1;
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
			}
		}
		/// <summary>
		/// Defaults to the zoom-rectangle color instead of the series color used by the other line
		/// styles.
		/// </summary>
		[NonSerialized()]
		internal ColorRD m_color = DefaultColors.ZoomRectangle.ToColorRD();
		internal System.Windows.Media.Color m_colorUI;

		#region Keeping up to date "cached" forms for better rendering performance

		[NonSerialized()]
		internal int m_iColorCached = ConversionExtensions.ToArgb(DefaultColors.ZoomRectangle);

		#endregion

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public LineStyle3DZoomBox()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor for specified chart node as parameter.
		/// </summary>
		/// <param name="owner">Owner chart node.</param>
		public LineStyle3DZoomBox(IChartNode owner)
			: base(owner)
		{
			SetColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
		}

		/// <summary>
		/// Keeps m_color and m_iColorCached derived from m_colorUI, as in LineStyle3D, so the color
		/// must only be changed through here.
		/// </summary>
		void SetColor(System.Windows.Media.Color color)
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

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
		{
			// Rebuilds the non-serialized caches from the serialized WPF color. This class has no
			// dash style field to reset.
			SetColor(m_colorUI);
		}

		public override string ToString()
		{
			return "";
		}
	}
}
