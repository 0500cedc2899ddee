using System;
using System.Drawing;
using System.Linq;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Process-wide settings shared by every chart instance.
    /// </summary>
    public partial class Definitions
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

        /// <summary>
        /// Key of the web data provider's service, set by SetRestApiKey or UnlockService.
        /// </summary>
        internal static string sApiKey = "";

        /// <summary>
        /// Addresses of the web data providers. The program's .config file (appSettings under these
        /// names) may point them at another host, such as the stand-in of stubs/PriceDataServer.
        /// </summary>
        internal static string AlphaVantageUrl = Setting("AlphaVantageUrl", "https://www.alphavantage.co/");
        internal static string MarketStackUrl = Setting("MarketStackUrl", "http://api.marketstack.com/v1/");
        internal static string WorldTradingDataUrl = Setting("WorldTradingDataUrl", "http://api.worldtradingdata.com/api/v1/");
        #endregion

        #region Column names and date formats of price data files
        // Column names are compared with the upper-cased header line. A name that holds OPEN is
        // taken for the open price first, so the open interest column is found as OI or INT.
        internal const string dtDate = "DATE";
        internal const string dtTime = "TIME";
        internal const string dtTimestamp = "TIMESTAMP";
        internal const string dtOpen = "OPEN";
        internal const string dtHigh = "HIGH";
        internal const string dtLow = "LOW";
        internal const string dtClose = "CLOSE";
        internal const string dtLast = "LAST";
        internal const string dtVolume = "VOLUME";
        internal const string dtVol = "VOL";
        internal const string dtOpenInterest = "OI";
        internal const string dtInt = "INT";
        internal const string dtPM = "PM";

        internal const string formatYMD = "YMD";
        internal const string formatDMY = "DMY";
        #endregion

        #region Formats of large values: billions, millions, thousands, plain, and their suffixes
        internal const string dblU1D1S = "0,,,.#B";
        internal const string dblK1D1S = "0,,.#M";
        internal const string dblK1S = "0,K";
        internal const string dblK1D0S = "0.##";
        internal const string StrU1D1 = "B";
        internal const string StrK1D1 = "M";
        internal const string StrK1 = "K";
        internal const string StrK1D0 = "";
        #endregion

        #region Titles and labels of chart objects
        internal const string SimpleMovingAverage = "Simple Moving Average";
        internal const string Plus = "+";
        internal const string SizeChangeLine = "Segment size";
        internal const string SizeResetLine = "Segment size reset";
        internal const string SegmentValueLine = "Segment value";
        internal const string GridlineTitle = "Zero line";
        internal const string Fibonacci382 = "38.2%";
        internal const string Fibonacci500 = "50.0%";
        internal const string Fibonacci618 = "61.8%";
        internal const string Fibonacci764 = "76.4%";
        #endregion

        static string Setting(string name, string defaultValue)
        {
            return System.Configuration.ConfigurationManager.AppSettings[name] ?? defaultValue;
        }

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
