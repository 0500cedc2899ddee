// sealed_namespace: MapLayer.Dispose / FreeDrawData call Library.Free and Library.FreeEx; only those two members are here.
using System;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal static class sealed_namespace
    {
        internal static class Library
        {
            /// <summary>
            /// Disposes every item of the array (null entries are skipped).
            /// </summary>
            internal static void Free<T>(T[] items) where T : IDisposable
            {
                if (items == null)
                    return;
                foreach (T item in items)
                    if (item != null)
                        item.Dispose();
            }

            /// <summary>
            /// Frees the draw data of every item of the array (null entries are skipped).
            /// </summary>
            internal static void FreeEx<T>(T[] items) where T : IDDContainer
            {
                if (items == null)
                    return;
                foreach (T item in items)
                    if (item != null)
                        item.FreeDrawData();
            }
        }
    }
}
