/*
 * Pairs one axis range, which carries a value interval and a draw rectangle, with the list of
 * DrawData objects rendered for that range. The list is rebuilt empty after deserialization
 * because DrawData is excluded from serialization. Hit tests first reject points outside the
 * range's draw rectangle and then ask the rendering engine about each DrawData in list order,
 * stopping at the first hit. DisposeAndClear and Dispose both release the DrawData objects, and
 * DisposeAndClear also skips null entries.
 */
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Represents a canvas view of the AxisRange.
    /// </summary>
    internal class PagedDrawData : IDisposable
    {
        // NonSerialized because DrawData's aren't serializable - to be re-composed after deserialization.
        [NonSerialized]
        private List<DrawData> m_listDrawData;
        private AxisRange m_axisRange;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Without this step the list would be null after deserialization and every method here
            // would throw.
            m_listDrawData = new List<DrawData>();
        }
        
        public PagedDrawData(AxisRange ar)
        {
            m_axisRange = ar;
            m_listDrawData = new List<DrawData>();
        }

        public void DisposeAndClear()
        {
            // Null entries can be added through AddDrawData, so each one is checked before it is
            // disposed; the list keeps no entries afterward.
            foreach (DrawData dd in m_listDrawData)
            {
                if (dd != null)
                    dd.Dispose();
            }
            m_listDrawData.Clear();
        }

        /// <summary>
        /// The list takes ownership: whatever is added is disposed later by DisposeAndClear or
        /// Dispose.
        /// </summary>
        public void AddDrawData(DrawData dd)
        {
            m_listDrawData.Add(dd);
        }

        public void AddDrawData(DrawData[] dd)
        {
            foreach (DrawData drawData in dd)
            {
                m_listDrawData.Add(drawData);
            }
        }


        /// <summary>
        /// Gets a list of drawdata.
        /// </summary>
        public List<DrawData> ListDrawData
        {
            get { return m_listDrawData; }
        }
        public bool Contains(AxisRange ar)
        {
            if (m_axisRange != null && ar != null)
            {
                // Treats both ranges as closed intervals and reports overlap. For example, [0,10]
                // and [10,20] touch at 10 and return true, while [0,10] and [11,20] return false.
                return !(m_axisRange.Maximum < ar.Minimum || ar.Maximum < m_axisRange.Minimum);
            }
            // A null range on either side counts as no overlap.
            return false;
        }

        public bool IsPointInside(int x, int y, IRenderingEngine re)
        {
            // The bounds test includes the edges, so a point exactly on Right or Bottom still goes
            // on to the per-DrawData checks.
            if (m_axisRange != null &&
                m_axisRange.DrawRectangle.X <= x && x <= m_axisRange.DrawRectangle.Right &&
                m_axisRange.DrawRectangle.Y <= y && y <= m_axisRange.DrawRectangle.Bottom)
            {
                for(int i=0; i<m_listDrawData.Count; i++)
                {
                    DrawData dd = m_listDrawData[i];
                    // Returns on the first DrawData that the engine reports as hit, so list order
                    // decides which one wins, although only a boolean is returned.
                    if(re.IsMouseOverDrawData(dd, x, y))
                        return true;
                }
            }
            return false;
        }

        public bool IsPointInsideTriangle(int x, int y, IRenderingEngine re, float tolerance, out int triangleHitIndex)
        {
            if (m_axisRange != null &&
                m_axisRange.DrawRectangle.X <= x && x <= m_axisRange.DrawRectangle.Right &&
                m_axisRange.DrawRectangle.Y <= y && y <= m_axisRange.DrawRectangle.Bottom)
            {
                for(int i=0; i<m_listDrawData.Count; i++)
                {
                    DrawData dd = m_listDrawData[i];
                    // The engine sets triangleHitIndex for each DrawData it tests; on a hit, the
                    // value from the matching DrawData is passed back unchanged.
                    if(re.IsMouseOverTriangleDrawData(dd, x, y, tolerance, out triangleHitIndex))
                        return true;
                }
            }
            // The out parameter must be assigned on every path, so a miss or a point outside the
            // rectangle reports -1.
            triangleHitIndex = -1;
            return false;
        }

        public void Dispose()
        {
            m_listDrawData.DisposeAllAndClear();
        }

    }
}
