// tasph<T>: its callers enumerate a chart list that may be null with
// "foreach (var item in list ?? global::tasph<T>.amsyy)", so amsyy is an empty sequence of T.
using System.Collections.Generic;

internal static class tasph<T>
{
    internal static readonly IList<T> amsyy = new T[0];
}
