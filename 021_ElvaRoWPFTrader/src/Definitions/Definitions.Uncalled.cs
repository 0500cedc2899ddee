using System.Windows.Media;
using ElvaRo.WinForms.Trader.Routines;

// Kept out of the build: 021's static AppearanceSettings colours. No caller reaches it: every
// Definitions.AppearanceSettings.X in 021 names a member of the AppearanceSettings instance that the
// Definitions class holds (014's one copy), and a nested type of that name would clash with it.
namespace ElvaRo.WinForms.Trader
{
    public partial class Definitions
    {
    /// <summary>
    /// Shared colors for indicators. These are mutable static fields, so a change affects every
    /// indicator created later that reads them.
    /// </summary>
    public static class AppearanceSettings
    {
        #region --- Shared Colors ---

        #region --- Indicator line Colors ---
    
        /// <summary>
        /// Lime.
        /// </summary>
        public static Color IndicatorLime = Color.FromArgb(255, 184, 255, 89);

        /// <summary>
        /// Bluish.
        /// </summary>
        public static Color IndicatorBluish = Color.FromArgb(255, 60, 60, 255);

        /// <summary>
        /// OrangeRed.
        /// </summary>
        public static Color IndicatorOrangeRed = Color.FromArgb(255, 255, 69, 0);

        /// <summary>
        /// DarkOrange.
        /// </summary>
        public static Color IndicatorDarkOrange = Color.FromArgb(255, 255, 140, 0);

        /// <summary>
        /// Purple.
        /// </summary>
        public static Color IndicatorPurple = Color.FromArgb(255, 128, 0, 128);

        /// <summary>
        /// DarkSlateBlue.
        /// </summary>
        public static Color IndicatorDarkSlateBlue = Color.FromArgb(255, 72, 61, 139);

        /// <summary>
        /// RoyalBlue.
        /// </summary>
        public static Color IndicatorRoyalBlue = Color.FromArgb(255, 65, 105, 225);

        /// <summary>
        /// SlateBlue.
        /// </summary>
        public static Color IndicatorSlateBlue = Color.FromArgb(255, 106, 90, 205);

        /// <summary>
        /// DeepPink.
        /// </summary>
        public static Color IndicatorDeepPink = Color.FromArgb(255, 255, 20, 147);

        /// <summary>
        /// SpringGreen.
        /// </summary>
        public static Color IndicatorSpringGreen = Color.FromArgb(255, 0, 255, 127);

        /// <summary>
        /// Yellow.
        /// </summary>
        public static Color IndicatorYellow = Colors.Yellow;

        /// <summary>
        /// Cyan.
        /// </summary>
        public static Color IndicatorCyan = Colors.Cyan;

        /// <summary>
        /// SignalBrown.
        /// </summary>
        public static Color IndicatorSignalBrown = Color.FromArgb(255, 180, 120, 10);

        /// <summary>
        /// SignalDarkBlue.
        /// </summary>
        public static Color IndicatorSignalDarkBlue = Color.FromArgb(255, 140, 120, 90);

        /// <summary>
        /// SignalLight.
        /// </summary>
        public static Color IndicatorSignalLight = Color.FromArgb(255, 160, 150, 120);

        /// <summary>
        /// SignalLightGreen.
        /// </summary>
        public static Color IndicatorSignalLightGreen = Color.FromArgb(255, 200, 180, 80);
        #endregion


        /// <summary>
        /// Volume UpPointColor.
        /// </summary>
        public static Color VolumeUpPointColor = Color.FromArgb(130, 0, 147, 100);

        /// <summary>
        /// Volume DownPointColor.
        /// </summary>
        public static Color VolumeDownPointColor = Color.FromArgb(130, 205, 0, 50);

        /// <summary>
        /// MovingAverageBlend.
        /// </summary>
        public static Color MovingAverageBlendColor = Color.FromArgb(64, 170, 170, 170);

        #endregion
    }

    }
}
