// Joined from 016_ElvaRo/src/WPF/BindableCharting/Nags/AcademicNag.cs: the chart's nag fields (LightningChart.Fields.cs) take this class; namespace and names made to fit this flavour.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ElvaRo.WPF.ChartingMVVM.Nags
{
    class AcademicNag : Nag
    {
        String m_strResourceStream;

        public AcademicNag(LightningChart chart)
        {
            // The first manifest resource whose name contains AcademicNag supplies the image; if
            // none matches, the stream name stays null and the load below fails.
            Assembly a = Assembly.GetExecutingAssembly();
            foreach (String strRes in a.GetManifestResourceNames())
            {
                if (strRes.Contains("AcademicNag"))
                {
                    m_strResourceStream = strRes;
                    break;
                }
            }
            using (Stream ResFilestream = a.GetManifestResourceStream(m_strResourceStream))
            {
                _label.m_fill.Bitmap.Image = (System.Windows.Media.Imaging.BitmapFrame.
                   Create(ResFilestream));
            }
            // The bitmap fill needs the chart reference before Bitmap style is set, since that
            // style draws from this image.
            _label.m_fill.m_bitmapFill.m_chart = chart;
            _label.m_fill.Style = RectFillStyle.Bitmap;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
