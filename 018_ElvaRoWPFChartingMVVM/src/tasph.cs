// tasph<T>: declared in no part. Its callers enumerate a chart list that may be null with
// "foreach (var item in list ?? global::tasph<T>.amsyy)", so amsyy is an empty sequence of T (as 016's EmptyList<T>.Value).
using System.Collections.Generic;

internal static class tasph<T>
{
    internal static readonly IList<T> amsyy = new T[0];
}
