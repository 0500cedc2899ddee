// The chart's nag fields (LightningChart.Fields.cs) take this class.
namespace ElvaRo.WPF.ChartingMVVM.Nags
{
	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.RenderingDefinitions;

	using WPF.ChartingMVVM;

	using System.IO;

	internal class TrialTimeAllmostOverNag : Nag
	{
		#region construction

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
			_label.m_textStyle.m_shadow.DropColor = (System.Windows.Media.Color)ColorRD.Black;
			_label.m_strText = strText;
			if (lessdays) 
			{
				ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
			}
			else
			{
				ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.FromArgb(200, 247, 194, 0), ref _label.m_textStyle.m_colorUI);
			}
			_label.m_textStyle.m_font = makeFont;
			_label.m_textStyle.m_fontRef = _label.m_textStyle.m_font.ToPlatFont(null);

			// Measured only after the text and font are set, so the size matches what is drawn.
			RectangleRD pt = chart.amxcp(_label.m_strText, _label.m_textStyle.m_font);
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

		#endregion construction
	}
}
