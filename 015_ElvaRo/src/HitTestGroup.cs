/*
 * Groups render objects behind one shared bounds object, so a hit test can reject a point before
 * asking the rendering engine about each object. Both IsHit overloads first test the point against
 * the bounds rectangle rbkzt, edges included, then query the objects in insertion order and return
 * at the first engine hit. The object list is not serialized and is recreated empty after
 * deserialization.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

 
 
class HitTestGroup : IDisposable
{
  [NonSerialized]
  private List<tawbn> m_objects;
  private tawdw m_bounds;
  public List<tawbn> Objects{get{
      return this.m_objects;
    }}

  [OnDeserialized]
  private void OnDeserialized(StreamingContext context)
  {
    this.m_objects = new List<tawbn>();
  }

  public HitTestGroup(tawdw bounds)
  {
    this.m_bounds = bounds;
    this.m_objects = new List<tawbn>();
  }

  public void DisposeObjects()
  {
    foreach (tawbn current in this.m_objects)
    {
      if (current != null)
        current.Dispose();
    }
    this.m_objects.Clear();
  }

  public void Add(tawbn renderObject)
  {
    this.m_objects.Add(renderObject);
  }

  public void Add(tawbn[] renderObjects)
  {
    foreach (tawbn renderObject in renderObjects)
      this.m_objects.Add(renderObject);
  }

  public bool Overlaps(tawdw other)
  {
    // Either bounds being null counts as no overlap; otherwise the rbgqo..rbgqp ranges overlap
    // unless one ends before the other starts, so touching ends still overlap.
    if (!(this.m_bounds != (tawdw) null & other != (tawdw) null) || this.m_bounds.rbgqp < other.rbgqo || other.rbgqp < this.m_bounds.rbgqo)
      return false;
    return true;
  }

  public bool IsHit(int x, int y, IRenderingEngine engine)
  {
    if (this.m_bounds != (tawdw) null && (double) this.m_bounds.rbkzt.X <= (double) x && (double) x <= this.m_bounds.rbkzt.Right && (double) this.m_bounds.rbkzt.Y <= (double) y && (double) y <= this.m_bounds.rbkzt.Bottom)
    {
      for (int index = 0; index < this.m_objects.Count; ++index)
      {
        tawbn renderObject = this.m_objects[index];
        if (engine.rbrdl(renderObject, x, y))
          return true;
      }
    }
    return false;
  }

  public bool IsHit(int x, int y, IRenderingEngine engine, float tolerance, out int hitIndex)
  {
    if (this.m_bounds != (tawdw) null && (double) this.m_bounds.rbkzt.X <= (double) x && (double) x <= this.m_bounds.rbkzt.Right && (double) this.m_bounds.rbkzt.Y <= (double) y && (double) y <= this.m_bounds.rbkzt.Bottom)
    {
      for (int index = 0; index < this.m_objects.Count; ++index)
      {
        tawbn renderObject = this.m_objects[index];
        if (engine.rbrcz(renderObject, x, y, tolerance, out hitIndex))
          return true;
      }
    }
    // hitIndex is -1 when the point is outside the bounds or no object is hit; on a hit it holds
    // whatever the engine reported.
    hitIndex = -1;
    return false;
  }

  public void Dispose()
  {
    this.m_objects.DisposeAllAndClear<tawbn>();
  }
}
