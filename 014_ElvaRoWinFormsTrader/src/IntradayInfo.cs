namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Identifies an exchange by both its short and long name.
    /// </summary>
    public class IntradayInfo
    {
        /// <summary>
        /// Short name of the Stock Exchange
        /// </summary>
        public string Name;
        /// <summary>
        /// Long name of the Stock Exchange
        /// </summary>
        public string ExchangeName;
    }
}
