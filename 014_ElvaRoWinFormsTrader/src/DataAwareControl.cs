/*
 * Fetches security search results and OHLC price ranges through a replaceable TradingDataProvider
 * and reports each outcome through a callback. The control starts with an AlphaVantage provider.
 * SetProvider replaces it and sets securityApiIsSet, which both fetch paths check before they call
 * the provider. Searches run on the caller's thread and deliver null on refusal or error. Range
 * fetches run on a started Task that polls the provider every 100 ms until it returns a status
 * that ends the loop, then turn that status into a message for the callback.
 */
using ElvaRo.WinForms.Trader.DataProviders;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader
{
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public class DataAwareControl : UserControl
    {
        internal TradingDataProvider dataProvider;
        private CancellationToken cancellationToken;
        private Task fetchDataTask;
        private const int timeToAAA = 10000;
        private const int defaultWaitTime = 5000;
        /// <summary>
        /// True while a usable provider is in place. SetProvider clears it only for UserDefined
        /// with no instance, and then both fetch paths refuse to call the provider.
        /// </summary>
        internal bool securityApiIsSet = true;

        public DataAwareControl()
        {
            dataProvider = new AlphaVantageDataProvider();
            // A default token never signals cancellation, so the fetch loop ends only through one
            // of its returns.
            cancellationToken = new CancellationToken();
        }

        /// <summary>
        /// Sets the data provider to be used for data fetching.
        /// </summary>
        /// <param name="dataProvider">Pre-built data provider: AlphaVantage, MarketStack, etc.</param>
        /// <param name="customProvider">TradingDataProvider instance. Set only if using "UserDefined" provider</param>
        public void SetProvider(DataProvider dataProvider, TradingDataProvider customProvider = null)
        {
            // Each built-in choice drops the current provider and creates a fresh one. A value
            // that matches none of the four branches leaves both the provider and the flag as they
            // were.
            if (dataProvider == DataProvider.AlphaVantage)
            {
                this.dataProvider = null;
                this.dataProvider = new AlphaVantageDataProvider();
                securityApiIsSet = true;
            }
            else if (dataProvider == DataProvider.MarketStack)
            {
                this.dataProvider = null;
                this.dataProvider = new MarketStackDataProvider();
                securityApiIsSet = true;
            }
            else if (dataProvider == DataProvider.WorldTradingData)
            {
                this.dataProvider = null;
                this.dataProvider = new WorldTradingDataProvider();
                securityApiIsSet = true;
            }
            else if (dataProvider == DataProvider.UserDefined)
            {
                if (customProvider == null)
                {
                    // The previous provider stays assigned, but with the flag cleared searches
                    // report null and range fetches report an error message.
                    securityApiIsSet = false;
                    return;
                }
                else
                {
                    // The instance passed in is used as is, so state set on the argument is kept.
                    this.dataProvider = customProvider;
                    securityApiIsSet = true;
                }
            }
        }

        /// <summary>
        /// Searches for security info.
        /// </summary>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        private async Task<SecurityInfo[]> SearchSecurityTask(string searchValue)
        {
            // This method has no await, so the provider call runs synchronously. Any exception it
            // throws is stored in the returned task and rethrown at the await.
            return dataProvider.SearchSecurity(searchValue);
        }

        /// <summary>
        /// Starts safe asynchronous task for security search
        /// </summary>
        /// <param name="query"></param>
        /// <param name="OnComplete"></param>
        internal async void SearchSecurityTask(string query, Action<SecurityInfo[]> OnComplete)
        {
            // Null reaches OnComplete when no provider is set or when the provider throws, so
            // callers must handle it.
            SecurityInfo[] siArray = null;
            if (securityApiIsSet)
            {
                try
                {
                    siArray = await SearchSecurityTask(query);
                }
                catch (Exception)
                {
                    siArray = null;
                }
            }
            // OnComplete is invoked once on every path.
            OnComplete(siArray);
            return;
        }

        /// <summary>
        /// Asynchronously fetches data for specified time frame at parallel task.
        /// Once the data is fetched, or some error occurs, Action event is fired.
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="OnComplete"></param>
        internal void FetchDataForRange(string symbol, DateTime start, DateTime end, Action<OhlcData[], int, string> OnComplete)
        {
            // Each call replaces fetchDataTask without waiting for an earlier task. The task
            // starts on TaskScheduler.Current, normally the thread pool, so a callback that
            // touches controls must marshal to the UI thread, for example with Control.Invoke.
            fetchDataTask = new Task(() =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var a = DateTime.Now;
                    DataFetchStatus status;
                    OhlcData[] data = null;
                    string message = "";
                    // min stays 0 on every path except a successful fetch that returned data.
                    int min = 0;

                    if (securityApiIsSet)
                    {
                        status = dataProvider.GetDataForRange(symbol, start, end, out data, out message);
                    }
                    else
                    {
                        message = "Security API has to be specified first.";
                        OnComplete(data, min, message);
                        return;
                    }

                    // Each failure status reports once and ends the task, passing data exactly as
                    // the provider set it.
                    if (status == DataFetchStatus.ConnectionError)
                    {
                        message = "Data provider unavailable. Request timed out";
                        OnComplete(data, min, message);
                        return;
                    }
                    else if (status == DataFetchStatus.TooShortData)
                    {
                        message = "Not enough data is available for the specified time period.";
                        OnComplete(data, min, message);
                        return;
                    }
                    else if (status == DataFetchStatus.WebException)
                    {
                        message = "WebException: Unknown exception happened";
                        OnComplete(data, min, message);
                        return;
                    }
                    else if (status == DataFetchStatus.DataContainsErrorMessage)
                    {
                        // Known error codes in the provider text are replaced by readable
                        // messages, and unmatched text passes on unchanged. The first matching
                        // check wins, so text that holds both subscription_required and
                        // invalid_api_key becomes "subscription_required".
                        if (message.Contains("subscription_required"))
                        {
                            message = "subscription_required";
                        }
                        else if (message.Contains("exceeds_subscription_plan_data"))
                        {
                            message = "Too much data requested";
                        }
                        else if (message.Contains("invalid_request_data"))
                        {
                            message = "Check that the input parameters are correct";
                        }
                        else if (message.Contains("exceeds_subscription_rate_limit"))
                        {
                            message = "Data provider queries per hour limit has been exceeded. Contact the data provider";
                        }
                        else if (message.Contains("invalid_api_key"))
                        {
                            message = "Invalid API key";
                        }
                        OnComplete(data, min, message);
                        return;
                    }
                    else if (status == DataFetchStatus.OK && data != null)
                    {
                        // Only this path computes min, from the returned bars.
                        min = OhlcDataRoutines.GetMinimumIntervalSeconds(data);
                        OnComplete(data, min, message);
                        return;
                    }
                    // Reached for any other status, or for OK with null data. The loop waits 100
                    // ms and asks the provider again, with no retry limit.
                    Thread.Sleep(100);
                }
            }, cancellationToken);
            fetchDataTask.Start();
        }
    }
}
