// Stand-in for dmslib (outside DMS code, not in the repo): a colour that the XML settings files can hold,
// converted to and from System.Windows.Media.Color.
using System.Windows.Media;

namespace dmslib
{
  public struct SerializedColor
  {
    public byte A;
    public byte R;
    public byte G;
    public byte B;

    public static implicit operator SerializedColor(Color c) { return new SerializedColor { A = c.A, R = c.R, G = c.G, B = c.B }; }
    public static implicit operator Color(SerializedColor c) { return Color.FromArgb(c.A, c.R, c.G, c.B); }
  }
}
