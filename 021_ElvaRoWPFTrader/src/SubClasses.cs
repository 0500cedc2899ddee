using System;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader
{
    #region --  Subclasses  ---
    #region --- Public ---
    /// <summary>
    /// Encapsulation of color scheme settings.
    /// </summary>
    public class AppearanceSettings
    {
        #region --- main appearance ---
        public Color BackgroundColor;
        public Color ForegroundColor;
        public Color GraphBackgroundColor;
        public Color CandleUpColor;
        public Color CandleDownColor;
        public Color LineSeriesColor;
        public Color AreaFillColor;
        public Color CursorLabelsFillColor;
        public Color CursorLabelsTextColor;
        public Color CursorHairCrossColor;
        public Color GridLineColor;
        public Color AxisLabelsColor;
        public Color AxisMajorTicksColor;
        public Color AxisMinorTicksColor;
        public Color CursorTrackingPointColor;
        public Color AxisColor;
        public Color AxisTitleColor;
        public Color GraphBorderColor;
        public Color ChartTitleColor;
        #endregion

        #region --- indicator ---
        //Because there are different subseries colors, they need to be an array
        //so they can be assigned easier
        public Color[] MovingAverageColors;
        public Color MovingAverageBlendColor;
        public Color OverlayLineColor;
        public Color RsiColor;
        public Color RsiLowColor;
        public Color RsiHighColor;
        public Color VolumeIndicatorColor;

        //MACD indicator
        public Color MacdBaseLineColor;
        public Color MacdHistogramPositiveStrong;
        public Color MacdHistogramPositiveWeak;
        public Color MacdHistogramNegativeStrong;
        public Color MacdHistogramNegativeWeak;

        //BollingerBand indicator
        public Color BollingerBandFillColor;
        public Color BollingerBandLineColor;

        //Miscellaneous
        public Color DrawingToolFillColor;
        #endregion

        #region --- UI colors ---
        public Color UITextColor;
        public Color UIButtonColor;


        //Menus
        public Color MenuBackground;
        public Color MenuForeground;
        public Color MenuButtonSelection;
        public Color MenuBorder; 
        public Color MenuSelection;
        public Color MenuSelectionBorder; 
        public Color MenuSelectionText; 
        #endregion

        #region --- other ---
        public Color BasicLine;
        public Color HistogramStandard;
        public Color IndicatorBlue;
        public Color IndicatorCyan;
        public Color IndicatorGreen;
        public Color IndicatorOrange;
        public Color IndicatorPale;
        public Color IndicatorRed;
        public Color IndicatorSignalDark;
        public Color IndicatorSignalLight;
        public Color MovingAverageBlue;
        public Color MovingAverageCyan;
        public Color MovingAveragePink;
        public Color MovingAverageYellow;
        public Color OverlayPale;
        public Color LowerLine;
        public Color UpperLine;
        #endregion

    }//end class

    #region --- Financial ---

    /// <summary>
    /// Information about a security.
    /// </summary>
    public class SecurityInfo
    {
        /// <summary>
        /// Unique symbol for the security.
        /// </summary>
        public string Symbol { get => mSymbol; set => mSymbol = value; }

        /// <summary>
        /// Long name of the security.
        /// </summary>
        public string Name { get => mName; set => mName = value; }
        public string Currency { get => mCurrency; set => mCurrency = value; }
        public double Price { get => mPrice; set => mPrice = value; }
        public string ExchangeShort { get => mExchangeShort; set => mExchangeShort = value; }
        public string ExchangeLong { get => mExchangeLong; set => mExchangeLong = value; }
        public string Type { get => mType; set => mType = value; }
        public string Region { get => mRegion; set => mRegion = value; }
        public string TimeZone { get => mTimeZone; set => mTimeZone = value; }

        #region ToString
        /// <summary>
        /// Formats a string containing the name, exchange and symbol.
        /// </summary>
        /// <returns>Formatted to this type of string: Microsoft Corp. (NASDAQ: MSFT)</returns>
        public override string ToString()
        {
            //If no exchange available, print out region
            var symbol = Symbol == "" ? "" : " (" + Symbol + ")";
            var currency = Currency == "" ? "" : " [" + Currency + "] ";

            string exchange = "";
            // The long exchange name is preferred, and Region is used only when ExchangeLong is
            // null or empty.
            if (ExchangeLong != null && ExchangeLong != "")
            {
                exchange = " - " + ExchangeLong + ".";
            }
            else if (Region != null && Region != "")
            {
                exchange = " - " + Region + ".";
            }

            return string.Format("{0} {1}{2}{3}", Name, symbol, currency, exchange);
        }
        #endregion
        #region private fields
        string mSymbol;
        string mName;
        string mCurrency;
        double mPrice;
        string mExchangeShort;
        string mExchangeLong;
        string mType;
        string mRegion;
        string mTimeZone;
        #endregion
    }//end class
    #endregion

    #endregion
    #endregion

    #region --  Visual classes  ---
    #region --- Public ---
    /// <summary>
    /// Base type for non-visual chart objects that need dependency-property support.
    /// </summary>
    public abstract class VisualObject : DependencyObject
    {
        #region constructor
        protected VisualObject() : base() { }
        #endregion
    }
    #endregion
    #endregion
}//end Namespace
