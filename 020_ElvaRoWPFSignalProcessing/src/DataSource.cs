namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Finds the data source that an element's data context holds, such as a SignalGenerator,
    /// SignalReader or AudioInput set as the DataContext of an AudioOutput.
    /// </summary>
    internal static class DataSource
    {
        /// <summary>
        /// Returns the data context as a data source, or null when it is none.
        /// </summary>
        internal static IDataSource GetDataSource(object dataContext)
        {
            return dataContext as IDataSource;
        }
    }
}
