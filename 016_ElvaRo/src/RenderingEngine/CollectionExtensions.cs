using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo
{
    /// <summary>
    /// Helpers the engines share.
    /// </summary>
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Disposes every item that is not null, then empties the list.
        /// </summary>
        internal static void DisposeAllAndClear<T>(this List<T> list) where T : IDisposable
        {
            if (list == null)
                return;
            foreach (T item in list)
            {
                if (item != null)
                    item.Dispose();
            }
            list.Clear();
        }

        internal static SharpDX.Vector3 ToVector3(this PointDouble3D point)
        {
            return new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);
        }
    }
}
