/*
 * Adds 3D node data: a position, a fourth text, two more tawbn objects, a third rectangle and six
 * PointFloat3D arrays; Dispose releases objects five and six before the base's four.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
 

class ChartNodeRenderData3D : ChartNodeRenderData
{
  internal PointDouble3D m_position;
  internal string m_text4;
  internal tawbn m_object5;
  internal tawbn m_object6;
  internal RectangleRD m_rect3;
  /// <summary>
  /// These hide the base's 2D arrays of the same names, which the base constructor still allocates.
  /// </summary>
  internal PointFloat3D[] m_points1;
  internal PointFloat3D[] m_points3;
  internal PointFloat3D[] m_points2;
  internal PointFloat3D[] m_points4;
  internal PointFloat3D[] m_points5;
  internal PointFloat3D[] m_points6;

  public ChartNodeRenderData3D()
  {
    this.m_text4 = "";
    this.m_object5 = (tawbn) null;
    this.m_object6 = (tawbn) null;
    this.m_rect3 = new RectangleRD();
    // Only arrays 3, 4 and 6 are allocated, with three elements each; arrays 1, 2 and 5 remain
    // null until assigned.
    this.m_points3 = new PointFloat3D[3];
    this.m_points4 = new PointFloat3D[3];
    this.m_points6 = new PointFloat3D[3];
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (this.m_object5 != null)
        this.m_object5.Dispose();
      if (this.m_object6 != null)
        this.m_object6.Dispose();
    }
    this.m_object5 = (tawbn) null;
    this.m_object6 = (tawbn) null;
    base.Dispose(disposing);
  }
}
