using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// XYBarRenderingData
    /// </summary>
    internal class XYBarRenderingData : IDisposable
    {
        private BarSeries m_barSeries = null;

        /// <summary>
        /// Rectangles
        /// </summary>
        [NonSerializedAttribute]
        internal List<RectangleRD> m_rectangles = new List<RectangleRD>();

        /// <summary>
        /// Rectangle's value
        /// </summary>
        internal List<double> m_values = new List<double>();

        /// <summary>
        /// Rectangle fill
        /// </summary>
        internal List<Fill> m_fills = new List<Fill>();

        /// <summary>
        /// Data indexs.
        /// </summary>
        internal List<int> m_dataIndexs = new List<int>();

        /// <summary>
        /// Creates a new instance of XYBarRenderingData.
        /// </summary>
        /// <param name="bs"></param>
        public XYBarRenderingData(BarSeries bs)
        {
            this.m_barSeries = bs;
            m_rectangles = new List<RectangleRD>();
            m_values = new List<double>();
            m_fills = new List<Fill>();
            m_dataIndexs = new List<int>();
        }

        /// <summary>
        /// Dispose method for the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The lists are set to null whether or not disposing is true, so any later Clear or
            // AddData call throws NullReferenceException.
            if (disposing)
            {
                if (m_fills != null)
                {
                    m_fills.DisposeAllAndClear();
                }
                if (m_values != null)
                    m_values.Clear();
                if (m_dataIndexs != null)
                    m_dataIndexs.Clear();
                if (m_rectangles != null)
                    m_rectangles.Clear();
            }
            m_fills = null;
            m_values = null;
            m_dataIndexs = null;
            m_rectangles = null;
        }

        /// <summary>
        /// Clear rectangles.
        /// </summary>
        public void Clear()
        {
            this.m_rectangles.Clear();
            this.m_values.Clear();
            // Fills are disposed before the list is emptied. A fill passed to AddData is owned by
            // this object from then on.
            foreach (Fill f in m_fills)
                f.Dispose();
            this.m_fills.Clear();
            this.m_dataIndexs.Clear();
        }

        /// <summary>
        /// Add a new data item.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="value"></param>
        /// <param name="fill"></param>
        /// <param name="dataIndex"></param>
        /// <returns></returns>
        public int AddData(RectangleRD rect, double value, Fill fill, int dataIndex)
        {
            // All four lists grow together to keep their indexes aligned. The return value is the
            // new count, so the first call returns 1.
            m_rectangles.Add(rect);
            m_values.Add(value);
            m_fills.Add(fill);
            m_dataIndexs.Add(dataIndex);
            return m_rectangles.Count;
        }

        /// <summary>
        /// On deserialized.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The rectangles are not serialized, so the list is null after deserialization. It is
            // recreated here so that AddData and Clear work.
            m_rectangles = new List<RectangleRD>();
        }
    }
}
