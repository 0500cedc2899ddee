/*
 * A user control that fetches financial data through a swappable trading data provider and hands
 * the results to callers through callbacks. The constructor installs an empty Grid as content and
 * an AlphaVantage provider, and SetProvider can later replace it. The
 * isDataProviderAbleToProvideData flag gates both symbol search and range fetches, so it must be
 * set correctly before either is called. GetDataForRangeAsync runs its fetch on a started Task,
 * which may run off the UI thread. It turns each provider status into a user-readable message, or
 * into data plus a minimum interval, and ends with exactly one callback.
 */
using ElvaRo.WinForms.Trader.DataProviders;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// Parent custom control that needs to be able to retrieve financial data most likely.
    /// </summary>
    [DesignTimeVisible(false), ToolboxItem(false)]
    public class DataAwareControl : UserControl
    {
        #region -- Properties and Fields ---
        #region --- Internal ---
        /// <summary>
        /// Gates every fetch in this class. It becomes false only when a user-defined provider is
        /// requested without an instance.
        /// </summary>
        internal bool isDataProviderAbleToProvideData = true;
        /// <summary>
        /// Set to AlphaVantage by the constructor, so a control that never calls SetProvider still
        /// has a provider.
        /// </summary>
        internal TradingDataProvider dataProvider;
        #endregion

        #region --- Private ---
        Grid grid;
        CancellationToken cancellationToken;
        /// <summary>
        /// Each GetDataForRangeAsync call replaces this reference; a task started earlier keeps
        /// running to its own end.
        /// </summary>
        Task dataFetchTask;
        const int taskDelay = 10000; // 10s
        const int taskWait = 5000;
		#endregion
		#endregion

		#region -- Constructor --
		public DataAwareControl()
        {
            grid = new Grid();
            // The empty Grid becomes the control's whole visual content.
            Content = grid;
            dataProvider = new AlphaVantageDataProvider();
            // The token is not tied to any CancellationTokenSource, so it can never be cancelled.
            // The fetch loop therefore ends only through one of its return statements.
            cancellationToken = new CancellationToken(false);
        }
        #endregion

        #region -- Methods --

        #region --- Public ---

        /// <summary>
        /// Selects a built-in provider by enum, or the supplied customProvider when the enum is
        /// UserDefined. Built-in choices always build a fresh instance and re-enable fetching. An
        /// enum value that matches no branch leaves both fields unchanged.
        /// </summary>
        public void SetProvider(DataProvider dataProvider, TradingDataProvider customProvider = null)
        {
            if (dataProvider == DataProvider.AlphaVantage)
            {
                this.dataProvider = null;
                this.dataProvider = new AlphaVantageDataProvider();
                isDataProviderAbleToProvideData = true;
            }
            else if (dataProvider == DataProvider.MarketStack)
            {
                this.dataProvider = null;
                this.dataProvider = new MarketStackDataProvider();
                isDataProviderAbleToProvideData = true;
            }
            else if (dataProvider == DataProvider.WorldTradingData)
            {
                this.dataProvider = null;
                this.dataProvider = new WorldTradingDataProvider();
				isDataProviderAbleToProvideData = true;
			}
            else if (dataProvider == DataProvider.UserDefined)
            {
                if (customProvider == null)
                {
                    // The previous provider stays assigned, but the false flag stops every later
                    // fetch until another SetProvider call succeeds.
                    isDataProviderAbleToProvideData = false;
                    return;
                }
                // The instance passed in is used as is, so state set on it is kept.
                this.dataProvider = customProvider;
                isDataProviderAbleToProvideData = true;
            }
        }

        /// <summary>
        /// Nothing in this body is awaited, so the search runs synchronously inside the call and
        /// returns an already completed task.
        /// </summary>
        async Task<SecurityInfo[]> GetSymbols(string search)
        {
            return dataProvider.SearchSecurity(search);
        }

        /// <summary>
        /// Always invokes the callback exactly once. It passes null when fetching is disabled or
        /// when the search throws, so callers must handle a null array.
        /// </summary>
        internal async void GetSymbolsAsync(string search, Action<SecurityInfo[]> onSymbolsFetchedCallback)
        {
            SecurityInfo[] result = null;
            if (isDataProviderAbleToProvideData)
            {
                try
                {
                    result = await GetSymbols(search);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            onSymbolsFetchedCallback(result);
        }

        /// <summary>
        /// Builds a task that queries the provider for symbol bars between startUTC and endUTC and
        /// reports back through callbackWhenDone. The callback receives the bars, the minimum
        /// interval in seconds (0 on every failure path) and a message.
        /// </summary>
        internal void GetDataForRangeAsync(
            string symbol, DateTime startUTC, DateTime endUTC, Action<OhlcData[], int, string> callbackWhenDone)
        {
            dataFetchTask = new Task( () => {
                DataFetchStatus status;
                OhlcData[] ohlcData = null; int minimumIntervalSeconds = 0;
                string message = "";

                // Repeats only for statuses that have no branch below, or for OK with null data.
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (isDataProviderAbleToProvideData)
                    {
                        status = dataProvider.GetDataForRange(symbol, startUTC, endUTC, out ohlcData, out message);
                    }
                    else
                    {
                        // The callback still runs, so the caller always receives a result even
                        // when no provider is usable.
                        message = "This DataAwareControl can't provide data because the initialized data provider doesn't have the ability to do so.";
                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }

                    // On each failure branch the callback gets whatever array the provider wrote
                    // to ohlcData, together with a fixed explanatory message.
                    if (status == DataFetchStatus.ConnectionError)
                    {
                        message = "Data fetch failed due to connection error. Make sure your Internet is working and you've connected to the data provider correctly.";
                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }
                    else if (status == DataFetchStatus.TooShortData)
                    {
                        message = "Data fetch failed because data contains 1 or zero data items.";
                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }
                    else if (status == DataFetchStatus.WebException)
                    {
                        message = "Data fetch failed due to a Web exception. Make sure your Internet is working and you've connected to the data provider correctly.";
                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }
                    else if (status == DataFetchStatus.DataContainsErrorMessage)
                    {
                        // Replaces known provider error texts with shorter wording, and the first
                        // match wins. Text that matches none of these is passed on unchanged.
                        if (message.Contains("Cannot find the specified symbol."))
                        {
                            message = "Cannot find the specified symbol.";
                        }
                        else if (message.Contains("API call frequency is 25 requests"))
                        {
                            message = "API call frequency limit has been reached. Please consider spreading out your free API requests more sparingly";
                        }
                        else if (message.Contains("Invalid API call"))
                        {
                            message = "Invalid API call";
                        }
                        else if (message.Contains("Timestamp"))
                        {
                            message = "Data fetch failed due to wrong dates on timestamps. The data provider doesn't have data available for given time range.";
                        }
                        else if (message.Contains("Database api system currently in use."))
                        {
                            message = "Data fetch failed due to database API system currently in use. Try later.";
                        }
                        else if (message.Contains("You have been blocked"))
                        {
                            message = "Data fetch failed because the IP has been blocked by the data provider.";
                        }

                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }
                    else if (status == DataFetchStatus.OK && ohlcData != null)
                    {
                        // Computed only for successful data, so the interval reaches the caller as
                        // 0 on every other path.
                        minimumIntervalSeconds = OhlcDataRoutines.GetMinimumIntervalSeconds(ohlcData);
                        callbackWhenDone(ohlcData, minimumIntervalSeconds, message);
                        return;
                    }
                    else
                    {
                        // Waits 100 ms and asks the provider again. There is no retry limit, so a
                        // provider that keeps returning an unmatched status keeps this task
                        // looping.
                        Thread.Sleep(100);
                    }
                }
            }, cancellationToken);
            // Schedules the task on the current task scheduler, so callbackWhenDone may run off
            // the UI thread and callers must marshal UI updates themselves.
            dataFetchTask.Start();
        }
        #endregion
        #endregion
	}//end class

}//end namespace ElvaRo.WPF.Trader
