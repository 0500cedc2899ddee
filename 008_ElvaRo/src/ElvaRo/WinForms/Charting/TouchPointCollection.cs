/*
 * Tracks active pointer positions by pointer id. A dictionary gives lookup by id, and a parallel
 * id list keeps the order in which pointers first appeared. Add, remove and clear update both
 * together, so ToArray can return positions in that order. Adding, updating and clearing also
 * write a diagnostic log line.
 */
using System;
using System.Collections.Generic;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  #region class TouchPointCollection.
  /// <summary>
  /// Keeps the positions of active pointers in the order they were added.
  /// </summary>
  internal class TouchPointCollection
  {
    #region Data.
    [NonSerialized()]
    private Dictionary<uint, RD.PointFloat> m_points;
    private List<uint> m_pointerIds;
    #endregion

    public int Count
    {
      get { return m_points.Count; }
    }

    public TouchPointCollection(int capacity = 2)
    {
      m_points = new Dictionary<uint, RD.PointFloat>(capacity);
      m_pointerIds = new List<uint>(capacity);
    }

    /// <summary>
    /// Adds or updates a pointer position.
    /// </summary>
    /// <returns>True if the pointer already existed.</returns>
    public bool AddOrUpdate(uint pointerId, RD.PointFloat position)
    {
      // An existing pointer only gets a new position, so its place in the order does not change.
      if (m_points.ContainsKey(pointerId))
      {
        Diag.DbgOut.Log(String.Format(StringTable.Get(1430), pointerId, position));
        m_points[pointerId] = position;
        return true;
      }
      Diag.DbgOut.Log(String.Format(StringTable.Get(1532), pointerId, position));
      m_points.Add(pointerId, position);
      m_pointerIds.Add(pointerId);
      return false;
    }

    public bool Remove(uint pointerId)
    {
      if (m_points.ContainsKey(pointerId))
      {
        m_points.Remove(pointerId);
        // Ids are only added to the list when new, so each appears once and List.Remove deletes
        // that single entry.
        m_pointerIds.Remove(pointerId);
        return true;
      }
      return false;
    }

    /// <summary>
    /// When the id is unknown, position is left as passed in and false is returned.
    /// </summary>
    public bool TryGetPosition(uint pointerId, ref RD.PointFloat position)
    {
      if (m_points.ContainsKey(pointerId))
      {
        position = m_points[pointerId];
        return true;
      }
      return false;
    }

    /// <summary>
    /// Order follows first addition: adding pointer 5, then 3, then updating 5 gives [position of
    /// 5, position of 3].
    /// </summary>
    public RD.PointFloat[] ToArray()
    {
      RD.PointFloat[] points = new RD.PointFloat[m_pointerIds.Count];
      for (int i = 0; i < m_pointerIds.Count; i++)
        points[i] = m_points[m_pointerIds[i]];
      return points;
    }

    public void Clear()
    {
      // Logs the clear with the current local time, then empties both the dictionary and the id
      // list.
      Diag.DbgOut.LogFormat(StringTable.Get(1479), new object[] { DateTime.Now.ToString(StringTable.Get(1327)) });
      m_points.Clear();
      m_pointerIds.Clear();
    }
  }
  #endregion
}
