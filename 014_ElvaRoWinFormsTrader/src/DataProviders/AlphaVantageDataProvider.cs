/*
 * Searches for securities and downloads price history from a web query service, turning CSV or
 * JSON replies into SecurityInfo and OhlcData arrays. SearchSecurity and GetDataForRange build
 * query URLs from Definitions, fetch them through QueryWebPage, and hand the text to
 * ParseSearchResponse or ParseStringData. QueryWebPage shares the _IsRequestPending flag across
 * all calls on an instance, so a call made while another download is still running is refused
 * rather than queued. GetDataForRange picks the series function and bar interval from the length
 * of the requested span, and retries once with a daily series when a full-size reply carries an
 * informational notice instead of data.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;

using Microsoft.Win32;
using System.Net;

namespace ElvaRo.WinForms.Trader.DataProviders
{
    /// <summary>
    /// Historical stock data provider example. Downloads historical data from https://www.alphavantage.co/
    /// </summary>
    public class AlphaVantageDataProvider : TradingDataProvider
    {
        /// <summary>
        /// Set while QueryWebPage is inside a download and cleared when the download returns
        /// normally or throws a WebException; while it is set, further QueryWebPage calls fail at
        /// once with a message instead of downloading.
        /// </summary>
        internal bool _IsRequestPending = false;
        /// <summary>
        /// Returns null when the request fails, a single placeholder entry whose Name carries the
        /// notice when the reply contains "Information", and otherwise one entry per result row, so
        /// a caller can show the notice in the same list it uses for results.
        /// </summary>
        public override SecurityInfo[] SearchSecurity(string searchText)
        {
            SecurityInfo[] securityInfo = null;
            string functionPart = "SYMBOL_SEARCH";
            string keyPart = searchText;
            // The search text is appended to the URL as is, and the reply is requested as CSV,
            // which is the format ParseSearchResponse splits by lines and commas.
            string urlSearchSecurities = Definitions.AlphaVantageUrl + "query?function=" + functionPart + "&keywords=" + keyPart + "&apikey=" + Definitions.sApiKey + "&datatype=csv";
            string result = "";
            string errorMessage = "";

            if (QueryWebPage(urlSearchSecurities, out result, out errorMessage))
            {
                // A reply containing this word is taken as the rate notice, and no parsing is
                // attempted.
                if (result.Contains("Information"))
                {
                    securityInfo = new SecurityInfo[] { new SecurityInfo() { Name = "Limit of 5 searches per minute reached" } };
                    return securityInfo;
                }
                else
                {
                    securityInfo = this.ParseSearchResponse(result);
                }

            }
            return securityInfo; // if status isnt ok, then returns null
        }
        /// <summary>
        /// Downloads the query URL into result and returns true only after a successful download.
        /// On a WebException, errorMessage holds the exception message plus the inner exception
        /// text; when a request is already pending, nothing is downloaded. Both out values start as
        /// empty strings, so they are empty rather than null on each failure path.
        /// </summary>
        private bool QueryWebPage(string query, out string result, out string errorMessage)
        {
            result = "";
            errorMessage = "";

            bool request_ok = true;
            if (!_IsRequestPending)
            {
                // The flag is raised before the download starts and lowered on both the success
                // and the WebException path, so the next call can proceed.
                _IsRequestPending = true;
                try
                {
                    result = _wc.DownloadString(query);
                    _IsRequestPending = false;
                }
                catch (WebException wex)
                {
                    errorMessage = wex.Message + "\n" + wex.InnerException?.ToString();
                    request_ok = false;
                    _IsRequestPending = false;
                }
            }
            else
            {
                errorMessage = "Another query is pending, skipping this query.";
                request_ok = false;
            }
            return request_ok;
        }

        /// <summary>
        /// Turns CSV search rows into SecurityInfo entries. Piece 0 is the header and the piece
        /// after the trailing newline is skipped, so n split pieces give n - 2 entries: for
        /// "header\nA\nB\n" Split yields 4 pieces and the loop reads pieces 1 and 2. Fewer than
        /// three pieces means there is no data row, which is reported as a single "No security
        /// found" entry.
        /// </summary>
        public override SecurityInfo[] ParseSearchResponse(string response)
        {
            string[] tokens = response.Split('\n');
            if (tokens == null)
            {
                return null;
            }
            else if (tokens.Length < 3)
            {
                return new SecurityInfo[] { new SecurityInfo() { Name = "No security found" } };
            }
            else
            {
                int n = tokens.Length; //not -1 since there are too many newline characters
                SecurityInfo[] securityInfo = new SecurityInfo[n - 2];
                int structCounter = 0;

                for (int i = 1; i < n - 1; i++)
                {
                    string line = tokens[i];
                    int charLength = line.Length; //used to determine when to stop the reading forloop
                    // Nine slots per row; fields the row does not supply stay null and are mapped
                    // to "N/A" below.
                    string[] sTokens = new string[9];
                    string sToken = "";
                    int stringCount = 0;
                    //now there is one single row which contains search res of 1 stock
                    for (int j = 0; j < charLength; j++)
                    {
                        // A quoted field is copied without its quotes, and j moves to the
                        // character after the closing quote, normally the separating comma, which
                        // the loop's j++ then skips. For "\"A, Inc\",X" the closing quote is at 7,
                        // the token is "A, Inc", j becomes 8, then 9, and the else branch reads X
                        // as the last field. Commas inside quotes therefore do not split a field.
                        if (line[j] == '\"')
                        {
                            int nextIndex = line.IndexOf('\"', j + 1);
                            sToken = line.Substring(j + 1, nextIndex - j - 1);
                            sTokens[stringCount++] = sToken;
                            j = nextIndex + 1;
                        }
                        else
                        {
                            // An unquoted field runs to the next comma; when no comma is left it
                            // is the last field of the row and the scan ends. Setting j to the
                            // comma lets the loop increment step over it.
                            int nextIndex = line.IndexOf(',', j);
                            if (nextIndex == -1)
                            {
                                sToken = line.Substring(j, charLength - j);
                                sTokens[stringCount++] = sToken;
                                break;
                            }
                            sToken = line.Substring(j, nextIndex - j);

                            sTokens[stringCount++] = sToken;
                            j = nextIndex;
                        }
                    }

                    securityInfo[structCounter] = new SecurityInfo();
                    // Columns 4 and 5 of a row are read but not mapped; time zone and currency
                    // come from columns 6 and 7.
                    securityInfo[structCounter].Symbol =         sTokens[0] != null ? sTokens[0] : "N/A";
                    securityInfo[structCounter].Name =           sTokens[1] != null ? sTokens[1] : "N/A";
                    securityInfo[structCounter].Type =           sTokens[2] != null ? sTokens[2] : "N/A";
                    securityInfo[structCounter].Region =         sTokens[3] != null ? sTokens[3] : "N/A";
                    securityInfo[structCounter].TimeZone =       sTokens[6] != null ? sTokens[6] : "N/A";
                    securityInfo[structCounter].Currency =       sTokens[7] != null ? sTokens[7] : "N/A";
                    //The next ones are not implemented in alphavantage search URL, only in result URL
                    securityInfo[structCounter].ExchangeLong =   "";
                    securityInfo[structCounter].ExchangeShort =  "";
                    securityInfo[structCounter].Price =          0;

                    structCounter++;
                }


                return securityInfo;
            }
        }


        /// <summary>
        /// Get data for range
        /// </summary>
        /// <param name="symbol"> From what company/stock</param>
        /// <param name="begin"> Selected begin date</param>
        /// <param name="end">Selected end date</param>
        /// <param name="ohlcData">Reference to pass the data to MainForm</param>
        /// <param name="errorMessage">Error message</param>
        /// <returns>Data fetch status</returns>
        public override DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end,
            out OhlcData[] ohlcData, out string errorMessage)
        {
            DataFetchStatus dataFetchStatus = DataFetchStatus.OK;
            errorMessage = "";
            OhlcData[] data = null;
            ohlcData = null; //error handling

            // The span is truncated to whole days, so 1.9 days counts as 1 and 23 hours as 0.
            int range = (int)(end - begin).TotalDays;
            string functionInterval = ""; //"" because it cant be null for the if sentences
            string sInterval = "";
            string outputSize = "full";

            // A compact reply is asked for only when the span is under 100 days and ends today.
            // For example, 50 days ending today gives compact, while 50 days ending yesterday, or
            // any span of 100 days or more, keeps full. The intraday branches below set full again
            // regardless.
            if (range < 100)
            {
                if (end.Date == DateTime.Now.Date)
                {
                    outputSize = "compact";
                }
            }

            // The series follows the span: over 1825 days gives monthly, over 365 weekly, over 30
            // daily, and at least one whole day gives 60-minute intraday bars. Under a day but
            // over 60 minutes gives 30-minute bars, and anything shorter gives 5-minute bars. For
            // example, 400 days gives weekly, 10 days gives 60-minute bars and 45 minutes gives
            // 5-minute bars.
            if (range > 365*5)
            {
                functionInterval = "TIME_SERIES_MONTHLY";
            }
            else if (range > 365)
            {
                functionInterval = "TIME_SERIES_WEEKLY";
            }
            else if (range > 30)
            {
                functionInterval = "TIME_SERIES_DAILY";
            }
            else if (range >= 1)
            {
                functionInterval = "TIME_SERIES_INTRADAY";
                sInterval = @"&interval=60min";
                outputSize = "full";
            }
            else if ((end - begin).TotalMinutes > 60)
            {
                functionInterval = "TIME_SERIES_INTRADAY";
                sInterval = "&interval=30min";
                outputSize = "full";
            }
            else
            {//60 minutes
                functionInterval = "TIME_SERIES_INTRADAY";
                sInterval = "&interval=5min";
                outputSize = "full";
            }

            string drUrl = Definitions.AlphaVantageUrl + "query?function=" + functionInterval + "&symbol=" + symbol 
                + "&outputsize=" + outputSize + "&apikey=" + Definitions.sApiKey + "&datatype=" + Definitions.dataRequestType.ToString().ToLower();

            if (sInterval != "")
            {
                drUrl += "&" + sInterval;
            }

            DataParseStatus dataParseStatus = DataParseStatus.OK;

            string errorEx = "";
            IntradayInfo intradayInfo; //not used
            string data2 = "";
            
            if (QueryWebPage(drUrl, out data2, out errorEx))
            {
                // A full-size reply containing "Information" is taken as a refusal notice, and the
                // request is repeated once as a daily series without outputsize or interval. Only
                // a failure of that second download ends the call with WebException. Every
                // intraday branch sets outputSize to full, so any intraday reply with the notice
                // also falls back to daily bars.
                if (data2.Contains("Information") && outputSize == "full")
                {
                    drUrl = Definitions.AlphaVantageUrl + "query?function=TIME_SERIES_DAILY&symbol=" + symbol + "&apikey=" + Definitions.sApiKey + "&datatype=" + Definitions.dataRequestType.ToString().ToLower();

                    if (!QueryWebPage(drUrl, out data2, out errorEx))
                    {
                        errorMessage = errorEx;
                        dataFetchStatus = DataFetchStatus.WebException;
                        ohlcData = data;
                        return dataFetchStatus;
                    }
                }
                // Parse results map one to one onto fetch statuses. ohlcData is whatever the
                // parser produced, which is null on TooShortData and on an error message.
                dataParseStatus = this.ParseStringData(data2, out data, out errorEx, out intradayInfo);

                if (dataParseStatus == DataParseStatus.DataContainsErrorMessage)
                {
                    errorMessage = errorEx;
                    dataFetchStatus = DataFetchStatus.DataContainsErrorMessage;
                }
                else if (dataParseStatus == DataParseStatus.TooShortData)
                {
                    dataFetchStatus = DataFetchStatus.TooShortData;
                }
                else if (dataParseStatus == DataParseStatus.OK)
                {
                    // This message is passed on while the status stays OK, so the caller can show
                    // it alongside the data.
                    if (errorEx == "No query timestamp found.")
                    {
                        errorMessage = errorEx;
                    }
                    dataFetchStatus = DataFetchStatus.OK;
                }
            }
            else
            {//webException
                // errorEx holds the exception text from QueryWebPage, or the pending-request
                // message when another download was running.
                errorMessage = errorEx;
                dataFetchStatus = DataFetchStatus.WebException;
            }

            ohlcData = data;
            return dataFetchStatus;
          }

        private void DownloadStringCompletedCallBack(object data, DownloadStringCompletedEventArgs args)
        {
        }



        /// <summary>
        /// The format branch follows Definitions.dataRequestType, not the content of the reply. The
        /// setting must match what GetDataForRange requested.
        /// </summary>
        public override DataParseStatus ParseStringData(string data, out OhlcData[] ohlcData,
            out string errorMessage, out IntradayInfo intradayInfo)
        {
            intradayInfo = new IntradayInfo();
            ohlcData = null;
            errorMessage = "";
            // A null or empty reply gives TooShortData, and a reply containing "Error Message:"
            // returns the whole text as the message; in both cases ohlcData stays null.
            if (data == null || data.Length == 0)
            {
                return DataParseStatus.TooShortData;
            }
            if (data.Contains("Error Message:"))
            {
                errorMessage = data;
                return DataParseStatus.DataContainsErrorMessage;
            }

            if (Definitions.dataRequestType == DataRequestType.Csv)
            {
                string[] tokens = data.Split('\n');
                if (tokens == null)
                {
                    intradayInfo = null;
                    return DataParseStatus.TooShortData;
                }
                else
                {
                    int n = tokens.Length;
                    // At least three pieces are needed: the header, one data row and the piece
                    // after the final newline.
                    if (n < 3)
                    {
                        return DataParseStatus.TooShortData;
                    }
                    if (n > 0)
                    {
                        intradayInfo.Name = tokens[0];
                    }
                    if (n > 1)
                    {
                        string[] numbers = tokens[1].Split(',');
                    }
                    
                    List<OhlcData> list = new List<OhlcData>();
                    // Rows are read from the last data row back to the first, skipping the header
                    // at 0 and the final piece at n - 1, so the list holds rows in the reverse of
                    // their order in the reply. Each row must split into at least six fields for
                    // the checks below to index it.
                    for (int i = n - 2; i > 0; i--)
                    {
                        string[] components = tokens[i].Split(',');
                        // A note in the first column means the reply is a rate notice instead of
                        // data; parsing stops and rows read so far are discarded.
                        if (components[0].Contains("Note"))
                        {
                            errorMessage = "Only one query can be handled per minute";
                            return DataParseStatus.DataContainsErrorMessage;
                        }

                        if (components[1] != "" && components[2] != "" && components[3] != "" && components[4] != "" && components[5] != "")
                        {//6 columns
                            // A first column longer than 12 characters holds a date and time, with
                            // volume in column 5; so does a six-column daily, weekly or monthly
                            // row. Otherwise the row is date only with seven columns, where column
                            // 4 is the adjusted close, column 5 the close and column 6 the volume.
                            if (components[0].Length > 12 || components.Length < 7)
                            {
                                list.Add(new OhlcData()
                                {
                                    DateTime = ParseDateTime(components[0]),
                                    Open = Double.Parse(components[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    High = Double.Parse(components[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    Low = Double.Parse(components[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    Close = Double.Parse(components[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    Volume = UInt64.Parse(components[5]),
                                });
                            }
                            else
                            {
                                // Adjusted rows are rescaled by dailyClose / adjClose. For
                                // "2020-01-02,48,52,47,50,100,1000" the factor is 100 / 50 = 2,
                                // giving open 96, high 104, low 94, close 100 and volume 1000.
                                double adjClose = Double.Parse(components[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                double dailyClose = Double.Parse(components[5], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                list.Add(new OhlcData()
                                {
                                    DateTime = ParseDateTime(components[0]),
                                    Open = Double.Parse(components[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClose / adjClose),
                                    High = Double.Parse(components[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClose / adjClose),
                                    Low = Double.Parse(components[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClose / adjClose),
                                    Close = dailyClose,
                                    Volume = UInt64.Parse(components[6])
                                });
                            }
                            
                        }
                        else
                        {
                            // A row with an empty price field is left out, but parsing continues
                            // and the method still returns OK with this message set.
                            errorMessage = "Missing element(s).";
                        }
                    }
                    ohlcData = list.ToArray();
                    return DataParseStatus.OK;
                }
            }
            else
            {
                // JSON replies are cut at each occurrence of the quoted "Time Series" key; piece 0
                // holds everything before the first occurrence and is not read.
                string[] separated_date_and_data = data.Split(new string[] { "\"Time Series" }, 
                    StringSplitOptions.None); // now source have dates and other data separated
                if (separated_date_and_data == null)
                {
                    intradayInfo = null;
                    return DataParseStatus.TooShortData;
                }
                else
                {
                    int n = separated_date_and_data.Length;
                    if (n < 2)
                    {
                        return DataParseStatus.TooShortData;
                    }
                    else
                    {
                        List<OhlcData> list = new List<OhlcData>();

                        // Pieces are read from last to first. Each has spaces, quotes and closing
                        // braces removed and is split into lines. Only the lines right after its
                        // first line are read, so each piece gives at most one record.
                        for (int i = separated_date_and_data.Length - 1; i > 0; i--)
                        {
                            string[] components = separated_date_and_data[i].Replace(" ", "")
                                .Replace("\"", "").Replace("}", "").Replace("/ ", "").Replace(" ", "").Split('\n'); //Date and Info entrances separated 

                            if (components[0].Contains("Note"))
                            {
                                errorMessage = "Only one query can be handled per minute";
                                return DataParseStatus.DataContainsErrorMessage;
                            }
                            if (components != null)
                            {
                                int k = 0;
                                // When the line after the key still holds the opening brace of the
                                // series object, k = 1 shifts every field index down one line.
                                if (components[1].Contains("{"))
                                {
                                    k = 1;
                                }
                                //6 columns, study CSV for understanding how lenghtCheck works.
                                if (components.Length > 6)
                                {
                                    if (components[1 + k] != "" && components[2 + k] != "" && components[3 + k] != "" && components[4 + k] != "" && components[5 + k] != "")
                                    {
                                        string sDateTime = "";
                                        if (components[1 + k].Length > 12)
                                        {
                                            // With spaces removed, a date-time line has its date
                                            // and time run together. The first ten characters are
                                            // the date and the next eight the time, rejoined with
                                            // a space for ParseDateTime. The fixed Substring
                                            // offsets on the following lines skip each line's key
                                            // text before the number.
                                            sDateTime = components[1 + k].Substring(0, 10) + " " + components[1 + k].Substring(10, 8);
                                            list.Add(new OhlcData()
                                            {
                                                DateTime = ParseDateTime(sDateTime),
                                                Open = Double.Parse(components[2 + k].Substring(7), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                                High = Double.Parse(components[3 + k].Substring(7), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                                Low = Double.Parse(components[4 + k].Substring(6), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                                Close = Double.Parse(components[5 + k].Substring(8), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                                Volume = UInt64.Parse(components[6 + k].Substring(9))
                                            });
                                        }
                                        else
                                        {
                                            sDateTime = components[1 + k].Substring(0, 10);
                                            // Date-only records carry an adjusted close and a
                                            // close. Open, high and low are rescaled by close /
                                            // adjusted close as in the CSV branch, and the volume
                                            // is one line further down.
                                            double adjClosedouble = Double.Parse(components[5 + k].Substring(8), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                            double dailyClosedouble = Double.Parse(components[6 + k].Substring(16), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                            list.Add(new OhlcData()
                                            {
                                                DateTime = ParseDateTime(sDateTime),
                                                Open = Double.Parse(components[2 + k].Substring(7), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClosedouble / adjClosedouble),
                                                High = Double.Parse(components[3 + k].Substring(7), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClosedouble / adjClosedouble),
                                                Low = Double.Parse(components[4 + k].Substring(6), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) * (dailyClosedouble / adjClosedouble),
                                                Close = dailyClosedouble,
                                                Volume = ulong.Parse(components[7 + k].Substring(9))
                                            });
                                        }
                                        
                                    }
                                    else
                                    {
                                        errorMessage = "Missing element(s).";
                                    }
                                }
                                
                            }
                        }
                        
                        // Reached whenever there are at least two pieces, so the method returns OK
                        // with an empty array when no piece yielded a record.
                        ohlcData = list.ToArray();
                    }
                }

                return DataParseStatus.OK;
            }
        }




    }
}
