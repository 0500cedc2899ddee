// Out of the build: uncalled first-commit members of LanneRen.InputAndLifetime.cs, kept verbatim (no caller in 017/018; written on names
// declared in no part): VerifyNewPosition.

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class LightningChart
    {
		private bool VerifyNewPosition(ElvaRo.RenderingDefinitions.PointFloat newPos, uint buttonEventNumber)
		{
			ElvaRo.RenderingDefinitions.PointFloat pointFloat = default(ElvaRo.RenderingDefinitions.PointFloat);
			return m_dmDeviceMap.TryTranslateButton(buttonEventNumber, ref pointFloat) && pointFloat == newPos;
		}
    }
}
