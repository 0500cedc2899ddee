/*
 * Tracks active touch or mouse points by a numeric ID. A dictionary gives direct lookup of each
 * point's location, and a separate list records the IDs in the order they were first added.
 * SetPoint, Remove and Clear change both collections together, so both always hold the same IDs,
 * which lets GetAllPoints walk the list and index the dictionary without a missing key. Adds,
 * updates and clears are written to the DbgOut log.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Diag;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Multi-point-entry container consisting of a dictionary and a 
    /// separated ordering list.
    /// </summary>
    internal class TouchPointContainer
    {
        [NonSerialized]
        private Dictionary<uint, ElvaRo.RenderingDefinitions.PointFloat> m_dictPoints;
        /// <summary>
        /// The list holds arrival order, which the dictionary alone does not provide.
        /// </summary>
        private List<uint> m_listOrdering;

        public int PointCount
        {
            get
            { return m_dictPoints.Count; }
        }

        public TouchPointContainer(int initialCount = 2)
        {
            // initialCount only presizes both collections; they grow past it as more points are
            // added.
            m_dictPoints = new Dictionary<uint, ElvaRo.RenderingDefinitions.PointFloat>(initialCount);
            m_listOrdering = new List<uint>(initialCount);
        }

        /// <summary>
        /// Sets a point to the container.
        /// </summary>
        /// <param name="pointID">MouseTouchPoint.Id</param>
        /// <param name="location">Point location</param>
        /// <returns>True if point was updated in the collection, false if it was added.</returns>
        public bool SetPoint(uint pointID, ElvaRo.RenderingDefinitions.PointFloat location)
        {
            if (m_dictPoints.ContainsKey(pointID))
            {
                DbgOut.Log(string.Format("Pointcontainer: update SetPoint({0}, {1})", pointID, location));
                // An update changes the location but not the point's position in the ordering
                // list.
                m_dictPoints[pointID] = location;
                return true;
            }
            else
            {
                DbgOut.Log(string.Format("Pointcontainer: add SetPoint({0}, {1})", pointID, location));
                m_dictPoints.Add(pointID, location);
                // A new ID is appended, so it comes last in GetAllPoints until earlier points are
                // removed.
                m_listOrdering.Add(pointID);
                return false;
            }
        }

        public bool Remove(uint pointID)
        {
            if (m_dictPoints.ContainsKey(pointID))
            {
                m_dictPoints.Remove(pointID);
                // List.Remove does a linear search; IDs are unique here because SetPoint never
                // appends an existing ID.
                m_listOrdering.Remove(pointID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The point is passed by ref, so when the ID is absent the caller's value is left as it
        /// was and false is returned.
        /// </summary>
        public bool GetPoint(uint pointID, ref ElvaRo.RenderingDefinitions.PointFloat point)
        {
            if (m_dictPoints.ContainsKey(pointID))
            {
                point = m_dictPoints[pointID];
                return true;
            }
            return false;
        }

        public ElvaRo.RenderingDefinitions.PointFloat[] GetAllPoints()
        {
            // The result is a new array in first-added order. For example, after adding IDs 7 and
            // then 3, and updating 7, the result still lists 7 first.
            ElvaRo.RenderingDefinitions.PointFloat[] coords = new ElvaRo.RenderingDefinitions.PointFloat[m_listOrdering.Count];
            for (int i = 0; i < m_listOrdering.Count; i++)
                coords[i] = m_dictPoints[m_listOrdering[i]];

            return coords;
        }

        public void Clear()
        {
            DbgOut.LogFormat("{0} TouchPointContainer points cleared.", DateTime.Now.ToString("d.M.yyyy hh:mm:ss,fff"));
            m_dictPoints.Clear();
            m_listOrdering.Clear();
        }
    }
}
