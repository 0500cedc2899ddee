namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Property-grid category names of the polar view's dependency properties.
    /// </summary>
    internal static class DependencyPropertyCategory
    {
        internal const string Chart = "Chart";
    }
}
