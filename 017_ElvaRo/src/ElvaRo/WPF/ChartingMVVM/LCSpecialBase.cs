namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Latitude postfix.
    /// </summary>
    public enum LatitudePostfix
    {
        /// <summary>
        /// North.
        /// </summary>
        [System.ComponentModel.Description("North.")]
        N = 0,
        /// <summary>
        /// South.
        /// </summary>
        [System.ComponentModel.Description("South.")]
        S = 1
    }

    /// <summary>
    /// Longitude postfix.
    /// </summary>
    public enum LongitudePostfix
    {
        /// <summary>
        /// East.
        /// </summary>
        [System.ComponentModel.Description("East.")]
        E = 0,
        /// <summary>
        /// West.
        /// </summary>
        [System.ComponentModel.Description("West.")]
        W = 1
    }
}
