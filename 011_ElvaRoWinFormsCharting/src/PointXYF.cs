/*
 * Generic holder for two floats and an array of E values.
 */
namespace ElvaRo.WinForms.Charting
{
  internal class PointXYF<E>
  {
    internal float m_fZn;
    internal float m_fNewY;
    internal E[] m_valArray;
  }
}
