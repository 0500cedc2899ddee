/*
 * Searches tickers and fetches daily or hourly price bars from a JSON web service, reading every
 * field by finding fixed key text in the reply and cutting substrings between markers.
 * GetDataForRange stores the chosen interval and the requested begin and end in instance fields
 * that ParseStringData reads, so ParseStringData parses records only after GetDataForRange has run
 * on the same instance. Large results are fetched as extra pages of 1000 records, appended to the
 * first reply and parsed together. QueryWebPage shares a pending flag that refuses overlapping
 * downloads.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ElvaRo.WinForms.Trader.DataProviders
{
    /// <summary>
    /// Historical stock data provider example. Downloads historical data from https://marketstack.com/
    /// </summary>
    public class MarketStackDataProvider : TradingDataProvider
    {
        /// <summary>
        /// Raised during a download and lowered when it ends normally or with a WebException; while
        /// it is raised, QueryWebPage refuses new requests.
        /// </summary>
        internal bool _IsRequestPending = false;
        /// <summary>
        /// Returns null when the download fails, a single placeholder entry naming the problem when
        /// the reply contains either error marker, and otherwise the parsed results.
        /// </summary>
        public override SecurityInfo[] SearchSecurity(string searchText)
        {
            SecurityInfo[] securityInfo = null;
            string urlSearchSecurities = Definitions.MarketStackUrl + "tickers?access_key=" + Definitions.sApiKey + "&search=" + searchText;
            string result = "";
            string errorMessage = "";
            
            if (QueryWebPage(urlSearchSecurities, out result, out errorMessage))
            {
                if (result.Contains("Invalid query parameters"))
                {
                    securityInfo = new SecurityInfo[] { new SecurityInfo() { Name = "Invalid query parameters" } };
                }
                else if (result.Contains("validation_error"))
                {
                    securityInfo = new SecurityInfo[] { new SecurityInfo() { Name = "Validation error" } };
                }
                else
                {
                    securityInfo = this.ParseSearchResponse(result);
                }
                
            }
            return securityInfo;
            
        }

        /// <summary>
        /// Downloads query into result and returns true on success. A WebException, or a call while
        /// another download is pending, returns false with an explanation in errorMessage and an
        /// empty result.
        /// </summary>
        private bool QueryWebPage(string query, out string result, out string errorMessage) 
        {
            result = "";
            errorMessage = "";

            bool request_ok = true;
            if (!_IsRequestPending)
            {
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
        /// The text is cut from the record array onward: IndexOf finds the 9-character marker, and
        /// adding 7 lands on the opening brace of the first record. A remainder shorter than four
        /// characters is treated as no results.
        /// </summary>
        public override SecurityInfo[] ParseSearchResponse(string response)
        {
            string tokens = response.Substring(response.IndexOf("data\":[{\"") + 7);

            if (tokens.Length < 4)
            {
                return new SecurityInfo[] { new SecurityInfo() { Name = "No security found" } };
            }
            else
            {
                char[] symbols = new char[] { '}', ']' };

                // Splitting on every closing brace or bracket and dropping empty pieces gives the
                // pieces the loop reads. The offsets below need the name key before the symbol
                // key, and the region key before the exchange keys, within each piece; otherwise a
                // Substring length would be negative.
                string[] lines = tokens.Split(symbols, StringSplitOptions.RemoveEmptyEntries);
                
                SecurityInfo[] securityInfo = new SecurityInfo[lines.Length];
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    
                    string[] sTokens = new string[9];

                    sTokens[0] = line.Substring(line.IndexOf("\"symbol\":\"") + 9, line.IndexOf("\",\"n") - 3 - (line.IndexOf("\"symbol\":\"") + 9));
                    sTokens[1] = line.Substring(line.IndexOf("\"name\":\"") + 7, line.IndexOf("\"symbol\":\"") - 3 - (line.IndexOf("\"name\":\"") + 7));

                    sTokens[2] = line.Substring(line.LastIndexOf(",\"region\":\"") + 10, line.IndexOf("\",\"e") - 3 - (line.LastIndexOf(",\"region\":\"") + 10));
                    // LastIndexOf takes the last name key in the piece for the long exchange name,
                    // while the first name key above gives the security name.
                    sTokens[4] = line.Substring(line.LastIndexOf("\"name\":\"") + 7, line.IndexOf("\",\"a") - 3 - (line.LastIndexOf("\"name\":\"") + 7));
                    sTokens[5] = line.Substring(line.IndexOf("\",\"a") + 10, line.IndexOf("\"\"") - 2 - (line.IndexOf("\",\"a") + 10));


                    // Type, TimeZone, Currency and Price are not assigned here.
                    securityInfo[i] = new SecurityInfo();
                    securityInfo[i].Symbol =                    sTokens[0] != null ? sTokens[0] : "N/A";
                    securityInfo[i].Name =                      sTokens[1] != null ? sTokens[1] : "N/A";
                    securityInfo[i].Region =                    sTokens[2] != null ? sTokens[2] : "N/A";

                    securityInfo[i].ExchangeLong =              sTokens[4] != null ? sTokens[4] : "N/A";
                    securityInfo[i].ExchangeShort =             sTokens[5] != null ? sTokens[5] : "N/A";   
                }
                return securityInfo;
            }
            
        }



        /// <summary>
        /// Get data for range
        /// </summary>
        /// <param name="symbol">Security symbol</param>
        /// <param name="begin">Selected begin date</param>
        /// <param name="end">Selected end date</param>
        /// <param name="ohlcData">Fetched data</param>
        /// <param name="errorMessage">Error message</param>
        /// <returns>Data fetch status</returns>
        public override DataFetchStatus GetDataForRange(string symbol, DateTime begin, DateTime end,
            out OhlcData[] ohlcData, out string errorMessage)
        {
            DataFetchStatus dataFetchStatus = DataFetchStatus.OK;
            errorMessage = "";
            OhlcData[] data = null;
            ohlcData = null; //error handling

            // Any span over 30 whole days requests daily bars with no interval; every shorter
            // span, including one under an hour, requests hourly bars. For example, 45 days gives
            // "1D", and 3 days or 20 minutes gives "1h".
            int range = (int)(end - begin).TotalDays;
            
            string sInterval = "";

            if (range > 30)
            {
                functionInterval = "1D";
            }
            else if (range >= 1)
            {
                functionInterval = "1h";
                sInterval = "&interval=1h";
            }
            else if ((end - begin).TotalMinutes > 60)
            {
                functionInterval = "1h";
                sInterval = "&interval=1h";
            }
            else
            {//60 minutes
                functionInterval = "1h";
                sInterval = "&interval=1h";
            }
            // Kept for ParseStringData, which drops hourly records outside this window. The URL
            // carries only calendar dates, so a time of day in begin and end takes effect only
            // through that filter.
            _beginTime = begin;
            _endTime = end;

            string drUrl = Definitions.MarketStackUrl + functionInterval + "?access_key=" + Definitions.sApiKey + "&symbols=" + symbol
                + "&date_from=" + begin.ToString("yyyy-MM-dd") + "&date_to=" + end.ToString("yyyy-MM-dd");

            if (sInterval != "")
            {
                drUrl += "&" + sInterval;
            }

            DataParseStatus dataParseStatus = DataParseStatus.OK;
            string errorEx = "";
            IntradayInfo intradayInfo;
            string data2 = "";

            if (QueryWebPage(drUrl, out data2, out errorEx))
            {
                // The record count is read from the pagination object. Adding 43 to the index
                // skips exactly the marker text, and the number runs up to the total key. The
                // marker includes literal limit and offset values of 0, so only a reply with those
                // values matches it.
                double amountOfDataLines = double.Parse(data2.Substring(data2.IndexOf("\"pagination\":{\"limit\":0,\"offset\":0,\"count\":") + 43, data2.IndexOf(",\"total\"") - (data2.IndexOf("\"pagination\":{\"limit\":0,\"offset\":0,\"count\":") + 43)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                if (amountOfDataLines > 1000)
                {
                    // Records past the first 1000 are fetched in pages at offsets 1000, 2000 and
                    // so on. A count of 2500 gives n = ceil(2.5) = 3, so two more requests are
                    // made at offsets 1000 and 2000. A failed page request is skipped and the loop
                    // moves on.
                    double n = Math.Ceiling(amountOfDataLines / 1000);
                    
                    string chunkResponse = "";
                    string errorTemp = "";
                    for (int w = 1; w < n; w++)
                    {
                        drUrl = Definitions.MarketStackUrl + functionInterval + "?access_key=" + Definitions.sApiKey + "&symbols=" + symbol
                        + "&offset=" + (1000 * w).ToString() + "&date_from=" + begin.ToString("yyyy-MM-dd") + "&date_to=" + end.ToString("yyyy-MM-dd");

                        if (QueryWebPage(drUrl, out chunkResponse, out errorTemp))
                        {
                            errorEx += errorTemp;
                            // Each page contributes its text from the record array onward, joined
                            // with a comma, and the combined text is parsed once below.
                            string chunkData = chunkResponse.Substring(chunkResponse.IndexOf(":[{\"open"));
                            data2 = data2 + "," + chunkData;
                        }
                    }
                }
                // A count of zero is reported as TooShortData with a corrupted-data message, and
                // no parse is attempted.
                if (amountOfDataLines > 0)
                {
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
                        if (errorEx == "No query timestamp found.")
                        {
                            errorMessage = errorEx;
                        }
                        dataFetchStatus = DataFetchStatus.OK;
                    }
                }
                else
                {
                    errorMessage = "Acquired data is corrupted.";
                    dataFetchStatus = DataFetchStatus.TooShortData;
                }
            }

            else if (errorEx.Contains("original_date: Date has to be equal or earlier"))
            {
                errorMessage = "\nRange has to be smaller than one week.";
                dataFetchStatus = DataFetchStatus.WebException;
            }
            else if (errorEx.Contains("date_to: Date can't be in the future"))
            {
                errorMessage = "";
                dataFetchStatus = DataFetchStatus.WebException;
            }
            else
            {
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
        /// Set by GetDataForRange to "1D" or "1h" and read by ParseStringData to pick the record
        /// layout. At the initial "N/A" neither branch runs, and ParseStringData returns OK with an
        /// empty array.
        /// </summary>
        string functionInterval = "N/A";
        /// <summary>
        /// The requested window. The hourly branch uses it to keep only records inside it, with
        /// both ends inclusive.
        /// </summary>
        DateTime _beginTime;
        DateTime _endTime;

        public override DataParseStatus ParseStringData(string data, out OhlcData[] ohlcData,
            out string errorMessage, out IntradayInfo intradayInfo)
        {
            intradayInfo = new IntradayInfo();
            ohlcData = null;
            errorMessage = "";

            // Null or empty data gives TooShortData, and a reply containing an error object
            // returns its whole text as the message; ohlcData stays null in both cases.
            if (data == null || data.Length == 0)
            {
                return DataParseStatus.TooShortData;
            }
            else if (data.Contains("{\"error\":\""))
            {
                errorMessage = data;
                return DataParseStatus.DataContainsErrorMessage;
            }

            // The text from the first record's opening brace is split on "}," into record pieces,
            // and the final piece keeps the trailing closing brackets.
            string[] wholeResp = data.Substring(data.IndexOf("[{\"") + 1).Split(new string[] { "}," }, StringSplitOptions.RemoveEmptyEntries);
            
            if (wholeResp == null)
            {
                intradayInfo = null;
                return DataParseStatus.TooShortData;
            }
            else if (wholeResp.Length < 1)
            {
                return DataParseStatus.TooShortData;
            }
            else
            {
                List<OhlcData> list = new List<OhlcData>();

                if (functionInterval == "1D")
                {
                    
                    for (int i = 0; i < wholeResp.Length; i++)
                    {
                        string tokens = wholeResp[i];
                        string date = tokens.Substring(tokens.IndexOf("\",\"date\":\"") + 10, tokens.Length - (tokens.IndexOf("\",\"date\":\"") + 10));
                        // Anything from the time marker onward is dropped, leaving only the date
                        // part.
                        if (date.Contains("T"))
                        {
                            date = date.Substring(0, date.IndexOf("T"));
                        }
                        string open = tokens.Substring(tokens.IndexOf("{\"open\":") + 8, tokens.IndexOf(",\"hig") - (tokens.IndexOf("{\"open\":") + 8));
                        string high = tokens.Substring(tokens.IndexOf(",\"high\":") + 8, tokens.IndexOf(",\"low\":") - (tokens.IndexOf(",\"high\":") + 8));
                        string low = tokens.Substring(tokens.IndexOf(",\"low\":") + 7, tokens.IndexOf(",\"close\":") - (tokens.IndexOf(",\"low\":") + 7));
                        string close = tokens.Substring(tokens.IndexOf(",\"close\":") + 9, tokens.IndexOf(",\"v") - (tokens.IndexOf(",\"close\":") + 9));
                        string adjustedClose = tokens.Substring(tokens.IndexOf(",\"adj_close\":") + 13, tokens.IndexOf(",\"adj_open\":") - (tokens.IndexOf(",\"adj_close\":") + 13));
                        // adjustedDoubleValue is close divided by adjusted close and rescales any
                        // price the reply leaves null. With close 100 and adj_close 50 the factor
                        // is 2, so a value of 40 read in place of a null becomes 80.
                        double adjustedDoubleValue = double.Parse(close, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture) / double.Parse(adjustedClose, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);

                        if (open == "null")
                        {
                            double doubleValue = double.Parse(tokens.Substring(tokens.IndexOf(",\"open\":") + 6, tokens.IndexOf(",\"high\":") - 2 - (tokens.IndexOf(",\"open\":") + 6)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                            open = (doubleValue * adjustedDoubleValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (high == "null")
                        {
                            double doubleValue = double.Parse(tokens.Substring(tokens.IndexOf(",\"high\":") + 6, tokens.IndexOf(",\"low\":") - 2 - (tokens.IndexOf(",\"high\":") + 6)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                            high = (doubleValue * adjustedDoubleValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (low == "null")
                        {
                            double doubleValue = double.Parse(tokens.Substring(tokens.IndexOf(",\"low\":") + 5, tokens.IndexOf(",\"adj_close\":") - 2 - (tokens.IndexOf(",\"low\":") + 5)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                            low = (doubleValue * adjustedDoubleValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        list.Add(new OhlcData()
                        {
                            DateTime = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture),
                            Open = Double.Parse(open, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            High = Double.Parse(high, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Low = Double.Parse(low, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Close = Double.Parse(close, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                            Volume = UInt64.Parse(tokens.Substring(tokens.IndexOf(",\"v") + 10, tokens.IndexOf(",\"adj_high\":") - (tokens.IndexOf(",\"v") + 10)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture)
                        });
                    }
                }
                else if (functionInterval == "1h")
                {
                    for (int i = 0; i < wholeResp.Length; i++)
                    {
                        string tokens = wholeResp[i];

                        DateTime tmpDateTime;

                        // Records whose date text fails to parse are skipped without a message.
                        // Parsed times are converted to UTC before they are compared with the
                        // window.
                        if (DateTime.TryParse(tokens.Substring(tokens.IndexOf("\",\"date\":\"") + 7, tokens.IndexOf(",\"open\":") - 2 - (tokens.IndexOf("\",\"date\":\"") + 7)), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out tmpDateTime))
                        {
                            tmpDateTime = tmpDateTime.ToUniversalTime();
                            string openDouble = tokens.Substring(tokens.IndexOf(",\"open\":") + 6, tokens.IndexOf(",\"high\":") - 2 - (tokens.IndexOf(",\"open\":") + 6));
                            string highDouble = tokens.Substring(tokens.IndexOf(",\"high\":") + 6, tokens.IndexOf(",\"low\":") - 2 - (tokens.IndexOf(",\"high\":") + 6));
                            string lowdouble = tokens.Substring(tokens.IndexOf(",\"low\":") + 5, tokens.IndexOf(",\"clo") - 2 - (tokens.IndexOf(",\"low\":") + 5));
                            string closeDouble = tokens.Substring(tokens.IndexOf(",\"adj_close\":") + 7, tokens.IndexOf(",\"v")  - 2 - (tokens.IndexOf(",\"adj_close\":") + 7));
                            string volumeString = tokens.Substring(tokens.IndexOf(",\"v") + 8, tokens.IndexOf("\",\"date\":\"") - 2 - (tokens.IndexOf(",\"v") + 8));

                            // A record is kept only when its time lies within _beginTime to
                            // _endTime inclusive and open, high, low and close are all non-null.
                            if (DateTime.Compare(tmpDateTime, _beginTime) >= 0 && DateTime.Compare(tmpDateTime, _endTime) <= 0 && openDouble != "null" && highDouble != "null" && lowdouble != "null" && closeDouble != "null")
                            {
                                OhlcData ohlcdata = new OhlcData()
                                {
                                    DateTime = tmpDateTime,
                                    Open = Double.Parse(openDouble, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    High = Double.Parse(highDouble, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    Low = Double.Parse(lowdouble, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                    Close = Double.Parse(closeDouble, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture),
                                };

                                // A null volume leaves Volume at its default instead of dropping
                                // the record.
                                if (volumeString != "null")
                                {
                                    ohlcdata.Volume = UInt64.Parse(volumeString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                list.Add(ohlcdata);
                            }
                        }
                    }


                }
                // Returns OK even when every record was filtered out, in which case the array is
                // empty.
                ohlcData = list.ToArray();
                return DataParseStatus.OK;

            }
        }




    }
}
