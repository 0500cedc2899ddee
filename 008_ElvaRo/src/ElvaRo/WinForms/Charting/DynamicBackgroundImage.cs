namespace ElvaRo.WinForms.Charting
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
