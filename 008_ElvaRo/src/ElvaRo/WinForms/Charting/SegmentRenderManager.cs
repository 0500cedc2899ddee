/*
 * Owns the render objects drawn for one SeriesSegment. It can add them, dispose and clear them,
 * and hit test them. A hit test first checks the point against the segment's bounds and then asks
 * the rendering engine about each object in turn. Overlaps compares the start/end range of this
 * segment with another one.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
  #region class SegmentRenderManager.
  /// <summary>
  /// Holds the render objects of a segment and hit tests them.
  /// </summary>
  internal class SegmentRenderManager : IDisposable
  {
    #region Data.
    [NonSerialized()]
    private List<RenderObject> m_renderObjects;
    private SeriesSegment m_segment;
    #endregion

    /// <summary>
    /// The object list is NonSerialized, so it is recreated empty after deserialization.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized()]
    private void FixNonSerializedObjects(System.Runtime.Serialization.StreamingContext context)
    {
      m_renderObjects = new List<RenderObject>();
    }

    public SegmentRenderManager(SeriesSegment segment)
    {
      m_segment = segment;
      m_renderObjects = new List<RenderObject>();
    }

    public void ClearRenderObjects()
    {
      // Null entries are skipped here, since AddRenderObject and AddRenderObjects accept whatever
      // they are given.
      foreach (RenderObject renderObject in m_renderObjects)
      {
        if (renderObject != null)
          renderObject.Dispose();
      }
      m_renderObjects.Clear();
    }

    public void AddRenderObject(RenderObject renderObject)
    {
      m_renderObjects.Add(renderObject);
    }

    public void AddRenderObjects(RenderObject[] renderObjects)
    {
      foreach (RenderObject renderObject in renderObjects)
        m_renderObjects.Add(renderObject);
    }

    /// <summary>
    /// True when the ranges of this segment and the given segment overlap.
    /// </summary>
    public bool Overlaps(SeriesSegment segment)
    {
      // Both ends count as inclusive. Ranges 0–10 and 10–20 overlap, because neither end lies
      // below the other start, while 0–9 and 10–20 do not. A null segment on either side gives
      // false.
      return m_segment != null && segment != null && !(m_segment.m_end < segment.m_start) && !(segment.m_end < m_segment.m_start);
    }

    public bool HitTest(int x, int y, IRenderingEngine engine)
    {
      // An inclusive bounds check rejects points outside the segment before any per-object engine
      // test. The first object the engine reports as hit ends the search.
      if (m_segment != null && m_segment.m_bounds.X <= x && x <= m_segment.m_bounds.Right && m_segment.m_bounds.Y <= y && y <= m_segment.m_bounds.Bottom)
      {
        for (int i = 0; i < m_renderObjects.Count; i++)
        {
          RenderObject renderObject = m_renderObjects[i];
          if (engine.HitTestObject(renderObject, x, y))
            return true;
        }
      }
      return false;
    }

    public bool HitTest(int x, int y, IRenderingEngine engine, float tolerance, out int pointIndex)
    {
      if (m_segment != null && m_segment.m_bounds.X <= x && x <= m_segment.m_bounds.Right && m_segment.m_bounds.Y <= y && y <= m_segment.m_bounds.Bottom)
      {
        for (int i = 0; i < m_renderObjects.Count; i++)
        {
          RenderObject renderObject = m_renderObjects[i];
          // pointIndex comes from the engine for the first object that hits. It is -1 when the
          // point is outside the bounds or no object hits.
          if (engine.HitTestObjectIndex(renderObject, x, y, tolerance, out pointIndex))
            return true;
        }
      }
      pointIndex = -1;
      return false;
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes by callers affect what is hit tested and
    /// disposed.
    /// </summary>
    public List<RenderObject> RenderObjects
    {
      get { return m_renderObjects; }
    }

    /// <summary>
    /// Disposes every object and clears the list through the DisposeAllAndClear extension.
    /// </summary>
    public void Dispose()
    {
      m_renderObjects.DisposeAllAndClear();
    }
  }
  #endregion
}
