using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Light type.
    /// </summary>
    [Description("Light type.")]
    public enum LightType
    {
        /// <summary>
        /// Directional with parallel light beams.
        /// </summary>
        [Description("Directional with parallel light beams.")]
        Directional,

        /// <summary>
        /// Point of light, like sun.
        /// </summary>
        [Description("Point of light, like sun.")]
        PointOfLight,
        /// <summary> Names the chart tests for the directional light: LightningChart.Objects3D counts SunLight lights as directional, LanneRenBack
        /// passes its PointsLight count in the effect's directional-light slot (LightningChart.Series3D/LineAndBarSeries3D pass the directional count there). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        SunLight = Directional,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        PointsLight = Directional
    }
}
