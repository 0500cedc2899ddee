// The WinForms subscription-ended notice (the chart names it gtbaj).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Nags
{
	internal class SubscriptionEndedNag : Nag
	{
		public SubscriptionEndedNag(LightningChart chart)
			: base()
		{
			string strText = "Subscription has expired. Purchase renewal to keep receiving updates and support (www.vendor.example/order).";

			SharedFont makeFont = DefaultFonts.Create(FontUsage.SubscriptionEndedNag);
			RectangleRD pt = chart.m_rd.MeasureString(strText, makeFont);

			if (_label.m_size != null)
			{
				_label.m_size.Dispose();
			}
			_label.m_size = new SizeDoubleXY(pt.Width, pt.Height);
			_label.m_strText = strText;

			ChartTools.AssignColor(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
			_label.m_textStyle.Font = makeFont.ToFont();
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
