// The WinForms evaluation notice (the chart names it gtbag).
using System.IO;
using System.Reflection;

namespace ElvaRo.WinForms.Charting.Nags
{
	/// <summary>
	/// Nag that shows the evaluation notice as a bitmap fill loaded from an embedded resource.
	/// </summary>
	internal class EvaluationNag : Nag
	{
		private string m_strResourceStream;

		public EvaluationNag(LightningChart chart)
			: base()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Scans every manifest resource name; when several contain the substring, the last one
			// listed wins.
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (resource.Contains("EvalutionNag"))
				{
					m_strResourceStream = resource;
				}
			}

			using (Stream stream = assembly.GetManifestResourceStream(m_strResourceStream))
			{
				_label.m_fill.Bitmap.Image = System.Drawing.Image.FromStream(stream);
			}
			_label.m_fill.Style = RectFillStyle.Bitmap;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
