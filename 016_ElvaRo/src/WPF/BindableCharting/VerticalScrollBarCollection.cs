// VerticalScrollBarCollection: declared nowhere in the repository; the typed child collection that its callers
// (the chart's VerticalScrollBars) register as a dependency property, written like this flavour's other collections.

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Typed collection of VerticalScrollBar objects, based on ChildObjectCollection.
    /// </summary>
    public class VerticalScrollBarCollection : ChildObjectCollection<VerticalScrollBar>
    {
        public VerticalScrollBarCollection() { }
    }
}
