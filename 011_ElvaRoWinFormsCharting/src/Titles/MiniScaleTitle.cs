using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Mini scale title. Shows text near mini scale axes.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Mini scale title. Shows text near mini scale axes.")]
	[Serializable]
	public class MiniScaleTitle : BorderedFilledTitle
	{
		/// <summary>
		/// The Far initializer is overwritten to Center in Init, so the runtime default is
		/// Center, matching DefaultValue.
		/// </summary>
		internal Alignment m_enumAlign = Alignment.Far;
		/// <summary>
		/// The label sits 10 pixels from the dimension line by default.
		/// </summary>
		internal int m_iDistance = 10; 

		public MiniScaleTitle() : this(null)
		{}

		public MiniScaleTitle(IChartNode owner) : base(owner, global::gtaxp.mytnx)
		{InitMiniScaleTitle();}

		internal MiniScaleTitle(IChartNode o, global::gtaxp f) : base(o, f)
		{InitMiniScaleTitle();}

		void InitMiniScaleTitle()
		{
			m_enumAlign = Alignment.Center;
		}

		protected override void CreateShadow()
		{
			base.CreateShadow();
            // Mini scale titles are drawn without a shadow.
            m_shadow.m_style = TextShadowStyle.Off;
		}

		/// <summary>
		/// Alignment.
		/// </summary>
		[DescriptionAttribute("Alignment.")]
		[DefaultValue(Alignment.Center)]
		public Alignment Align
		{
			get {return m_enumAlign;}
			set
			{
				m_enumAlign = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Label distance from dimension line.
		/// </summary>
		[DescriptionAttribute("Label distance from dimension line.")]
		[DefaultValue(10)]
		public int Distance
		{
			get {return m_iDistance;}
			set
			{
				m_iDistance = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}
	}
}
