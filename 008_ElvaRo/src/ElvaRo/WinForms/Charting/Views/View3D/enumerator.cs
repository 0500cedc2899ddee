using System.Collections;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Series lists walked one after another.
    /// </summary>
    internal class enumerator<T> : IEnumerable<T>, System.IDisposable // View3D.SeriesAndWorldCoords.GetAll3DSeries walks it in a using block
    {
        private readonly List<IEnumerable<T>> m_lists = new List<IEnumerable<T>>();

        internal void Add(IEnumerable<T> list)
        {
            if (list != null)
                m_lists.Add(list);
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (IEnumerable<T> list in m_lists)
                foreach (T item in list)
                    yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Drops the held list references once the caller has copied the series.</summary>
        public void Dispose()
        {
            m_lists.Clear();
        }
    }
}
