// The WinForms trial-almost-over notice (the chart names it gtbak).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Nags
{
	internal class TrialTimeAllmostOverNag : Nag
	{
		/// <summary>
		/// trial is shown as given. lessdays picks red text; otherwise the text is a
		/// semi-transparent amber.
		/// </summary>
		public TrialTimeAllmostOverNag(LightningChart chart, string trial, bool lessdays)
			: base()
		{
			string strText = trial;

			SharedFont makeFont = DefaultFonts.Create(FontUsage.SubscriptionEndedNag);
			// The base size is disposed here and replaced at the end, once the text has been
			// measured.
			if (_label.m_size != null)
			{
				_label.m_size.Dispose();
			}
			_label.m_fill.Style = RectFillStyle.ColorOnly;
			_label.m_textStyle.m_shadow.Style = TextShadowStyle.DropShadow;
			_label.m_textStyle.m_shadow.DropColor = System.Drawing.Color.Black;
			_label.m_strText = strText;
			if (lessdays)
			{
				ChartTools.AssignColor(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
			}
			else
			{
				ChartTools.AssignColor(ref _label.m_textStyle.m_color, ColorRD.FromArgb(200, 247, 194, 0), ref _label.m_textStyle.m_colorUI);
			}
			_label.m_textStyle.Font = makeFont.ToFont();

			// Measured only after the text and font are set, so the size matches what is drawn.
			RectangleRD pt = chart.m_rd.MeasureString(_label.m_strText, makeFont);
			_label.Size = new SizeDoubleXY(pt.Width, pt.Height);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _label.m_fill != null && _label.m_fill.Bitmap != null)
			{
				_label.m_fill.Bitmap.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
