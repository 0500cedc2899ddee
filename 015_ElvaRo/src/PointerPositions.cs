/*
 * Tracks the latest position of each active pointer by id. A dictionary gives lookup by id, and a
 * parallel id list keeps the order in which pointers first arrived, so ToArray can return
 * positions in that order. Add, update, remove and clear keep both collections in step.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
 
 

class PointerPositions
{
  [NonSerialized]
  private Dictionary<uint, PointFloat> m_positions;//Pointer ID, position
  private List<uint> m_ids;//ID

  public int Count
  {
    get
    {
      return this.m_positions.Count;
    }
  }

  public PointerPositions(int capacity = 2)
  {
    this.m_positions = new Dictionary<uint, PointFloat>(capacity);
    this.m_ids = new List<uint>(capacity);
  }

  /// <summary>
  /// Returns true for an update of an existing id, which keeps its place in the order, and false
  /// when a new id is appended. Example: add 5, add 7, then update 5 gives ToArray [new 5, 7].
  /// </summary>
  public bool AddOrUpdate(uint pointerId, PointFloat position)
  {
    if (this.m_positions.ContainsKey(pointerId))
    {
      tawel.rbgky(string.Format("PointerPositions exists already, PointerID: {0}, Value: {1}", (object) pointerId, (object) position));
      this.m_positions[pointerId] = position;
      return true;
    }
    tawel.rbgky(string.Format("Creating PointerPosition with PointerID: {0}, Value: {1}", (object) pointerId, (object) position));
    this.m_positions.Add(pointerId, position);
    this.m_ids.Add(pointerId);
    return false;
  }

  public bool Remove(uint pointerId)
  {
    // Unknown ids return false and change nothing.
    if (this.m_positions.ContainsKey(pointerId))
    {
      this.m_positions.Remove(pointerId);
      this.m_ids.Remove(pointerId);
      return true;
    }
    return false;
  }

  public bool TryGetPosition(uint pointerId, ref PointFloat position)
  {
    if (this.m_positions.ContainsKey(pointerId))
    {
      position = this.m_positions[pointerId];
      return true;
    }
    return false;
  }

  public PointFloat[] ToArray()
  {
    PointFloat[] pointFloatArray = new PointFloat[this.m_ids.Count];
    for (int index = 0; index < this.m_ids.Count; ++index)
      pointFloatArray[index] = this.m_positions[this.m_ids[index]];
    return pointFloatArray;
  }

  public void Clear()
  {
    tawel.rblii("PointerPositions.Clear, time: {0}", new object[] { DateTime.Now.ToString("HH:mm:ss.fff") });
    this.m_positions.Clear();
    this.m_ids.Clear();
  }
}
