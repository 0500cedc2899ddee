using System.Windows.Media;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WPF.Trader.Definitions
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

    /// <summary>
    /// Text used in Description attributes, so each value must stay a compile-time constant.
    /// </summary>
    public static class DescriptionSettings
    {
        #region --- Shared Properties ---

        #region --- Common properties ---

        /// <summary>
        /// Common property LineColor description.
        /// </summary>
        public const string LineColor = "Gets or sets the color of line.";

        #endregion

        #region --- Technital Indicators ---

        /// <summary>
        /// Cenert of Gravity.
        /// </summary>
        public static class CenterOfGravity
        {
            /// <summary>
            /// Common property PeriodCount description.
            /// </summary>
            public const string Prop01 = "The number of time periods used to calculate Center of Gravity, set to 10 periods by default.";

            /// <summary>
            /// Common property SignalPeriodCount description.
            /// </summary>
            public const string Prop02 = "The number of time periods used to calculate the signal line, set to 3 periods by default.";

            /// <summary>
            /// Common property LineColor description.
            /// </summary>
            public const string Prop03 = "Gets or sets the color of the Center of Gravity line.";

            /// <summary>
            /// Common property SignalLineColor description.
            /// </summary>
            public const string Prop04 = "Gets or sets the color of the signal line.";

            /// <summary>
            /// Common property LineWidth description.
            /// </summary>
            public const string Prop05 = "Gets or sets the width of the indicator lines.";

            /// <summary>
            /// Common property ShowSignalLine description.
            /// </summary>
            public const string Prop06 = "Show signal line (SMA) based on the Center of Gravity line.";

            /// <summary>
            /// Common property LimitYToStackSegment description.
            /// </summary>
            public const string Prop07 = "Indicator is clipped outside the segment it belongs to.";
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Titles for series and labels. COGTitle is used for the main line and for the Y axis title.
    /// </summary>
    public static class StringsSettings
    {
        #region --- Shared Titles ---

        #region --- Technital Indicators stirngs ---

        /// <summary>
        /// COG Title.
        /// </summary>
        public const string COGTitle = "COG";

        /// <summary>
        /// SIG Title.
        /// </summary>
        public const string SIGTitle = "SIG";

        /// <summary>
        /// Periods Title.
        /// </summary>
        public const string PeriodsTitle = "Periods";

        #endregion
        #endregion
    }
}
