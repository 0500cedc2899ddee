using ElvaRo;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// DataBreakingOptions class.
	/// </summary>
	[Description("Data gap settings.")]
	[Serializable]
	public class DataBreakingOptions : ChartNode {

		/// <summary>
		/// Off by default. The setter refreshes only when the value actually changes.
		/// </summary>
		internal bool m_bEnabled = false;
		/// <summary>
		/// NaN by default, so m_bNaNValue starts true to match it.
		/// </summary>
		internal double m_dValue = Double.NaN;
		/// <summary>
		/// Cached result of Double.IsNaN(m_dValue). The formatter does not store it, and field
		/// initialisers do not run on deserialization, so it would read false unless OnDeserialized
		/// sets it.
		/// </summary>
		[NonSerialized]
		internal bool m_bNaNValue = true;
		/// <summary>
		/// Data gap enabled state.
		/// </summary>
		[Description("Data gap enabled state.")]
		public bool Enabled
		{
			get { return m_bEnabled; }
			set
			{
				// The comparison runs before the write, so assigning the current value skips the
				// redraw.
				bool bChanged = m_bEnabled != value;
				m_bEnabled = value;
				if (bChanged) InvalidateChart(0u);
			}
		}
		/// <summary>
		/// Data gap defining value.
		/// </summary>
		[Description("Data gap defining value.")]
		public double Value
		{
			get { return m_dValue; }
			set
			{
				// NaN never equals itself, so assigning NaN while the value is already NaN still
				// counts as a change and refreshes. Assigning 5.0 over 5.0 does not refresh.
				bool bChanged = m_dValue != value;
				// The value and its NaN flag are both set before the refresh, so the redraw sees
				// them in step.
				m_dValue = value;
				m_bNaNValue = Double.IsNaN(m_dValue);
				if (bChanged) InvalidateChart(0u);
			}
		}

		/// <summary>
		/// Runs once the formatter has restored the serialized fields.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context) {
			m_bNaNValue = Double.IsNaN(m_dValue);
		}

		public DataBreakingOptions() { }
		public DataBreakingOptions(ChartNode owner) : base(owner) { }
		public override string ToString() { return ""; }
	}
}
