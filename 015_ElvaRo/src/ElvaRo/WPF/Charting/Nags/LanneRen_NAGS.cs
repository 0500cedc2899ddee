using System;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using System.IO;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace ElvaRo.WPF.Charting.Nags
{
    /// <summary>NAGs that are shown in chart if operating conditions are not met.</summary>
	internal class AcademicNag : Nag
	{
		private string m_strResourceStream;
        /// <summary>
        /// Constructor for the AcademicNag.
        /// </summary>
        /// <param name="chart">Reference to parent chart.</param>
		public AcademicNag(LightningChart chart)
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            String[] resources = thisExe.GetManifestResourceNames();
            foreach (String resource in resources)
            {
                // Manifest resource names carry the namespace and folder prefix, so a substring
                // test is used; the first name containing the text wins.
                if (resource.Contains("AcademicNag"))
                {
                    m_strResourceStream = resource;
                    break;
                }
            }
            // If no resource name matched, the stream name is still null here and the stream
            // lookup fails before any image is set.
            using (Stream Str = thisExe.GetManifestResourceStream(m_strResourceStream))
            {
                // The frame is created from the open stream, so it is assigned inside the using
                // block before the stream is closed.
                this._label.m_fill.Bitmap.Image = BitmapFrame.Create(Str);
            }
            // The bitmap fill keeps the owning chart reference; it is set after the image so both
            // are in place before the style switches to bitmap.
            this._label.m_fill.m_bitmapFill.m_Chart = chart;
            this._label.m_fill.Style = RectFillStyle.Bitmap;
        }

        /// <summary>
        /// Handle disposing of this nag object. Called from Dispose methods.
        /// </summary>
        /// <param name="disposing">If true then components should be disposed, if false then DON'T dispose components.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

	        base.Dispose (disposing);
        }
	}

    internal class EvaluationNag : Nag
    {
        private string m_strResourceStream;
        /// <summary>
        /// Constructor for the EvaluationNag
        /// </summary>
        /// <param name="chart">Reference to parent chart.</param>
        public EvaluationNag(LightningChart chart)
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            String[] resources = thisExe.GetManifestResourceNames();
            foreach (String resource in resources)
            {
                // The search text is "EvalutionNag" as spelled here; resource names must contain
                // exactly that text to match.
                if (resource.Contains("EvalutionNag"))
                {
                    // There is no break, so when several resource names match, the last one in
                    // manifest order is used.
                    m_strResourceStream = resource;
                }
            }
            using (Stream Str = thisExe.GetManifestResourceStream(m_strResourceStream))
            {
                this._label.m_fill.Bitmap.Image = BitmapFrame.Create(Str);
            }
            this._label.m_fill.m_bitmapFill.m_Chart = chart;
            this._label.m_fill.Style = RectFillStyle.Bitmap;
        }

        /// <summary>
        /// Handle disposing of this nag object. Called from Dispose methods.
        /// </summary>
        /// <param name="disposing">If true then components should be disposed, if false then DON'T dispose components.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }
    }

    internal class LicensingNag : Nag
    {
        /// <summary>
        /// Constructor for the LicensingNag.
        /// </summary>
        public LicensingNag()
		{
            // Only the text colour is set; the label text and size come from the base Nag or are
            // set by the caller.
            this._label.m_textStyle.m_color = ColorRD.Red;
        }

        /// <summary>
        /// Handle disposing of this nag object. Called from Dispose methods.
        /// </summary>
        /// <param name="disposing">If true then components should be disposed, if false then DON'T dispose components.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose (disposing);
        }
	}

    internal class SubscriptionEndedNag : Nag
    {
        /// <summary>
        /// Constructor for the SubscriptionEndedNag.
        /// </summary>
        /// <param name="chart">Reference to parent chart.</param>
        public SubscriptionEndedNag(LightningChart chart)
        {
            String str = "Subscription has expired. Purchase renewal to keep receiving updates and support (www.vendor.example/order).";
            SharedFont font = DefaultFonts.Create(FontUsage.SubscriptionEndedNag);
            // The text is measured with the platform font built from the same shared font that is
            // assigned below, so the label size matches the drawn text.
            PointInt PI = chart.MeasureText(str, font.ToPlatFont());

            // Any existing size object is disposed before it is replaced so its resources are not
            // left held.
            if (_label.m_size != null)
            {
                _label.m_size.Dispose();
            }

            _label.m_size = new SizeDoubleXY((double)PI.X, (double)PI.Y);

            _label.m_strText = str;
            // SetColorRD takes both colour fields by reference so the rendering colour and the UI
            // colour are kept in step.
            ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
            _label.m_textStyle.m_font = font;
        }

        /// <summary>
        /// Handle disposing of this nag object. Called from Dispose methods.
        /// </summary>
        /// <param name="disposing">If true then components should be disposed, if false then DON'T dispose components.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free, release, or resetManaged resources.
                if (this._label.m_fill != null && this._label.m_fill.Bitmap != null)
                    this._label.m_fill.Bitmap.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    internal class TrialTimeAllmostOverNag : Nag
    {

        public TrialTimeAllmostOverNag(LightningChart chart, String trial, bool lessdays)
        {
            String str = trial;
            SharedFont font = DefaultFonts.Create(FontUsage.SubscriptionEndedNag);

            if (_label.m_size != null)
            {
                _label.m_size.Dispose();
            }
            // A plain colour fill is used here instead of a bitmap, with a black drop shadow
            // behind the text.
            _label.m_fill.Style = RectFillStyle.ColorOnly;
            _label.m_textStyle.m_shadow.Style = TextShadowStyle.DropShadow;
            _label.m_textStyle.m_shadow.DropColor = ColorRD.Black;
            _label.m_strText = str;
            // lessdays selects red; otherwise a partly transparent amber (alpha 200) is used.
            if (lessdays)
            {
                ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.Red, ref _label.m_textStyle.m_colorUI);
            }
            else
            {
                ChartTools.SetColorAndUpdateColorWPF(ref _label.m_textStyle.m_color, ColorRD.FromArgb(200, 247, 194, 0), ref _label.m_textStyle.m_colorUI);
            }
            _label.m_textStyle.m_font = font;
            // The platform font reference is filled before measuring, since the measure delegate
            // receives the shared font already on the text style.
            _label.m_textStyle.m_fontRef = _label.m_textStyle.m_font.ToPlatFont();

            RectangleRD measBounds = chart.rbjbe.Invoke(_label.m_strText, _label.m_textStyle.m_font);
            // The measured size is assigned through the Size property instead of m_size directly.
            _label.Size = new SizeDoubleXY((double)measBounds.Width, (double)measBounds.Height);
            
        }

        /// <summary>
        /// Handle disposing of this nag object. Called from Dispose methods.
        /// </summary>
        /// <param name="disposing">If true then components should be disposed, if false then DON'T dispose components.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free, release, or resetManaged resources.
                if (this._label.m_fill != null && this._label.m_fill.Bitmap != null)
                    this._label.m_fill.Bitmap.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
