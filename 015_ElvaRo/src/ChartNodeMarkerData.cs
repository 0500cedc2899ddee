/*
 * Base node render data plus a 3D position, with base disposal left unchanged.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;

 
class ChartNodeMarkerData : ChartNodeRenderData
{
  internal PointDouble3D m_position;

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }
}
