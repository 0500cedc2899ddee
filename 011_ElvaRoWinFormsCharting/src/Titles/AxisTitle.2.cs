/*
 * Three title types sit on the shared title bases: AxisTitle3D for 3D axes, and AxisXTitle and
 * AxisYTitle for 2D axes. Each constructor runs its class's Init method after the base
 * constructor, and that method sets the text, angle, font, shadow and alignment defaults. X titles
 * start at angle 0 and distance 25; Y titles start at angle 90 and distance 40. Every property
 * setter here stores its field and then calls ysris(this, this, 0, ""). AxisTitle3D also hit-tests
 * a point against its rectangle nvjub, first transforming the point about the rectangle center by
 * the angle in nvjtr.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
	using System;
	using System.ComponentModel;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WinForms.Charting.AxisDrawingData;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.ChartDrawingData;
	using ElvaRo.WinForms.Charting.Collections;
	using ElvaRo.WinForms.Charting.Events;
	using ElvaRo.WinForms.Charting.ModuleDrawingData;
	using ElvaRo.WinForms.Charting.PlotModules;
	using ElvaRo.WinForms.Charting.SeriesDrawingData;
	using ElvaRo.WinForms.Charting.SeriesFormats;
	using ElvaRo.WinForms.Charting.TypeConverters;

	/// <summary>
	/// 3D axis title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("3D axis title.")]
	[Serializable]
	public class AxisTitle3D : BorderedFilledTitle
	{
		internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
		/// <summary>
		/// The float literal 8.0F widens exactly to 8.0, the value named by DefaultValue on
		/// DistanceToAxis.
		/// </summary>
		internal double m_dDistanceToAxis = 8.0F;
		internal bool m_bAllowUpsideDown;

		/// <summary>
		/// Angle in degrees used by IsPositionOver, where 0.0 skips the point transform. Being
		/// NonSerialized, it is left at 0.0 after deserialization.
		/// </summary>
		[NonSerialized]
		internal double nvjtr = 0.0;

		public AxisTitle3D() : base()
		{InitAxisTitle3D();}

		public AxisTitle3D(IChartNode owner) : base(owner)
		{InitAxisTitle3D();}

		internal AxisTitle3D(IChartNode o, IClassFactory f) : base(o, f)
		{InitAxisTitle3D();}

		/// <summary>
		/// Turns dragging off, so the read-only AllowDragging reports false, and sets the title
		/// color from the default axis-title color.
		/// </summary>
		private void InitAxisTitle3D()
		{
			m_bAllowDragging = false;
			ChartTools.cyjff(ref m_colorUI, this.DefaultColors.AxisTitle, ref this.nvjes);
		}

		/// <summary>
		/// The font is disposed only on an explicit dispose, but both font references are cleared
		/// on every path before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && m_fontRef != null)
			{
				m_fontRef.Dispose();
			}
			m_fontRef = null;
			nvjet = null;
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public bool AllowDragging
		{
			get {return m_bAllowDragging;}
		}

		/// <summary>
		/// Returns false at once when user interaction is off, and with useDIP converts the point
		/// through eimbi first. The result is true only when nvjub is not empty and the point lies
		/// inside it, edges included. For example, with nvjub from (10,0) to (30,20) and nvjtr 0,
		/// the point (30,20) counts as over.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if(!m_bUserInteraction) return false;
			if(useDIP)
				UserInteractiveObject.eimbi(ref x, ref y);
			// For a nonzero angle, the point is taken relative to the center of nvjub and passed
			// to kjldk with nvjtr converted to radians, then shifted back by the center. The (int)
			// casts drop the fraction, toward zero.
			if(this.nvjtr != 0.0)
			{
				float centerX = (nvjub.Left + nvjub.Right) / 2f;
				float centerY = (nvjub.Top + nvjub.Bottom) / 2f;
				PointFloat p = MathRoutines.kjldk(
					new ElvaRo
						.RenderingDefinitions
						.PointFloat(x - centerX, y - centerY),
					MathRoutines.DegreesAsRadians(this.nvjtr));
				x = (int)(p.X + centerX);
				y = (int)(p.Y + centerY);
			}
			if(nvjub != RectangleRD.Empty && 
				x >= nvjub.Left && x <= nvjub.Right && 
				y >= nvjub.Top && y <= nvjub.Bottom)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns an empty string instead of the default type name.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[DescriptionAttribute("Vertical alignment.")]
		[DefaultValue(AxisTitleAlignment3D.OutsideCenter)]
		public AxisTitleAlignment3D Alignment
		{
			get {return m_alignment;}
			set
			{
				m_alignment = value;
				ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Title distance to axis line.
		/// </summary>
		[DescriptionAttribute("Title distance to axis line.")]
		[DefaultValue(8.0)]
		public double DistanceToAxis
		{
			get { return m_dDistanceToAxis; }
			set 
			{ 
				m_dDistanceToAxis = value;
				ysris(this, this, 0, "");
			}
		}

		/// <summary>
		/// Allow title to be upside down.
		/// </summary>
		[DescriptionAttribute("Allow title to be upside down.")]
		[DefaultValue(false)]
		public bool AllowUpsideDown
		{
			get { return m_bAllowUpsideDown; }
			set 
			{ 
				m_bAllowUpsideDown = value;
				ysris(this, this, 0, "");
			}
		}
	}

	/// <summary>
	/// X-axis title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("X-axis title.")]
	[Serializable]
	public class AxisXTitle : AxisTitle
	{
		/// <summary>
		/// These initializers are overwritten by InitAxisXTitle, which sets vertical alignment to
		/// Bottom. The runtime default is therefore Bottom, as named in DefaultValue.
		/// </summary>
		internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;
		internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

		public AxisXTitle() : this(null, ClassFactory.IFactory)
		{}

		public AxisXTitle(IChartNode owner) : this(owner, ClassFactory.IFactory)
		{}

		/// <summary>
		/// Both public constructors end here with ClassFactory.IFactory, the parameterless one with
		/// a null owner. InitAxisXTitle runs after the base constructor, so its assignments win.
		/// </summary>
		internal AxisXTitle(IChartNode o, IClassFactory f) : base(o, f)
		{InitAxisXTitle();}

		/// <summary>
		/// Dereferences m_owner.Interface for both the language text and the font collection. The
		/// earlier m_fontRef is disposed before a new one is built from the axis font. The shadow
		/// then gets a color from nvjes passed through vhurk and hqdsy, drop style and a 1,1
		/// offset.
		/// </summary>
		internal void InitAxisXTitle()
		{
			m_strTitleText = m_owner.Interface.Language.xqaaj(LanguageItems.X_NA);
			m_dAngle = 0.0F;
			if(m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

            nvjet = m_owner.Interface.FontCollection.bnqlm(ChartFontCollection.ChartFontUsage.Axis);
			m_fontRef = ChartTools.hqdst(nvjet, this);

			ChartTools.cyjff(ref m_shadow.m_colorUI, 
				ChartTools.hqdsy(this.nvjes.vhurk(ColorRD.FromArgb(200, 0, 0, 0),
					90.0)), ref m_shadow.nvjes);
            m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			m_bVisible = true;
            m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
			m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;
			m_iDistanceFromAxis = 25;
		}
		
		/// <summary>
		/// Vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled.
		/// </summary>
		[DescriptionAttribute("Vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled.")]
		[DefaultValue(XAxisTitleAlignmentVertical.Bottom)]
		public XAxisTitleAlignmentVertical VerticalAlign
		{
			get {return m_enumVertAlign;}
			set
			{
				m_enumVertAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		[DescriptionAttribute("Horizontal alignment.")]
		[DefaultValue(XAxisTitleAlignmentHorizontal.Center)]
		public XAxisTitleAlignmentHorizontal HorizontalAlign
		{
			get {return m_enumHorizAlign;}
			set
			{
				m_enumHorizAlign = value;
                ysris(this, this, 0, "");
			}
		}
	}

	/// <summary>
	/// Y-axis title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Y-axis title.")]
	[Serializable]
	public class AxisYTitle : AxisTitle
	{
		/// <summary>
		/// The Center initializer of m_enumHorizAlign is replaced by Left in InitAxisYTitle, so the
		/// runtime default matches the DefaultValue of Left on HorizontalAlign.
		/// </summary>
		internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
		internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;

		public AxisYTitle() : this(null, ClassFactory.IFactory)
		{}

		public AxisYTitle(IChartNode owner) : this(owner, ClassFactory.IFactory)
		{}

		internal AxisYTitle(IChartNode o, IClassFactory f) : base(o, f)
		{InitAxisYTitle();}

		/// <summary>
		/// Follows the same steps as InitAxisXTitle, but with the Y text, a 90 degree angle, a
		/// distance of 40 and Left horizontal alignment. Unlike the X version, it leaves m_bVisible
		/// untouched.
		/// </summary>
		internal void InitAxisYTitle()
		{
			m_strTitleText = m_owner.Interface.Language.xqaaj(LanguageItems.X_N);
			m_dAngle = 90.0F;
			if(m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

            nvjet = m_owner.Interface.FontCollection.bnqlm(ChartFontCollection.ChartFontUsage.Axis);
			m_fontRef = ChartTools.hqdst(nvjet, this);

			ChartTools.cyjff(ref m_shadow.m_colorUI, 
				ChartTools.hqdsy(this.nvjes.vhurk(ColorRD.FromArgb(200, 0, 0, 0),
					90.0)), ref m_shadow.nvjes);
            m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			m_iDistanceFromAxis = 40;
			m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
			m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
		}

		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[DescriptionAttribute("Vertical alignment.")]
		[DefaultValue(YAxisTitleAlignmentVertical.Center)]
		public YAxisTitleAlignmentVertical VerticalAlign
		{
			get {return m_enumVertAlign;}
			set
			{
				m_enumVertAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled.
		/// </summary>
		[DescriptionAttribute("Horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled.")]
		[DefaultValue(YAxisTitleAlignmentHorizontal.Left)]
		public YAxisTitleAlignmentHorizontal HorizontalAlign
		{
			get {return m_enumHorizAlign;}
			set
			{
				m_enumHorizAlign = value;
                ysris(this, this, 0, "");
			}
		}
	}
}
