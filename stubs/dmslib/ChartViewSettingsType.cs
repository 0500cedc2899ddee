// Stand-in for dmslib (outside DMS code, not in the repo): the settings of the chart view (axes, series,
// legend, grid, events).
using System.Collections.Generic;
using System.Windows.Media;

namespace dmslib
{
  public class ChartViewSettingsType
  {
    public List<AxisSettingsType> axes = new List<AxisSettingsType>();
    public AxisSettingsType2 axisX = new AxisSettingsType2();
    public List<LineViewSettingsType> series = new List<LineViewSettingsType>();
    public List<string> HiddenSerieList = new List<string>();
    public double[] EventListPosition = null;
    public int DigitalViewStyle = 0;
    public bool GaugeMode = false;
    public int axesStyle = 0;
    public int axesAutoPlacementMode = 0;
    public int axisXFormat = 0;
    public int axisXTitleFontSize = 0;
    public int axisXLabelsFontSize = 0;
    public int axesYTitleFontSize = 0;
    public int axesYLabelsFontSize = 0;
    public int legendLabelsFontSize = 0;
    public int legendNumberOfColumns = 1;
    public int legendPosition = 0;
    public bool showLegend = true;
    public bool ShowEvents = true;
    public int EventAnnotationStyle = MyGlobals.EventAnnotationStyle.Short;
    public bool showAxisXName = true;
    public bool showXGrid = true;
    public bool showYGrid = true;
    public bool showGridStrips = false;
    public bool showValueAtMouseCoords = true;
    public int AnnotationFontSize = 0;
    public Color axisXTitleColor;
    public Color axisXLabelsColor;
    public Color axesYTitleColor;
    public Color axesYLabelsColor;
    public Color legendLabelsColor;
  }
}
