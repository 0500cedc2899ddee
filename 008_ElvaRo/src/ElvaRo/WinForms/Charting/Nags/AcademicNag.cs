// The WinForms academic notice (the chart names it gtbaf).
using System;
using System.IO;
using System.Reflection;

namespace ElvaRo.WinForms.Charting.Nags
{
	class AcademicNag : Nag
	{
		String m_strResourceStream;

		public AcademicNag(LightningChart chart)
		{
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
				_label.m_fill.Bitmap.Image = System.Drawing.Image.FromStream(ResFilestream);
			}
			_label.m_fill.Style = RectFillStyle.Bitmap;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
