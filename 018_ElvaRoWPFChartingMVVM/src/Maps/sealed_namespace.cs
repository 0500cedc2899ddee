// sealed_namespace: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/sealed_namespace.cs (017 and 018 hold none), with this
// flavour's namespace; 018 MapLayer calls Library.Free and Library.FreeEx as 016's MapLayer does.
// Written from its callers (MapLayer.Dispose / FreeDrawData): declared in no part; only the two members they call.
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
