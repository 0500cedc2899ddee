/*
 * Holds reusable per-node render state: three strings, four tawbn objects, two rectangles, a color
 * and four point arrays sized 12, 12, 9 and 9. Dispose(bool) is the override point for subclasses,
 * which release their own objects and then call the base.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using System;

 
class ChartNodeRenderData
{
  internal ChartNode m_node;
  internal string m_text1;
  internal string m_text2;
  internal string m_text3;
  internal tawbn m_object1;
  internal tawbn m_object2;
  internal tawbn m_object3;
  internal tawbn m_object4;
  internal RectangleRD m_rect1;
  internal RectangleRD m_rect2;
  internal ColorRD m_color;
  internal PointFloat[] m_points1;
  internal PointFloat[] m_points2;
  internal PointFloat[] m_points3;
  internal PointFloat[] m_points4;

  public ChartNodeRenderData()
  {
    this.m_node = (ChartNode) null;
    // Texts start empty rather than null.
    this.m_text1 = "";
    this.m_text2 = "";
    this.m_text3 = "";
    this.m_object1 = (tawbn) null;
    this.m_object2 = (tawbn) null;
    this.m_object3 = (tawbn) null;
    this.m_object4 = (tawbn) null;
    this.m_rect1 = new RectangleRD();
    this.m_rect2 = new RectangleRD();
    this.m_color = ColorRD.White;
    this.m_points1 = new PointFloat[12];
    this.m_points2 = new PointFloat[12];
    this.m_points3 = new PointFloat[9];
    this.m_points4 = new PointFloat[9];
  }

  public void Dispose()
  {
    GC.SuppressFinalize((object) this);
    this.Dispose(true);
  }

  /// <summary>
  /// Objects are disposed only when disposing is true, but all four references are nulled either
  /// way, so a second Dispose finds nothing to release.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (this.m_object1 != null)
        this.m_object1.Dispose();
      if (this.m_object2 != null)
        this.m_object2.Dispose();
      if (this.m_object3 != null)
        this.m_object3.Dispose();
      if (this.m_object4 != null)
        this.m_object4.Dispose();
    }
    this.m_object1 = (tawbn) null;
    this.m_object2 = (tawbn) null;
    this.m_object3 = (tawbn) null;
    this.m_object4 = (tawbn) null;
  }
}
