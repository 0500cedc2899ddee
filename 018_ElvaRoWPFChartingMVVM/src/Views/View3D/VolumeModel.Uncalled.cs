// Out of the build: first-commit members of VolumeModel.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.


namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class VolumeModel
	{
        /// <summary>
        /// This runs only when the chart passes ChartCheck and has a render engine.
        /// </summary>
        internal void ProcessChartResize()
        {
            if (ChartTools.IsValidRef(m_chart, false) && m_chart.m_rd != null)
            {
                // Dispose volume, so that array is recreated on new size
                DisposeVolume();
            }
        }
	}
}
