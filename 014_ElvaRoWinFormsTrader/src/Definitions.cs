using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Drawing;
using System.Linq;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Process-wide settings shared by every chart instance.
    /// </summary>
    public class Definitions
    {
        /// <summary>
        /// Default color for candle fills
        /// </summary>
        public static Color DeepYellow = Color.FromArgb(255, 248, 195, 0);
        /// <summary>
        /// Global appearance settings
        /// </summary>
        public static AppearanceSettings AppearanceSettings = new AppearanceSettings();

        #region Fields
        //Default distance from y axis to axis title
        public static int YAxisTitleDistanceToAxis = 10;

        internal static DataRequestType dataRequestType = DataRequestType.Json;

        /// <summary>
        /// This static default is separate from DataAwareControl, which starts with AlphaVantage in
        /// its constructor.
        /// </summary>
        internal static DataProvider dataProvider = DataProvider.MarketStack;

        internal static byte defaultAlpha = 150;

        internal static string defaultText = "";

        /// <summary>
        /// Static, so every chart shares one cache.
        /// </summary>
        internal static OhlcData[] cachedData = null;
        #endregion

    }
    public class SearchGridSelectionChangedEventArgs
    {
        public SecurityInfo SelectedSearchResult;
        public int Index;

        public SearchGridSelectionChangedEventArgs()
        {
            // An index of -1 together with a null result means nothing is selected.
            Index = -1;
            SelectedSearchResult = null;
        }
    }
}
