using System;
using System.IO;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.Routines;
using Xunit;

namespace ElvaRo.WinForms.Trader.Tests
{
    /// <summary>
    /// The CSV reader behind TradingChart.GetOhlcDataFromFile: header detection, column names and
    /// order, date formats.
    /// </summary>
    public class OhlcDataFileTests
    {
        static OhlcData[] Read(string text, char delimiter = ',')
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, text);
                return OhlcDataRoutines.ReadOhlcDataFromTxtFile(file, delimiter);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ReadsColumnsByHeaderNameAndPutsRowsInAscendingOrder()
        {
            OhlcData[] data = Read(
                "Date,Open,High,Low,Close,Volume,OI\n" +
                "2020-01-03,11,13,10,12,2000,7\n" +
                "2020-01-02,10,12,9,11,1500,6\n");

            Assert.Equal(2, data.Length);
            Assert.Equal(new DateTime(2020, 1, 2), data[0].DateTime);
            Assert.Equal(new DateTime(2020, 1, 3), data[1].DateTime);
            Assert.Equal(11, data[1].Open);
            Assert.Equal(13, data[1].High);
            Assert.Equal(10, data[1].Low);
            Assert.Equal(12, data[1].Close);
            Assert.Equal(2000UL, data[1].Volume);
            Assert.Equal(7UL, data[1].OpenInterest);
        }

        [Fact]
        public void FindsTheHeaderBelowOtherLinesAndTakesOtherColumnNamesAndDelimiters()
        {
            // Day-first dates, "Time" for the date, "Vol" for the volume, columns in another
            // order, a title line above the header and a trailing blank line.
            OhlcData[] data = Read(
                "Prices of ACME\n" +
                "Time;Close;Vol;Low;High;Open\n" +
                "30/01/2020;5.5;100;5;6;5.25\n" +
                "31/01/2020;6.5;200;6;7;6.25\n" +
                "\n", ';');

            Assert.Equal(2, data.Length);
            Assert.Equal(new DateTime(2020, 1, 31), data[1].DateTime);
            Assert.Equal(6.5, data[1].Close);
            Assert.Equal(200UL, data[1].Volume);
            Assert.Equal(6, data[1].Low);
            Assert.Equal(7, data[1].High);
            Assert.Equal(6.25, data[1].Open);
        }

        [Fact]
        public void ReadsTimeOfDayFromQuotedTimestamps()
        {
            OhlcData[] data = Read(
                "Timestamp,Open,High,Low,Close\n" +
                "\"2020-01-02 03:15:20 PM\",1,2,0.5,1.5\n" +
                "\"2020-01-02 11:05:00 AM\",1,2,0.5,1.5\n");

            Assert.Equal(new DateTime(2020, 1, 2, 11, 5, 0), data[0].DateTime);
            Assert.Equal(new DateTime(2020, 1, 2, 15, 15, 20), data[1].DateTime);
        }

        [Fact]
        public void FileWithoutPriceHeaderGivesNull()
        {
            Assert.Null(Read("Date,Price\n2020-01-02,5\n2020-01-03,6\n"));
        }

        [Fact]
        public void MinimumIntervalIsTheSmallestGapBetweenBars()
        {
            var data = new[]
            {
                new OhlcData { DateTime = new DateTime(2020, 1, 1) },
                new OhlcData { DateTime = new DateTime(2020, 1, 1, 0, 5, 0) },
                new OhlcData { DateTime = new DateTime(2020, 1, 1, 1, 0, 0) },
            };
            Assert.Equal(300, OhlcDataRoutines.GetMinimumIntervalSeconds(data));
        }
    }
}
