namespace ElvaRo.WPF.ChartingMVVM
{
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;

    /// <summary>
    /// Shared empty, read-only list of chart nodes.
    /// </summary>
    /// <typeparam name="T">List element type.</typeparam>
    internal static class EmptyNodeList<T> where T : ChartNode
    {
        /// <summary>
        /// Empty read-only list instance.
        /// </summary>
        internal static readonly IList<T> Instance = new ReadOnlyCollection<T>(new ChildObjectCollection<T>());
    }
}
