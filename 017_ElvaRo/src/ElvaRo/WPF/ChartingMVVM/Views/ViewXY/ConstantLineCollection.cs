using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Strongly typed collection for ConstantLine.
    /// </summary>
    public class ConstantLineCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine>
    {
        /// <summary>
        /// The public parameterless constructor lets XAML create the collection; the generic
        /// argument restricts items to ConstantLine.
        /// </summary>
        public ConstantLineCollection() { }
    }

    // #AUTOGENERATION_END
    #endregion
}
