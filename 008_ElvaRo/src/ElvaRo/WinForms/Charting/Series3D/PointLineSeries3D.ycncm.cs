// Written from its callers (Views/View3D/View3D.3.cs): PointLineSeries3D.ycncm is declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting.Series3D
{
  public partial class PointLineSeries3D
  {
    /// <summary>
    /// The series' own point record, one of the four point list types the screen projection takes.
    /// </summary>
    internal struct ycncm
    {
    }
  }
}
