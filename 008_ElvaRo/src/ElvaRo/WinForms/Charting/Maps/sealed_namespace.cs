using System;
using System.Collections;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Maps
{
    internal static class sealed_namespace
    {
        internal enum NodeFlags : uint
        {
            MA = 0
        }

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
