// XYBarRenderingData: BarSeries names it jjkuu, and the chart reads its lists under its own names.
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// The four lists are parallel: entry i of each describes the same bar, so they are always
    /// added to and cleared together.
    /// </summary>
    internal class XYBarRenderingData : IDisposable
    {
        private BarSeries m_barSeries;

        [NonSerialized]
        internal List<RectangleRD> m_rectangles = new List<RectangleRD>();
        internal List<double> m_values = new List<double>();
        internal List<Fill> m_fills = new List<Fill>();
        internal List<int> m_dataIndexs = new List<int>();

        public XYBarRenderingData(BarSeries bs)
        {
            this.m_barSeries = bs;
            this.m_rectangles = new List<RectangleRD>();
            this.m_values = new List<double>();
            this.m_fills = new List<Fill>();
            this.m_dataIndexs = new List<int>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fills are disposed and the other lists only emptied. All lists are then set to null, so
        /// Clear and AddData must not be called after Dispose.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_fills != null)
                    this.m_fills.DisposeAllAndClear();

                if (this.m_values != null)
                    this.m_values.Clear();
                if (this.m_dataIndexs != null)
                    this.m_dataIndexs.Clear();
                if (this.m_rectangles != null)
                    this.m_rectangles.Clear();
            }
            this.m_fills = null;
            this.m_values = null;
            this.m_dataIndexs = null;
            this.m_rectangles = null;
        }

        /// <summary>
        /// Disposes each fill before dropping it. Unlike Dispose, this leaves the instance usable.
        /// </summary>
        public void Clear()
        {
            this.m_rectangles.Clear();
            this.m_values.Clear();
            foreach (Fill f in this.m_fills)
                f.Dispose();
            this.m_fills.Clear();
            this.m_dataIndexs.Clear();
        }

        /// <summary>
        /// Returns the bar count after the add, which is the new bar's index plus one. The first
        /// call returns 1.
        /// </summary>
        public int AddData(RectangleRD rect, double value, Fill fill, int dataIndex)
        {
            this.m_rectangles.Add(rect);
            this.m_values.Add(value);
            this.m_fills.Add(fill);
            this.m_dataIndexs.Add(dataIndex);
            return this.m_rectangles.Count;
        }

        /// <summary>
        /// m_rectangles is marked NonSerialized, so it is recreated here as an empty list.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_rectangles = new List<RectangleRD>();
        }
    }
}
