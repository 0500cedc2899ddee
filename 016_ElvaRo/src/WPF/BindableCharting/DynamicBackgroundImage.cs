// Joined from 018_ElvaRoWPFChartingMVVM/src/DynamicBackgroundImage.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Dynamic background images.
    /// </summary>
    public enum DynamicBackgroundImage
    {
        /// <summary>
        /// None is 0, so an unset value means no background image.
        /// </summary>
        None = 0,
        BrickWall,
        Magma,
        Auroras,
        BrushedMetal,
        RedCarbon,
        Paper,
        TurquoiseHexagon,
        WorldCyberSpace,
        Custom
    }
}
