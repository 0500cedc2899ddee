namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Data generation status
    /// </summary>
    public enum DataGeneratedStatus
    {
        /// <summary>
        /// Data has been successfully generated
        /// </summary>
        Ok = 0, 
        
        /// <summary>
        /// An unknown error occurred during data generation
        /// </summary>
        UnknownError = 1
    }
}
