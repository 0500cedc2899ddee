// The chart's nag fields (LightningChart.Fields.cs) take this class.
namespace ElvaRo.WPF.ChartingMVVM.Nags
{
	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.RenderingDefinitions;

	using WPF.ChartingMVVM;
	using PointInt = ElvaRo.WPF.ChartingMVVM.PointInt; // LightningChart.MeasureText's result

	internal class SubscriptionEndedNag : Nag
	{
		#region construction

		public SubscriptionEndedNag(LightningChart chart)
			: base()
		{
			string strText = "Subscription has expired. Purchase renewal to keep receiving updates and support (www.vendor.example/order).";

			SharedFont makeFont = DefaultFonts.Create(FontUsage.SubscriptionEndedNag);
			// The label size comes from measuring the text in the notice font, so the box fits the
			// message.
			PointInt pt = chart.MeasureText(strText, makeFont.ToPlatFont(null));

			// Any size object the base created is disposed before it is replaced.
			if (_label.m_size != null)
			{
				_label.m_size.Dispose();
			}
			_label.m_size = new SizeDoubleXY(pt.X, pt.Y);
			_label.m_strText = strText;

			ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
			_label.m_textStyle.m_font = makeFont;
		}

		protected override void Dispose(bool disposing)
		{
			// The fill bitmap is disposed here as well, before base disposal.
			if (disposing && _label.m_fill != null && _label.m_fill.Bitmap != null)
			{
				_label.m_fill.Bitmap.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion construction
	}
}
