/*
 * A serializable chart node describing a border: style, width and two colours, each setter calling
 * OnPropertyChanged after storing the value. Each colour is held as a serialized platform Color
 * and a non-serialized ColorRD. ApplyColors rebuilds the ColorRD pair from the platform colours,
 * first in the constructor and again after deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using cfrnx = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	[Serializable]
	[DescriptionAttribute("Border class.")]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	public class Border : ChartNode
	{
		public Border()
			: this(null)
		{
		}

		internal BorderType m_style = BorderType.Inner;
		internal double m_dWidth = 2;
		internal Color m_color1UI = Colors.Gray;
		internal Color m_color2UI = Colors.Black;
		[NonSerialized]
		internal cfrnx.ColorRD m_color1 = cfrnx.ColorRD.Gray;
		[NonSerialized]
		internal cfrnx.ColorRD m_color2 = cfrnx.ColorRD.Black;

		public Border(IChartNode owner)
			: base(owner)
		{
			ApplyColors();
		}

		/// <summary>
		/// Keeps both representations of the primary colour in step; SetColor2 does the same for
		/// the secondary one.
		/// </summary>
		private void SetColor1(Color color)
		{
			m_color1UI = color;
			m_color1 = m_color1UI.ToColorRD();
		}

		private void SetColor2(Color color)
		{
			m_color2UI = color;
			m_color2 = m_color2UI.ToColorRD();
		}
		private void ApplyColors()
		{
			SetColor1(m_color1UI);
			SetColor2(m_color2UI);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		/// <summary>
		/// Needed because the ColorRD fields are not serialized and get no initializer value on
		/// deserialization.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			ApplyColors();
		}

		[DescriptionAttribute("Primary color.")]
		public Color Color1
		{
			get
			{
				return m_color1UI;
			}
			set
			{
				SetColor1(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Secondary color.")]
		public Color Color2
		{
			get
			{
				return m_color2UI;
			}
			set
			{
				SetColor2(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Border style.")]
		public BorderType Style
		{
			get
			{
				return m_style;
			}
			set
			{
				m_style = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}
		[DescriptionAttribute("Border width.")]
		public double Width
		{
			get
			{
				return m_dWidth;
			}
			set
			{
				// Negative widths clamp to 0, so -3 is stored as 0; there is no upper bound.
				if (value < 0)
					m_dWidth = 0;
				else
					m_dWidth = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Returns an empty string instead of the type name.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
	}
}
