using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.DataProviders;
using Xunit;

namespace ElvaRo.WinForms.Trader.Tests
{
    /// <summary>
    /// OpenSymbol's fetch through a web data provider, against the local stand-in of
    /// stubs/PriceDataServer, and the providers' parsing of their replies.
    /// </summary>
    public class DataProviderTests : IDisposable
    {
        readonly DataRequestType savedRequestType = Definitions.dataRequestType;
        readonly string savedUrl = Definitions.AlphaVantageUrl;

        public void Dispose()
        {
            Definitions.dataRequestType = savedRequestType;
            Definitions.AlphaVantageUrl = savedUrl;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static void Fetch(DataAwareControl control, string symbol, out OhlcData[] data, out int interval, out string message)
        {
            OhlcData[] d = null; int i = 0; string m = null;
            var done = new ManualResetEvent(false);
            control.FetchDataForRange(symbol, new DateTime(2020, 1, 1), new DateTime(2020, 3, 31), (a, b, c) => { d = a; i = b; m = c; done.Set(); });
            Assert.True(done.WaitOne(20000));
            data = d; interval = i; message = m;
        }

        [Fact]
        public void OpenSymbolFetchesDailyBarsFromTheAlphaVantageProvider()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(DataProviderTests).Assembly.Location), "Data");
            using (var server = new PriceDataServer.PriceDataServer(folder, FreePort()))
            {
                server.Start();
                Definitions.AlphaVantageUrl = server.Url;
                Definitions.dataRequestType = DataRequestType.Csv;
                var control = new DataAwareControl();
                control.SetProvider(DataProvider.AlphaVantage);

                Fetch(control, "MSFT", out OhlcData[] data, out int interval, out string message);
                Assert.Equal(4, data.Length);
                Assert.Equal(new DateTime(2020, 2, 3), data[0].DateTime);
                Assert.Equal(new DateTime(2020, 3, 6), data[3].DateTime);
                Assert.Equal(10.8, data[3].Close);
                Assert.Equal(1300UL, data[3].Volume);
                Assert.Equal(86400, interval);

                // The service answers an unknown symbol with an error status.
                Fetch(control, "NONE", out data, out interval, out message);
                Assert.Null(data);
                Assert.Contains("WebException", message);
            }
        }

        /// <summary>A provider of the program's user: serves one bar for any symbol.</summary>
        public class OneBarProvider : TradingDataProvider
        {
            public override DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end, out OhlcData[] ohlcData, out string errorMessage)
            {
                ohlcData = new[] { new OhlcData { DateTime = begin, Close = symbol.Length } };
                errorMessage = "";
                return DataFetchStatus.OK;
            }
        }

        [Fact]
        public void UserDefinedProviderIsUsedOnlyWhenOneIsGiven()
        {
            var control = new DataAwareControl();
            control.SetProvider(DataProvider.UserDefined);
            Fetch(control, "ABC", out OhlcData[] data, out _, out string message);
            Assert.Null(data);
            Assert.Equal("Security API has to be specified first.", message);

            control.SetProvider(DataProvider.UserDefined, new OneBarProvider());
            Fetch(control, "ABC", out data, out _, out message);
            Assert.Equal(3, data[0].Close);
        }

        [Fact]
        public void AlphaVantageCsvDailyRowsAreScaledByCloseOverAdjustedCloseAndIntradayRowsKeepTheirTime()
        {
            Definitions.dataRequestType = DataRequestType.Csv;
            var status = new AlphaVantageDataProvider().ParseStringData(
                "timestamp,open,high,low,adjusted_close,close,volume\n" +
                "2020-01-03,10,12,8,5,10,300\n" +
                "2020-01-02 09:35:00,4,5,3,4.5,100\n", out OhlcData[] data, out string error, out IntradayInfo info);

            Assert.Equal(DataParseStatus.OK, status);
            Assert.Equal(new DateTime(2020, 1, 2, 9, 35, 0), data[0].DateTime);
            Assert.Equal(4.5, data[0].Close);
            Assert.Equal(100UL, data[0].Volume);
            Assert.Equal(new DateTime(2020, 1, 3), data[1].DateTime);
            Assert.Equal(20, data[1].Open);
            Assert.Equal(24, data[1].High);
            Assert.Equal(10, data[1].Close);
            Assert.Equal(300UL, data[1].Volume);

            // TIME_SERIES_DAILY, WEEKLY and MONTHLY rows have six columns, with no adjusted close.
            Assert.Equal(DataParseStatus.OK, new AlphaVantageDataProvider().ParseStringData(
                "timestamp,open,high,low,close,volume\n2020-01-06,11,13,9,12,400\n", out data, out error, out info));
            Assert.Equal(11, data[0].Open);
            Assert.Equal(12, data[0].Close);
            Assert.Equal(400UL, data[0].Volume);
        }

        [Fact]
        public void AlphaVantageErrorRepliesAreReported()
        {
            Definitions.dataRequestType = DataRequestType.Csv;
            var provider = new AlphaVantageDataProvider();
            Assert.Equal(DataParseStatus.DataContainsErrorMessage,
                provider.ParseStringData("{\"Error Message:\" \"Invalid API call\"}", out _, out string error, out _));
            Assert.Contains("Invalid API call", error);
            Assert.Equal(DataParseStatus.DataContainsErrorMessage,
                provider.ParseStringData("header\n{ Note: call frequency,,,,,\n", out _, out error, out _));
            Assert.Equal("Only one query can be handled per minute", error);
            Assert.Equal(DataParseStatus.TooShortData, provider.ParseStringData("header\n", out _, out _, out _));
        }

        [Fact]
        public void AlphaVantageSearchKeepsCommasInsideQuotedNames()
        {
            SecurityInfo[] found = new AlphaVantageDataProvider().ParseSearchResponse(
                "symbol,name,type,region,marketOpen,marketClose,timezone,currency,matchScore\n" +
                "TSCO.LON,\"Tesco, PLC\",Equity,United Kingdom,08:00,16:30,UTC+01,GBX,0.7273\n");

            Assert.Single(found);
            Assert.Equal("TSCO.LON", found[0].Symbol);
            Assert.Equal("Tesco, PLC", found[0].Name);
            Assert.Equal("United Kingdom", found[0].Region);
            Assert.Equal("UTC+01", found[0].TimeZone);
            Assert.Equal("GBX", found[0].Currency);
            Assert.Equal("No security found", new AlphaVantageDataProvider().ParseSearchResponse("header\n")[0].Name);
        }

        [Fact]
        public void WorldTradingDataCsvSkipsTwoHeaderLinesAndReadsOpenCloseHighLow()
        {
            Definitions.dataRequestType = DataRequestType.Csv;
            var status = new WorldTradingDataProvider().ParseStringData(
                "MSFT\nDate,Open,Close,High,Low,Volume\n2020-01-02,1,2,3,0.5,10\n2020-01-03,2,,3,1,10\n", out OhlcData[] data, out string error, out _);

            Assert.Equal(DataParseStatus.OK, status);
            Assert.Single(data);
            Assert.Equal(new DateTime(2020, 1, 2), data[0].DateTime);
            Assert.Equal(1, data[0].Open);
            Assert.Equal(2, data[0].Close);
            Assert.Equal(3, data[0].High);
            Assert.Equal(0.5, data[0].Low);
            Assert.Equal("Bad number format received", error);
        }

        [Fact]
        public void MarketStackErrorReplyIsReported()
        {
            var status = new MarketStackDataProvider().ParseStringData("{\"error\":\"invalid_api_key\"}", out _, out string error, out _);
            Assert.Equal(DataParseStatus.DataContainsErrorMessage, status);
            Assert.Contains("invalid_api_key", error);
        }

        /// <summary>A user's provider configured through its constructor: serves one bar at the given close.</summary>
        public class FixedCloseProvider : TradingDataProvider
        {
            readonly double close;
            public FixedCloseProvider(double close) { this.close = close; }
            public override DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end, out OhlcData[] ohlcData, out string errorMessage)
            {
                ohlcData = new[] { new OhlcData { DateTime = begin, Close = close } };
                errorMessage = "";
                return DataFetchStatus.OK;
            }
        }

        [Fact]
        public void UserDefinedProviderIsTheInstanceGivenWithItsSettings()
        {
            var control = new DataAwareControl();
            control.SetProvider(DataProvider.UserDefined, new FixedCloseProvider(42.5));
            Fetch(control, "ABC", out OhlcData[] data, out _, out string message);
            Assert.Equal(42.5, data[0].Close);
        }
    }
}
