// Joined from 016_ElvaRo/src/WPF/BindableCharting/Nags/EvaluationNag.cs: the chart's nag fields (LightningChart.Fields.cs) take this class; namespace and names made to fit this flavour.
namespace ElvaRo.WPF.ChartingMVVM.Nags
{
	using System.IO;
	using System.Reflection;

	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.RenderingDefinitions;

	using WPF.ChartingMVVM;

	/// <summary>
	/// Nag that shows the evaluation notice as a bitmap fill loaded from an embedded resource.
	/// </summary>
	internal class EvaluationNag : Nag
	{
		private string m_strResourceStream;
		#region construction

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
				_label.m_fill.Bitmap.Image = System.Windows.Media.Imaging.BitmapFrame.Create(stream);
			}
			_label.m_fill.m_bitmapFill.m_chart = chart;
			_label.m_fill.Style = RectFillStyle.Bitmap;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion construction
	}
}
