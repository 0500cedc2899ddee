// Stand-in for dmslib (outside DMS code, not in the repo): the settings of one view window, saved as XML
// by Serialization. The export writers are not saved.
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;

namespace dmslib
{
  public class LDData
  {
    public List<ChannelViewType> channelList = new List<ChannelViewType>();
    public BottomHoleSettings bottomHoleSettings = new BottomHoleSettings();
    public ChartViewSettingsType chartViewSettings = null;
    public DigitalViewSettingsType digitalViewSettings = null;
    public DataTableViewSettings dataTableViewSettings = null;
    public EventLoggerSettings eventLoggerSettings = null;
    public List<AlarmSettingsType> alarms = null;
    public List<HorizontalLine> HorizontalLines = null;
    public string alarmSound = "";
    public ConvertDataGrid.DataGridProperties dataGridProperties = null;
    public string WindowTitle = "";
    public bool showTitle = true;
    public int titleFontSize = 0;
    /// <summary>The title colour of each colour theme.</summary>
    public SerializedColor[] _titleColor = null;
    public int colorTheme = 0;
    public int WindowFrameStyle = 0;
    public double WindowX = 0;
    public double WindowY = 0;
    public double WindowWidth = 0;
    public double WindowHeight = 0;

    [XmlIgnore]
    public Color titleColor
    {
      get { return _titleColor != null && colorTheme >= 0 && colorTheme < _titleColor.Length ? (Color)_titleColor[colorTheme] : Colors.Black; }
    }

    [XmlIgnore] public DataWriter exportCSV = new DataWriter(DataWriter.Kind.CSV);
    [XmlIgnore] public DataWriter exportTXT = new DataWriter(DataWriter.Kind.TXT);
    [XmlIgnore] public DataWriter copyClipboard = new DataWriter(DataWriter.Kind.Clipboard);
  }
}
