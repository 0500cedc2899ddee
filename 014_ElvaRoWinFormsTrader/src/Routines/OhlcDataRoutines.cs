/*
 * Turns arrays of OHLC bars into one value array per field, and reads delimited text files into
 * bars sorted oldest first. ReadOhlcDataFromTxtFile finds the header row and maps each column to a
 * field. It then guesses the date layout from the first data row and passes that layout to
 * GetDateTimeFromString for every row. GetMinimumIntervalSeconds and the field extractors take
 * such bar arrays as input. Each extractor returns null for null input and an empty array for an
 * empty one, with one element per bar, in the same order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Trader.Routines
{
    /// <summary>
    /// Various routines used for working with OHLC data
    /// </summary>
    public partial class OhlcDataRoutines
    {
        /// <summary>
        /// Returns array of Close-values of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetCloseValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] close = new double[count];
            for (int i = 0; i < count; i++)
                close[i] = data[i].Close;
            return close;
        }

        /// <summary>
        /// Returns array of High-values of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetHighValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] high = new double[count];
            for (int i = 0; i < count; i++)
                high[i] = data[i].High;
            return high;
        }

        /// <summary>
        /// Returns array of Low-values of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetLowValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] low = new double[count];
            for (int i = 0; i < count; i++)
                low[i] = data[i].Low;
            return low;
        }

        /// <summary>
        /// Returns array of Open-values of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetOpenValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] open = new double[count];
            for (int i = 0; i < count; i++)
                open[i] = data[i].Open;
            return open;
        }
        
        /// <summary>
        /// Returns array of volumes of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetVolumeValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] vols = new double[count];
            for (int i = 0; i < count; i++)
                vols[i] = data[i].Volume;
            return vols;
        }

        /// <summary>
        /// Returns array of open interest values of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double[] GetOpenInterestValuesFromOhlcData(OhlcData[] data)
        {
            if (data == null)
                return null;
            int count = data.Length;
            double[] values = new double[count];
            for (int i = 0; i < count; i++)
                values[i] = data[i].OpenInterest;
            return values;
        }

        /// <summary>
        /// Any field other than Open, High and Low, including values added to OhlcField later,
        /// returns Close.
        /// </summary>
        internal static double GetOhlcValue(ref OhlcData point, OhlcField field)
        {
            if (field == OhlcField.Open)
                return point.Open;
            else if (field == OhlcField.High)
                return point.High;
            else if (field == OhlcField.Low)
                return point.Low;
            else return point.Close;
        }

        internal static OhlcData[] ReadOhlcDataFromTxtFile(string fileName, char delimiter = ',')
        {
            string[] lines = System.IO.File.ReadAllLines(fileName);
            // A file needs at least a header line and one data line.
            if (lines == null || lines.Length < 2)
                return null;
            int idxOpen = -1;
            int idxClose = -1;
            int idxHigh = -1;
            int idxLow = -1;
            int idxVolume = -1;
            int idxOpenInterest = -1;
            int idxDateTime = -1;
            int count = lines.Length;    

            //Search for data
            int dataLineIdx = -1;
            // The header is the first line whose uppercased text contains all four price tokens,
            // and any lines before it are skipped. The Definitions tokens can only match if they
            // are uppercase, because the line is uppercased first.
            for (int i = 0; i < count; i++)
            {   
                string ll = lines[i].ToUpper();
                if (ll.Contains(Definitions.dtOpen) && ll.Contains(Definitions.dtHigh) && ll.Contains(Definitions.dtLow) && ll.Contains(Definitions.dtClose))
                {
                    dataLineIdx = i;
                    break;
                }
            }
            if (dataLineIdx < 0)
                return null;
            string[] ss = lines[dataLineIdx].Split(delimiter);

            //Reading header info
            for (int i = 0; i < ss.Length; i++)
            {
                // Order matters because a column is taken by the first test it passes. A header
                // containing the open token is taken as Open before the open-interest test runs.
                // If two columns pass the same test, the later column's index wins.
                string s = ss[i].ToUpper();
                if (s.Contains(Definitions.dtDate) || s.Contains(Definitions.dtTime) || s.Contains(Definitions.dtTimestamp))
                    idxDateTime = i;
                else if (s.Contains(Definitions.dtVolume) || s.Contains(Definitions.dtVol))
                    idxVolume = i;
                else if (s.Contains(Definitions.dtOpen))
                    idxOpen = i;
                else if (s.Contains(Definitions.dtClose) || s.Contains(Definitions.dtLast))
                    idxClose = i;
                else if (s.Contains(Definitions.dtHigh))
                    idxHigh = i;
                else if (s.Contains(Definitions.dtLow))
                    idxLow = i;
                else if (s.Contains(Definitions.dtOpenInterest) || s.Contains(Definitions.dtInt))
                    idxOpenInterest = i;
            }
            int count2 = count - dataLineIdx - 1;
            for (int i = count - 1; i > dataLineIdx + 1; i--)
                if (lines[i].Length == 0)
                    count2--;
            OhlcData[] values = new OhlcData[count2];
            int idx = 0;

            string dateFormat = "";
            // The date column must exist and hold at least nine characters. For example,
            // "05/03/2021" has '/' at index 2 and a digit at index 8, so it is read as
            // day-month-year. "2021-03-05" has a digit at index 2, so it is read as
            // year-month-day.
            string[] tt = lines[dataLineIdx + 1].Split(delimiter);
            if (!char.IsDigit(tt[idxDateTime][2]) && char.IsDigit(tt[idxDateTime][8]))
                dateFormat = Definitions.formatDMY;
            else dateFormat = Definitions.formatYMD;

            for (int i = dataLineIdx + 1; i < count2 + dataLineIdx + 1; i++)
            {    
                string[] strings = lines[i].Split(delimiter);
                values[idx] = new OhlcData();
                if (idxDateTime >= 0)
                    values[idx].DateTime = GetDateTimeFromString(strings[idxDateTime], dateFormat);
                if (idxOpen >= 0)
                    values[idx].Open = Double.Parse(strings[idxOpen], CultureInfo.InvariantCulture);
                if (idxClose >= 0)
                    values[idx].Close = Double.Parse(strings[idxClose], CultureInfo.InvariantCulture);
                if (idxHigh >= 0)
                    values[idx].High = Double.Parse(strings[idxHigh], CultureInfo.InvariantCulture);
                if (idxLow >= 0)
                    values[idx].Low = Double.Parse(strings[idxLow], CultureInfo.InvariantCulture);
                if (idxVolume >= 0)
                    values[idx].Volume = (ulong)Double.Parse(strings[idxVolume], CultureInfo.InvariantCulture);
                if (idxOpenInterest >= 0)
                    values[idx].OpenInterest = (ulong)Double.Parse(strings[idxOpenInterest], CultureInfo.InvariantCulture);
                idx++;
            }
            //make sure that values are in ascending order
            if (values[0].DateTime > values[count2 - 1].DateTime)
                return values.Reverse().ToArray();
            return values;
        }

        internal static DateTime GetDateTimeFromString(string input, string dateFormat)
        {
            int y, m, d;
            // y, m and d are indexes into the split date parts. Month is always the middle part.
            if (dateFormat == Definitions.formatDMY)
            {
                y = 2; m = 1; d = 0;
            }
            else
            {
                y = 0; m = 1; d = 2;
            }
            bool containsTime = input.IndexOf(':') >= 0;
            // When a time is present, the first and last characters are stripped on the assumption
            // that they are quotes. For example, "\"2021-03-05 14:30:00\"" becomes 2021-03-05
            // 14:30:00.
            if (containsTime)
                input = input.Substring(1, input.Length - 2);
            string[] ss;
            if (input.Contains('-'))
                ss = input.Split('-');
            else ss = input.Split('/');
            // Two- and three-digit years are both offset by 2000, so "21" and "021" give 2021.
            int year = Int32.Parse(ss[y]);
            if (ss[y].Length == 3)
                year += 2000;
            else if (ss[y].Length == 2)
                year += 2000;
            int month = Int32.Parse(ss[m]);
            int day;
            // The day part can still carry the time, as in "05 14:30:00", so only its leading one
            // or two characters are parsed.
            if (ss[d].Length >= 2)
                day = Int32.Parse(ss[d].Substring(0, 2));
            else day = Int32.Parse(ss[d].Substring(0, 1));
            // A day of zero is turned into the first of the month so the DateTime constructor does
            // not throw.
            if (day == 0)
                day = 1;
            int hour = 0;
            int minute = 0;
            int second = 0;
            if (containsTime)
            {
                // The whole string is split on colons. For example, "2021-03-05 14:30:00" gives
                // "2021-03-05 14", "30" and "00", and the hour is the text after the space in the
                // first piece. A PM marker in the seconds piece adds 12 to hours below 12, so
                // "02:15:00 PM" becomes 14:15:00.
                string[] tt = input.Split(':');
                if (tt.Length > 1)
                {
                    hour = Int32.Parse(tt[0].Split(' ')[1]);
                    minute = Int32.Parse(tt[1]);
                    if (tt[2].Length >= 2)
                        second = Int32.Parse(tt[2].Substring(0, 2));
                    else second = Int32.Parse(tt[2].Substring(0, 1));
                    if (tt[2].Contains(Definitions.dtPM) && hour < 12)
                        hour += 12;
                }
            }
            return new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Calculates the minimum time interval in seconds in the given OHLC data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int GetMinimumIntervalSeconds(OhlcData[] data)
        {
            // Int32.MaxValue is returned when there are fewer than two bars.
            int minT = Int32.MaxValue;
            int count = data.Length;
            for (int i = 1; i < count; i++)
            {
                // Gaps are made absolute, so ascending and descending data give the same result.
                // Each gap is truncated to whole seconds.
                int d = (int)(data[i].DateTime - data[i - 1].DateTime).TotalSeconds;
                if (d < 0)
                    d = -d;
                if (d < minT)
                    minT = d;
            }
            return minT;
        }
    }
}
