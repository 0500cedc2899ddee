/*
 * Fetches and parses market price data and security search results from a web API. The base class
 * supplies defaults that return no data, plus file and date helpers. The derived class builds a
 * request path from the date span, downloads it synchronously through one WebClient shared per
 * instance, and passes the text to ParseStringData, which turns CSV or JSON-like text into
 * OhlcData. A busy flag keeps overlapping calls off that client. The completion handlers and
 * AutoResetEvent are wired for async downloads, but requests here go through DownloadString, which
 * does not raise DownloadStringCompleted.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WinForms.Trader.DataProviders
{
    /// <summary>
    /// Each virtual member here returns null, an empty result or an error status, so a plain
    /// instance produces no prices until a derived provider overrides them.
    /// </summary>
    public class TradingDataProvider
    {
        // internal Data and helper data for local disk data storage
        private string _dataDir = "TraderData";
        /// <summary>
        /// A single WebClient serves every request made by this instance. WebClient cannot run two
        /// operations at once, which is why the derived class tracks a busy flag.
        /// </summary>
        protected WebClient _wc = new WebClient();
        /// <summary>
        /// Starts unsignaled; the derived completion handler sets it and SearchSecurity resets it,
        /// but nothing in this code waits on it.
        /// </summary>
        protected System.Threading.AutoResetEvent _signaler = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Holds the text delivered by the derived async completion handler; the synchronous paths
        /// return their text directly instead.
        /// </summary>
        internal string _sDataString = "";

        /// <summary>
        /// Base class for all Trading Data Providers
        /// </summary>
        public TradingDataProvider()
        {
            // Hooks the base's empty handler; it only runs for async downloads on _wc.
            _wc.DownloadStringCompleted += WebClientStringDownloadComplete;
        }

        /// <summary>
        /// Parse the API response and output ohlcData
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ohlcData"></param>
        /// <param name="errorMessage"></param>
        /// <param name="intradayInfo"></param>
        /// <returns></returns>
        public virtual DataParseStatus ParseStringData(string data, out OhlcData[] ohlcData, out string errorMessage, out IntradayInfo intradayInfo)
        {
            // The fallback reports DataContainsErrorMessage with an explanatory message, so
            // callers see an error rather than an empty success.
            intradayInfo = null;
            ohlcData = null;
            errorMessage = "No specific DataProvider object specified";
            return DataParseStatus.DataContainsErrorMessage;
        }

        /// <summary>
        /// Parse the Instrument Search
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public virtual SecurityInfo[] ParseSearchResponse(string response)
        {
            return null;
        }

        /// <summary>
        /// Process the results of async string download.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WebClientStringDownloadComplete(object sender, DownloadStringCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Fetch the URL and return result if successful
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="ohlcData"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public virtual DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end, out OhlcData[] ohlcData, out string errorMessage)
        {
            // Returns OK with null data, so an OK status alone does not prove that prices were
            // delivered.
            ohlcData = null;
            errorMessage = "";
            return DataFetchStatus.OK;
        }

        /// <summary>
        /// Search the security info
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public virtual SecurityInfo[] SearchSecurity(string searchText)
        {
            return null;
        }

        /// <summary>
        /// 
        /// File In/Out
        /// 
        /// </summary>

        public static void WriteStringToFile(string entry, string fileName)
        {
            // Appends the entry plus a newline, creating the file first if it is absent; the
            // directory in the path is not created.
            string path = fileName;
            StreamWriter sw = null;
            if (!File.Exists(path))
                sw = File.CreateText(path);
            else
                sw = File.AppendText(path);
            if (sw != null)
            {
                sw.WriteLine(entry);
                // Closing flushes the buffered text to disk and releases the file handle before
                // returning.
                sw.Close();
            }
        }

        /// <summary>
        /// Builds a cache file name from the span as 100-nanosecond UTC ticks, e.g.
        /// TraderData\_1d.json&lt;beginTicks&gt;_&lt;endTicks&gt;.txt for the two named provider
        /// types and TraderData\_1d.txt&lt;beginTicks&gt;_&lt;endTicks&gt;.txt otherwise.
        /// </summary>
        public string MakeFileName(DateTime begin, DateTime end)
        {
            string s = "_1d.txt";
            if (this is WorldTradingDataProvider)
                s = "_1d.json";
            else if (this is AlphaVantageDataProvider)
                s = "_1d.json";
            // The backslash separator is Windows-style; ".txt" is appended whatever suffix was
            // chosen above.
            return _dataDir + "\\" + s + begin.ToFileTimeUtc().ToString() + "_" + end.ToFileTimeUtc().ToString() + ".txt";
        }

        /// <summary>
        /// Basic DateTime parser from a string
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        protected DateTime ParseDateTime(string dateString)
        {
            // Time parts stay zero for date-only input, giving midnight.
            double nHr = 0;
            double nMin = 0;
            double nSec = 0;

            bool hasTime;
            // A colon means a time is present, and the string is assumed to be wrapped by one
            // character at each end, such as quotes: "\"2019-03-05 14:30:00\"" becomes 2019-03-05
            // 14:30:00.
            if (dateString.IndexOf(':') >= 0)
            {
                dateString = dateString.Substring(1, dateString.Length - 2);
                hasTime = true;
            }
            else
                hasTime = false;
            string[] subString;
            // Fields are read in year, month, day order, separated by either '-' or '/'.
            if (dateString.Contains('-'))
                subString = dateString.Split('-');
            else
                subString = dateString.Split('/');
            int nYr = int.Parse(subString[0]);
            // Two- or three-digit years get 2000 added, so "19" becomes 2019; four-digit years are
            // used as is.
            if (subString[0].Length == 3)
                nYr += 2000;
            else if (subString[0].Length == 2)
                nYr += 2000;
            int nMonth = int.Parse(subString[1]);
            int nSep;
            // The third field may carry the time, so only its first two characters are the day:
            // "05 14:30:00" gives 5.
            if (subString[2].Length >= 2)
                nSep = int.Parse(subString[2].Substring(0, 2));
            else
                nSep = int.Parse(subString[2].Substring(0, 1));
            // A day of 0 is raised to 1 so the DateTime constructor accepts it.
            if (nSep == 0)
                nSep = 1;
            if (hasTime)
            {
                // Splitting the whole string on ':' gives ["2019-03-05 14","30","00"]; the hour is
                // the token after the space in the first part.
                string[] hms = dateString.Split(':');
                if (hms.Length > 1)
                {
                    nHr = int.Parse(hms[0].Split(' ')[1]);
                    nMin = int.Parse(hms[1]);

                    // Seconds longer than two characters, such as "05 PM", use the first two
                    // characters only.
                    if (hms[2].Length > 2)
                        nSec = int.Parse(hms[2].Substring(0, 2));
                    else
                        nSec = int.Parse(hms[2].Substring(0, 1));
                    // A PM marker adds 12 to hours below 12, e.g. 02:15:00 PM gives 14.
                    if (hms[2].Contains("PM") && nHr < 12)
                        nHr += 12;
                }
            }
            // int.Parse throws FormatException on non-digits, and the constructor throws
            // ArgumentOutOfRangeException for values such as month 13; the result has unspecified
            // Kind.
            return new DateTime(nYr, nMonth, nSep, (int)nHr, (int)nMin, (int)nSec);
        }
    }

    /// <summary>
    /// Concrete provider that fills in search, range fetch and parsing using the shared WebClient.
    /// </summary>
    public class WorldTradingDataProvider : TradingDataProvider
    {
        /// <summary>
        /// True while a DownloadString call is in progress on this instance; a second caller during
        /// that time is turned away with an error rather than queued.
        /// </summary>
        internal bool _busyCommunicating;

        /// <summary>
        /// Search any prices from provider
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public override SecurityInfo[] SearchSecurity(string searchText)
        {
            // Clears any earlier signal before the new request starts.
            _signaler.Reset();
            _wc.DownloadStringCompleted += WebClientStringDownloadComplete;
            SecurityInfo[] ret = null;

            // get a response
            string strHistoricalSymbol = @"symbol";
            string strSearchText = searchText;
            string strSearchby = "name";
            string strSortBy = "default";
            string strSortOrder = "default";
            string strOffset = "0";
            string strLimit = "10";
            string strScore = "score";
            // Requests at most 10 matches whose symbol begins with the search text, which is
            // inserted between double quotes as given, sorted by score; the result is a full URL,
            // so _wc.BaseAddress is not needed here.
            string searchPath = Definitions.WorldTradingDataUrl + "search?" + strHistoricalSymbol + "_begins_with(\"" + strSearchText + "\"),search_by(" + strSearchby + "),sort_by(" + strScore + "),offset(" + strOffset + "),limit(" + strLimit + ")" +
                                "&api_token=" + Definitions.sApiKey;
            // With both sort locals set to "default" these appends are skipped; any other value
            // adds an extra query parameter.
            if (strSortOrder != "default")
                searchPath = searchPath + "&sort_order=" + strSortOrder;
            if (strSortBy != "default")
                searchPath = searchPath + "&sort_by=" + strSortBy;

            string response = "";
            string errorMessage = "";
            // When the download fails or the client is busy, the method returns null instead of a
            // placeholder entry.
            if (WebCommunicationAvailable(searchPath, out response, out errorMessage))
            {
                // see if there is an error message available
                if (response.Contains("Mandatory parameters missing"))
                {
                    // The API's missing-parameters reply is turned into a single "No results"
                    // entry so the caller still gets a non-empty array.
                    ret = new SecurityInfo[1];
                    var tempinfo = new SecurityInfo();
                    tempinfo.Name = "No results";
                    ret[0] = tempinfo;
                }
                else
                    ret = ParseSearchResponse(response);
            }
            return ret;
        }

        /// <summary>
        /// Async version of dowbnload string
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WebClientStringDownloadComplete(object sender, DownloadStringCompletedEventArgs e)
        {
            // Reading e.Result rethrows if the async download failed or was cancelled, so the
            // signal is only set after a successful read.
            _sDataString = e.Result;
            _signaler.Set();
        }


        /// <summary>
        /// Send URL to API, send response to Data parser
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="ohlcData"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public override DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end, out OhlcData[] ohlcData, out string errorMessage)
        {
            DataFetchStatus dataFetchStatus = DataFetchStatus.OK;
            errorMessage = "";
            OhlcData[] data = null;
            ohlcData = null;
            // Number of bars requested for intraday calls; history requests ignore it.
            int cols = 10;

            // The span is truncated to whole days, so 36 hours gives 1 and 5 hours gives 0.
            int nDays = (int)(end - begin).TotalDays;
            // Lowercased enum name of the global request type, e.g. Csv gives "csv", sent as the
            // format parameter.
            string resolutionString = Definitions.dataRequestType.ToString().ToLower();

            int nRange = (int)(end - begin).TotalDays;
            string resolution;
            // Spans of 30 days or more always use history. From 1 to 29 days the choice depends on
            // whether end's day-of-month equals today's: if it does, 60 intraday bars are
            // requested. Shorter spans use intraday: 5 bars above 60 minutes (e.g. 3 hours) and 1
            // bar otherwise (e.g. 45 minutes).
            if (nRange > 1825)
                resolution = "history";
            else if (nRange > 365)
                resolution = "history";
            else if (nRange >= 30)
            {
                resolution = "history";
                cols = 60;
            }
            else if (nRange >= 1)
            {
                // Compares only the day-of-month numbers, not the full dates.
                if (end.Day != DateTime.Now.Day)
                    resolution = "history";
                else
                    resolution = "intraday";
                cols = 60;
            }
            else if ((end - begin).TotalMinutes > 60)
            {
                resolution = "intraday";
                cols = 5;
            }
            else
            {
                resolution = "intraday";
                cols = 1;
            }

            // Raises sub-day spans to a range of 1 so the API never receives range=0.
            if (nDays < 1)
            {
                nDays = 1;
            }

            // Relative path, resolved against the BaseAddress set below, e.g.
            // 1/intraday?symbol=X&format=csv&range=1&api_token=...&output=bars&sort=-date&entries=5.
            string requestPath = "1/" + resolution + "?symbol=" + symbol + "&format=" + resolutionString + "&range=" + nDays + "&api_token=" + Definitions.sApiKey;
            if (resolution == "history")
            {
                // Dates are sent as yyyy-MM-dd with zero padding, e.g. 2019-03-05.
                requestPath += "&date_from=" + begin.Year.ToString() + "-" + begin.Month.ToString("00") + "-" + begin.Day.ToString("00");
                requestPath += "&date_to=" + end.Year.ToString() + "-" + end.Month.ToString("00") + "-" + end.Day.ToString("00");
            }
            else if (resolution == "intraday")
            {
                requestPath += "&output=bars&sort=-date" + "&entries=" + cols;
            }

            // now find the data and parsew it
            DataParseStatus dps = DataParseStatus.OK;
            string sErrorMessage = "";
            IntradayInfo ii;
            string sData = "";
            // Must be assigned before the download so the relative requestPath resolves to the API
            // host.
            _wc.BaseAddress = Definitions.WorldTradingDataUrl;
            if (WebCommunicationAvailable(requestPath, out sData, out sErrorMessage))
            {
                // The parse status is translated one-to-one into the matching fetch status;
                // ohlcData receives whatever the parser produced.
                dps = ParseStringData(sData, out data, out sErrorMessage, out ii);
                if (dps == DataParseStatus.DataContainsErrorMessage)
                {
                    errorMessage = sErrorMessage;
                    dataFetchStatus = DataFetchStatus.DataContainsErrorMessage;
                }
                else if (dps == DataParseStatus.TooShortData)
                    dataFetchStatus = DataFetchStatus.TooShortData;
                else if (dps == DataParseStatus.OK)
                {
                    // Only this exact daily-limit text is passed to the caller while the status
                    // stays OK; any other message accompanying an OK parse is dropped.
                    if (sErrorMessage == "You have reached the api call limit for a day. Please contact info@worldtradingdata.com or purchase another plan.")
                        errorMessage = sErrorMessage;
                    dataFetchStatus = DataFetchStatus.OK;
                }
            }
            else
            {
                // Covers both a WebException and the busy rejection, each reported as WebException
                // with null data.
                errorMessage = sErrorMessage;
                dataFetchStatus = DataFetchStatus.WebException;
            }
            ohlcData = data;
            return dataFetchStatus;
        }

        /// <summary>
        /// Send string data to URL, send response to Critical Data parser JSON/CSV
        /// </summary>
        /// <param name="urlPath"></param>
        /// <param name="data"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private bool WebCommunicationAvailable(string urlPath, out string data, out string errorMessage)
        {
            data = "";
            errorMessage = "";
            bool isOk = true;

            // Checking and setting the flag around the blocking call keeps a second request off
            // the shared WebClient.
            if (!_busyCommunicating)
            {
                _busyCommunicating = true;

                try
                {
                    // Blocks until the whole response has arrived; a relative path is combined
                    // with _wc.BaseAddress.
                    data = _wc.DownloadString(urlPath);
                    _busyCommunicating = false;
                }
                catch (WebException we)
                {
                    // The message and inner exception text are joined with a newline for display.
                    errorMessage = we.Message + "\n" + we.InnerException;
                    isOk = false;
                    _busyCommunicating = false;
                }
            }
            else
            {
                // No request is attempted; the caller sees false with this message.
                errorMessage = "Web Communication busy, standing by";
                isOk = false;
            }
            return isOk;
        }

        /// <summary>
        /// Parse Search Response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public override SecurityInfo[] ParseSearchResponse(string response)
        {
            // The response is CSV text: piece 0 is a header and the last piece follows the
            // trailing newline, so pieces 1 through n-2 are records. For example, "H\nA\nB\n"
            // gives 4 pieces and 2 records.
            string[] securities = response.Split('\n');
            if (securities == null)
                return null;
            // Fewer than three pieces means no record lines, so a single "No Results Found" entry
            // is returned.
            if (securities.Length < 3)
            {
                SecurityInfo[] noneInfo = new SecurityInfo[1];
                noneInfo[0] = new SecurityInfo();
                noneInfo[0].Name = "No Results Found";
                return noneInfo;
            }
            int numArrays = securities.Length;
            SecurityInfo[] retInfoArray = new SecurityInfo[numArrays - 2];

            for (int j = 0, k = 1; k < numArrays - 1; ++k, ++j)
            {
                string s = securities[k];
                int length = s.Length;
                string[] info = new string[6];
                string tempString = "";
                int tempCount = 0;
                // Hand-rolled tokenizer expecting six fields per record. A quoted field runs to
                // the next quote, and the index then moves past the closing quote and its comma,
                // so commas inside quotes stay in the field; an unquoted field runs to the next
                // comma, or to the end of the line for the last field. Example: AAPL,"Apple,
                // Inc.",USD gives AAPL, Apple, Inc. and USD.
                for (int i = 0; i < length; ++i)
                {
                    if (s[i] == '"')
                    {
                        int tempIndex = s.IndexOf('"', i + 1);
                        tempString = s.Substring(i + 1, tempIndex - i - 1);
                        info[tempCount++] = tempString;
                        i = tempIndex + 1;
                    }
                    else
                    {
                        int tempIndex = s.IndexOf(',', i);
                        if (tempIndex == -1)
                        {
                            tempString = s.Substring(i, length - i);
                            info[tempCount++] = tempString;
                            break;
                        }
                        tempString = s.Substring(i, tempIndex - i);
                        info[tempCount++] = tempString;
                        i = tempIndex;
                    }
                }
                retInfoArray[j] = new SecurityInfo();
                // Fields absent from a short record remain null and are stored as empty strings.
                retInfoArray[j].Symbol = (info[0] != null) ? info[0] : "";
                retInfoArray[j].Name = (info[1] != null) ? info[1] : "";
                retInfoArray[j].Currency = (info[2] != null) ? info[2] : "";
                double price;
                // Parsed with the invariant culture; a missing or unparsable price becomes 0.
                if (double.TryParse(info[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out price))
                {
                    retInfoArray[j].Price = price;
                }
                else
                    retInfoArray[j].Price = 0;
                retInfoArray[j].ExchangeLong = (info[4] != null) ? info[4] : "";
                retInfoArray[j].ExchangeShort = (info[5] != null) ? info[5] : "";
            }
            return retInfoArray;
        }

        /// <summary>
        /// Parse Response String to OHLCV
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ohlcData"></param>
        /// <param name="errorMessage"></param>
        /// <param name="intradayInfo"></param>
        /// <returns></returns>
        public override DataParseStatus ParseStringData(string data, out OhlcData[] ohlcData, out string errorMessage, out IntradayInfo intradayInfo)
        {
            #region Setup
            intradayInfo = new IntradayInfo();
            ohlcData = null;
            errorMessage = "";
            // Null or empty input counts as too short, with intradayInfo left as an empty object.
            if ((data == null) || (data.Length == 0))
            {
                return DataParseStatus.TooShortData;
            }
            // The API's rate-limit text is returned whole as the error message.
            if (data.Contains("You reached the rate limit of the free API plan."))
            {
                errorMessage = data;
                return DataParseStatus.DataContainsErrorMessage;
            }

            // The branch is chosen by the global request type, not by inspecting the text.
            if (Definitions.dataRequestType == DataRequestType.Csv)
            {
                string[] responseLines = data.Split('\n');
                if (responseLines == null)
                {
                    intradayInfo = null;
                    return DataParseStatus.TooShortData;
                }
                int numArrays = responseLines.Length;
                if (numArrays < 3)
                    return DataParseStatus.TooShortData;

                List<OhlcData> retList = new List<OhlcData>();
                // Starts at piece 2, skipping the first two lines, and stops before the last piece
                // after the trailing newline; 5 pieces yield rows 2 and 3.
                for (int i = 2; i < numArrays - 1; i++)
                {
                    var temp = responseLines[i].Split(',');
                    // Columns are read as date, open, close, high, low, volume. A row with an
                    // empty value cell is skipped and the error message set, but the overall
                    // status is still OK.
                    if (temp[1] != "" && temp[2] != "" && temp[3] != "" && temp[4] != "" && temp[5] != "")
                    {
                        retList.Add(new OhlcData
                        {
                            DateTime = ParseDateTime(temp[0]),
                            Open = double.Parse(temp[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Close = double.Parse(temp[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            High = double.Parse(temp[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Low = double.Parse(temp[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Volume = ulong.Parse(temp[5])
                        });
                    }
                    else
                    {
                        errorMessage = "Bad number format received";
                    }
                }
                ohlcData = retList.ToArray();
                return DataParseStatus.OK;
            }

            // love this hack. =) JSON
            data = data.Replace('}', '{');
            #endregion

            string[] responseArray = data.Split('{');
            if (responseArray == null)
            {
                intradayInfo = null;
                return DataParseStatus.TooShortData;
            }
            if (responseArray.Length < 2)
                return DataParseStatus.TooShortData;

        #region  JSON Magic
            List<OhlcData> ret = new List<OhlcData>();
            // The last three pieces are never examined.
            for (int i = 0; i < responseArray.Length - 3; i++)
            {
                string temp = responseArray[i].Replace("\"", "");
                temp = temp.Replace("[", "");

                string[] tempArray = temp.Split(',');
                // A piece whose first field mentions "message" is treated as an API error and
                // parsing stops.
                if (tempArray[0].Contains("message"))
                {
                    errorMessage = "Check your symbol and Resolution Type";
                    return DataParseStatus.DataContainsErrorMessage;
                }

                if (tempArray != null && temp.Contains("\": [{\""))
                {
                    // The timestamp comes from the piece before the values. Text longer than 12
                    // characters is cut to 19 (yyyy-MM-dd HH:mm:ss) to drop a trailing zone
                    // suffix; anything else is cut to 10 (yyyy-MM-dd).
                    string tempString = responseArray[i - 1].Replace("\"", "");
                    tempString = tempString.Replace(": [{", "");
                    // remove that additional :00GMT
                    if (tempString.Length > 12)
                        tempString = tempString.Substring(0, 19);
                    else
                        tempString = tempString.Substring(0, 10);

                    double open = 0;
                    double close = 0;
                    double high = 0;
                    double low = 0;
                    double vol = 0;
                    // Each field is name:value, and the number after the first colon is read in
                    // the order open, close, high, low, volume. On the first failure the remaining
                    // values stay 0 and the row is still added, with only the message set.
                    if (!double.TryParse(tempArray[0].Substring(tempArray[0].IndexOf(':') + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out open) ||
                        !double.TryParse(tempArray[1].Substring(tempArray[1].IndexOf(':') + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out close) ||
                        !double.TryParse(tempArray[2].Substring(tempArray[2].IndexOf(':') + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out high) ||
                        !double.TryParse(tempArray[3].Substring(tempArray[3].IndexOf(':') + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out low) ||
                        !double.TryParse(tempArray[4].Substring(tempArray[4].IndexOf(':') + 1), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out vol))
                    {
                        errorMessage = "Bad number format received";
                    }

                    ret.Add(new OhlcData
                    {
                        DateTime = ParseDateTime(tempString),
                        Open = open,
                        Close = close,
                        High = high,
                        Low = low,
                        Volume = ulong.Parse(vol.ToString())
                    });
                }
            }
            // Bars keep the order in which they appear in the response.
            ohlcData = ret.ToArray();
            #endregion

            return DataParseStatus.OK;
        }
    }
}
