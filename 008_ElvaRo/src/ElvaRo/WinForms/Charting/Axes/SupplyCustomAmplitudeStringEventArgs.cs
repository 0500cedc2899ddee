namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// This event is fired, when getting new text data
    /// </summary>
    public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
    {
        #region Fields

        /// <summary>
        /// The value
        /// </summary>
        public double Value;

        /// <summary>
        /// The value as string
        /// </summary>
        public string ValueAsString;
        #endregion
        /// <summary>
        /// Value starts as NaN and the text as empty. Both fields are public and writable.
        /// </summary>
        public SupplyCustomAmplitudeStringEventArgs()
        {
            Value = double.NaN;
            ValueAsString = "";
        }



    }
}
