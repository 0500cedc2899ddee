namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    /// <summary>
    /// Custom line events args.
    /// </summary>
    public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
    {
        /// <summary>
        /// This polar series is retrieved when customizing data point coordinates and colors.
        /// Thus if for example you would like to know who is the Name or position of owner chart,
        /// you can do so by accessing this property.
        /// </summary>
        public SeriesBasePolar Series;
    }
}
