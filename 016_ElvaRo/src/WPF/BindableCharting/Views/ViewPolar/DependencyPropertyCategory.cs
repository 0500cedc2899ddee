namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// Property-grid category names of the polar view's dependency properties
    /// (the 017/018 ViewPolarBase copies write [Category("Chart")] on the same properties).
    /// </summary>
    internal static class DependencyPropertyCategory
    {
        internal const string Chart = "Chart";
    }
}
