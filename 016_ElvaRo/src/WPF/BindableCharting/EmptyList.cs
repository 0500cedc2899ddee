// EmptyList<T>: callers enumerate a chart list that may be null with
// "foreach (var item in list ?? EmptyList<T>.Value)", so Value is an empty sequence of T (a list: some callers keep it in an IList<T> variable).
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// An empty sequence of T, to enumerate in place of a null list.
    /// </summary>
    internal static class EmptyList<T>
    {
        internal static readonly IList<T> Value = new T[0];
    }
}
