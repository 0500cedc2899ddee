using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Description of PositionChangedEventArgs.
    /// </summary>
    public class PositionChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// NewValue starts as NaN, so an instance whose value was never assigned can be told apart
        /// from a real 0.
        /// </summary>
        public PositionChangedEventArgs() { }

        #region Class fields

        /// <summary>
        /// Defaults to false; a handler sets it to true.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// New value.
        /// </summary>
        public double NewValue = double.NaN;

        /// <summary>
        /// The cursor for which the position property was changed.
        /// </summary>
        public LineSeriesCursor Cursor;

        #endregion
    }

    // #AUTOGENERATION_END
    #endregion
}
