using System.Windows.Media;
using ElvaRo.WinForms.Trader.Routines;

// Parts of the Definitions class (the WinForms trader's Definitions.cs holds the rest): the callers name them
// Definitions.DescriptionSettings and Definitions.StringsSettings.
namespace ElvaRo.WinForms.Trader
{
    public partial class Definitions
    {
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

        #region --- Technical Indicators strings ---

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
}
