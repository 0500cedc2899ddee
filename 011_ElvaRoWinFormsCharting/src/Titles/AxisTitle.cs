/*
 * Holds an axis title's alignment value and its distance from the axis line, on top of the
 * bordered, filled title it derives from. Every constructor applies the default axis-title color.
 * After deserialization, the rendering color is rebuilt from the UI color and the default distance
 * is restored. Both setters store the value as given and then raise a property-changed
 * notification with code 0 and empty text.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Axis title text.
	/// </summary>
	[TypeConverterAttribute(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Axis title. Shows title text for axis.")]
	[Serializable]
	public class AxisTitle : BorderedFilledTitle
	{
		/// <summary>
		/// Not serialized, so it reads 0 after deserialization until OnDeserialized sets it back to
		/// 10.
		/// </summary>
		[NonSerialized]
		internal int m_iDistanceFromAxisDefault = 10;

		internal double m_dAlignToValue = 0;
		internal int m_iDistanceFromAxis = 10;

		#region -------- Constructors --------------
		public AxisTitle()
		{
			SetDefaults();
		}

		public AxisTitle(IChartNode owner) : base(owner)
		{
			SetDefaults();
		}

		internal AxisTitle(IChartNode owner, global::gtaxp fontRenderer) : base(owner, fontRenderer)
		{
			SetDefaults();
		}
		#endregion

		private void SetDefaults()
		{
			// Both color fields are passed by reference, so the UI color and its rendering
			// counterpart start out matching.
			ChartTools.AssignColorUI(ref m_colorUI, DefaultColors.AxisTitle, ref m_color);
		}

		#region OnDeserialized ---------
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Serialization does not run field initializers, so without this line the
			// non-serialized default would stay 0.
			m_iDistanceFromAxisDefault = 10;
			// Rebuilds the rendering color from the UI color.
			m_color = ChartExtensions.ColorToRD(m_colorUI);
		}
		#endregion

		public override string ToString()
		{
			// Returns empty text, so anywhere this object is shown as a string, no summary text
			// appears.
			return "";
		}

		#region Properties ---------------

		#region AllignToValue -------------
		[Description("Alignment value.")]
		[DefaultValue(0.0)]
		public double AlignToValue
		{
			get
			{
				return m_dAlignToValue;
			}
			set
			{
				m_dAlignToValue = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion

		#region DistanceToAxis ------------
		[Description("Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled.")]
		[DefaultValue(10)]
		public int DistanceToAxis
		{
			get
			{
				return m_iDistanceFromAxis;
			}
			set
			{
				// The value is stored without a range check, so zero or negative distances are
				// accepted.
				m_iDistanceFromAxis = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion
		#endregion
	}
}
