using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// 3D axis title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("3D axis title.")]
	[Serializable]
	public class AxisTitle3D : BorderedFilledTitle
	{
		/// <summary>
		/// Default keeps the title outside the axis and centered along it; the setter below does
		/// not restrict the value.
		/// </summary>
		internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
		/// <summary>
		/// Pixel gap between the title and the axis line. The float literal widens exactly to 8.0,
		/// matching the DefaultValue of 8.0.
		/// </summary>
		internal double m_dDistanceToAxis = 8.0F;
		internal bool m_bAllowUpsideDown;

		/// <summary>
		/// Rotation in degrees. It is not serialized, so after deserialization it reads 0 and hit
		/// testing treats the title as unrotated until it is set again.
		/// </summary>
		[NonSerialized]
		internal double nvjtr = 0.0;

		public AxisTitle3D() : base()
		{InitAxisTitle3D();}

		public AxisTitle3D(IChartNode owner) : base(owner)
		{InitAxisTitle3D();}

		internal AxisTitle3D(IChartNode o, global::gtaxp f) : base(o, f)
		{InitAxisTitle3D();}

		private void InitAxisTitle3D()
		{
			// 3D axis titles cannot be dragged; the read-only AllowDragging property below exposes
			// this fixed value.
			m_bAllowDragging = false;
			ChartTools.AssignColorUI(ref m_colorUI, Charting.DefaultColors.AxisTitle, ref this.m_color);
		}

		protected override void Dispose(bool disposing)
		{
			// The font is disposed only on an explicit Dispose. On the finalizer path the
			// references are just dropped.
			if(disposing && m_fontRef != null)
			{
				m_fontRef.Dispose();
			}
			m_fontRef = null;
			m_font = null;
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public bool AllowDragging
		{
			get {return m_bAllowDragging;}
		}

		/// <summary>
		/// The click point is rotated about the title's center into the title's unrotated frame,
		/// then tested against the unrotated bounds. If user interaction is off, the answer is
		/// always false.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if(!m_bUserInteraction) return false;
			if(useDIP)
				UserInteractiveObject.DipToPixels(ref x, ref y);
			// With zero rotation the point is tested directly, which skips the trigonometry.
			if(this.nvjtr != 0.0)
			{
				// Center of the bounds, used as the pivot. For example, bounds from 10 to 30 give
				// a center of 20.
				float centerX = (m_rectDraw.Left + m_rectDraw.Right) / 2f;
				float centerY = (m_rectDraw.Top + m_rectDraw.Bottom) / 2f;
				var p = MathRoutines.Rotate(
					new ElvaRo
						.RenderingDefinitions
						.PointFloat(x - centerX, y - centerY),
					MathRoutines.DegreesAsRadians(this.nvjtr));
				// Casting to int truncates toward zero, so a rotated point can move by up to one
				// pixel before the edge test.
				x = (int)(p.X + centerX);
				y = (int)(p.Y + centerY);
			}
			// Empty bounds mean no layout has happened yet, so nothing can be hit. The edges are
			// inclusive on all four sides.
			if(m_rectDraw != RectangleRD.Empty && 
				x >= m_rectDraw.Left && x <= m_rectDraw.Right && 
				y >= m_rectDraw.Top && y <= m_rectDraw.Bottom)
				return true;
			else
				return false;
		}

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
				// Each setter stores the value and then asks the chart to redraw. Keep this order
				// so the redraw sees the new value.
				ExecPropertyChanged(this, this, 0, "");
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
				ExecPropertyChanged(this, this, 0, "");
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
				ExecPropertyChanged(this, this, 0, "");
			}
		}
	}
}
