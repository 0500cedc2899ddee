/*
 * Holds three line-drawing settings for a map layer: an auto-adjust flag, a width coefficient and
 * a draw style. Each property setter stores the new value and then calls NotifyRepaint, so every
 * change requests a redraw.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Maps
{
	/// <summary>
	/// Defines line layers.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("LineLayer.")]
	public class LineLayer : MapLayer
	{
		#region Fields

		internal bool m_bAutoAdjustLineWidth;
		/// <summary>
		/// Starts at 1.0 to match the DefaultValue attribute on LineWidthCoeff, so the designer
		/// treats an unchanged coefficient as default.
		/// </summary>
		internal double m_dLineWidthCoeff = 1.0;
		internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

		#endregion

		#region Constructors
		public LineLayer()
			: base()
		{
			Construct();
		}

		public LineLayer(Map owner)
			: base(owner)
		{
			Construct();
		}

		protected override void Construct()
		{
			base.Construct();
		}

		#endregion
		
		// =====================================================================
		#region Public properties

		[Description("Automatically adjust line width.")]
		[DefaultValue(false)]
		public bool AutoAdjustLineWidth
		{
			get
			{
				return m_bAutoAdjustLineWidth;
			}
			set
			{
				m_bAutoAdjustLineWidth = value;
				NotifyRepaint();
			}
		}

		[Description("Border style. Adjust line width.")]
		[DefaultValue(1.0)]
		public double LineWidthCoeff
		{
			get
			{
				return m_dLineWidthCoeff;
			}
			set
			{
				// Stored as given, with no range check, so zero or negative values pass through.
				m_dLineWidthCoeff = value;
				NotifyRepaint();
			}
		}

		[Description("Line draw type. Determine how line is drawn.")]
		[DefaultValue(Map.DrawStyle.Options)]
		public Map.DrawStyle LineDrawStyle
		{
			get
			{
				return m_lineDrawStyle;
			}
			set
			{
				m_lineDrawStyle = value;
				NotifyRepaint();
			}
		}
		#endregion
	}
}
