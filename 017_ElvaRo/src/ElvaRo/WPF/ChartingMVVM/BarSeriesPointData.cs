using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Holds four parallel lists, one entry per bar, so index i in each list refers to the same
    /// bar. AddPoint and Clear keep them the same length.
    /// </summary>
    internal class BarSeriesPointData : IDisposable
    {

        [NonSerialized]
        internal List<RectangleRD> m_pointsOut;
        /// <summary>
        /// Calculated heights of bars [axis value units]
        /// </summary>
        internal List<double> m_pointHeights;
        /// <summary>
        /// colors of bars. 
        /// if data value is (positive), use (m_gradientFill or m_solidFill)
        /// if data value is not (positive), use (m_gradientFillNegative or m_solidFillNegative)
        /// </summary>
        internal List<Fill> m_pointColors;
        /// <summary>
        /// bar color palette steps. In internal 0->255
        /// </summary>
        internal List<int> m_pointSteps;
        /// <summary>
        /// The owner is stored but never read by the code in this class.
        /// </summary>
        SeriesXY.BarSeries m_owner;
        public BarSeriesPointData(SeriesXY.BarSeries owner)
        {
            m_owner = owner;
            m_pointsOut = new List<RectangleRD>();
            m_pointHeights = new List<double>();
            m_pointColors = new List<Fill>();
            m_pointSteps = new List<int>();
        }
        #region dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// After Dispose all four lists are null, so any later call to Clear or AddPoint throws
        /// NullReferenceException.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_pointColors != null)
                {
                    // Fills own resources, so they are disposed as well as removed. The other
                    // lists hold plain values.
                    m_pointColors.DisposeAllAndClear();
                }
                if (m_pointHeights != null)
                {
                    m_pointHeights.Clear();
                }
                if (m_pointSteps != null)
                {
                    m_pointSteps.Clear();
                }
                if (m_pointsOut != null)
                {
                    m_pointsOut.Clear();
                }
            }
            m_pointColors = null;
            m_pointHeights = null;
            m_pointSteps = null;
            m_pointsOut = null;
        }
        #endregion

        /// <summary>
        /// Clear point list
        /// </summary>
        public void Clear()
        {
            m_pointsOut.Clear();
            m_pointHeights.Clear();
            // Fills are disposed before the list is cleared, because once cleared they could no
            // longer be reached to dispose.
            foreach (Fill f in m_pointColors)
            {
                f.Dispose();
            }
            m_pointColors.Clear();
            m_pointSteps.Clear();
        }

        /// <summary>
        /// Add a point to point list (internal use)
        /// </summary>
        /// <param name="point">point</param>
        /// <param name="heightMinMax">height - this is needed for setting drawing order based on heights</param>
        /// <returns>Id of the point</returns>
        public int AddPoint(RectangleRD point, double heightMinMax, Fill pointColor, int colorStep)
        {
            m_pointsOut.Add(point);
            m_pointHeights.Add(heightMinMax);
            m_pointColors.Add(pointColor);
            m_pointSteps.Add(colorStep);
            
            // The returned id is one-based: the first bar added gets 1, the third gets 3. Subtract
            // one to index the lists.
            int pid = m_pointsOut.Count;
            
            return pid;
        }

        /// <summary>
        /// Only the rectangle list is rebuilt after deserialization because it is the only one
        /// marked NonSerialized. The other lists come back with the stream.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.m_pointsOut = new List<RectangleRD>();
        }
    }
}
