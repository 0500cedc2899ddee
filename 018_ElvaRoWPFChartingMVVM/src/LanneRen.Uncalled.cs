// Out of the build: first-commit members of LanneRen.cs that nothing reads or writes and that are typed or initialised with
// names declared nowhere (ColorConversion, DefaultColors.ChartBackground, the RenderState enum with Idle), kept verbatim.
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        [NonSerialized]
        internal ColorRD m_colorChartBackground = ColorConversion.ToColorRD(DefaultColors.ChartBackground);
        /// <summary>
        /// volatile makes every read fetch the current value, so a thread polling the state sees
        /// changes made on another thread. Compound updates still need m_lockState.
        /// </summary>
        [NonSerialized]
        internal volatile RenderState m_renderState = RenderState.Idle;
    }
}
