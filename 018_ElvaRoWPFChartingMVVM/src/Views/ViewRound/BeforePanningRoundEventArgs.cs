namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// Before property change event arguments
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BeforePropChangeEventArgs<T>:ChartEventArgs
    {
        /// <summary>
        /// Set to cancel the change
        /// </summary>
        public bool Cancel;
        /// <summary>
        /// value before change
        /// </summary>
        public T OldValue;
        /// <summary>
        /// new value that will be set to prop
        /// </summary>
        public T NewValue;

        /// <summary>
        /// The internal constructor means only code in this assembly can create these args, so
        /// subscribers only ever receive them. The derived pan and zoom args rely on it, taking
        /// PointUnitCircle and float values.
        /// </summary>
        internal BeforePropChangeEventArgs()
        {
        }
    }

    /// <summary>
    /// Before pan event arguments
    /// </summary>
    public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
    {
    }

    /// <summary>
    /// Before zoom event arguments
    /// </summary>
    public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
    {
    }
}
