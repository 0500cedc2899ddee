namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// After property change event arguments
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AfterPropChangeEventArgs<T>:ChartEventArgs
    {
        /// <summary>
        /// Set to cancel rendering
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// value before change
        /// </summary>
        public T OldValue;
        /// <summary>
        /// new value set to prop
        /// </summary>
        public T NewValue;

        /// <summary>
        /// Internal, so only this assembly raises these args. CancelRendering is the only flag
        /// here; the new value is already set when handlers run.
        /// </summary>
        internal AfterPropChangeEventArgs()
        {
        }
    }
}
