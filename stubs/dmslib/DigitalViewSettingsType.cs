// Stand-in for dmslib (outside DMS code, not in the repo): the settings of the digital (value box) view.
using System.Collections.Generic;
using System.Windows.Media;

namespace dmslib
{
  public class DigitalViewSettingsType
  {
    public enum BoxStyleEnum { ValueBoxes, Gauges }

    public int boxStyle = (int)BoxStyleEnum.ValueBoxes;
    public int boxSize = 1;
    public int gaugeSize = 1;
    public bool showLabels = true;
    public Color labelsColor = Colors.Black;
    public int labelsFontSize = 0;
    public List<ValueBoxViewType> valueBoxes = new List<ValueBoxViewType>();
  }
}
