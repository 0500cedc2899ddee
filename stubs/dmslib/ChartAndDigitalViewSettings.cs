// Stand-in for dmslib (outside DMS code, not in the repo): the settings dialog of the DataViewer views:
// title and colour theme always; with viewSettings the value boxes (size, labels); with
// chartSettings the chart (X format, legend, grids, events). On OK the owning window redraws
// through its public UpdateTitle, SetBackgroundStyle, UpdateDigitalView and UpdateChart.
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class ChartAndDigitalViewSettings : Window
  {
    private readonly LDData ldData;
    private readonly bool viewSettings, chartSettings;
    private readonly TextBox tbTitle = new TextBox { Width = 200 };
    private readonly CheckBox chkShowTitle = new CheckBox();
    private readonly TextBox tbTitleFontSize = new TextBox { Width = 60 };
    private readonly ComboBox cbTheme = new ComboBox { Width = 120 };
    private readonly TextBox tbBoxSize = new TextBox { Width = 60 };
    private readonly CheckBox chkShowLabels = new CheckBox();
    private readonly ComboBox cbAxisXFormat = new ComboBox { Width = 160 };
    private readonly CheckBox chkShowLegend = new CheckBox();
    private readonly CheckBox chkXGrid = new CheckBox();
    private readonly CheckBox chkYGrid = new CheckBox();
    private readonly CheckBox chkShowEvents = new CheckBox();
    private readonly CheckBox chkValueAtMouse = new CheckBox();

    public ChartAndDigitalViewSettings(LDData ldData, bool viewSettings, bool chartSettings, bool gaugeMode)
    {
      this.ldData = ldData;
      this.viewSettings = viewSettings;
      this.chartSettings = chartSettings;
      DialogParts.NewDialog(this, "Settings");
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      tbTitle.Text = ldData.WindowTitle;
      chkShowTitle.IsChecked = ldData.showTitle;
      tbTitleFontSize.Text = ldData.titleFontSize.ToString();
      for (int i = 0; i < MyGlobals.ColorThemeCount; i++) cbTheme.Items.Add("Theme " + (i + 1));
      cbTheme.SelectedIndex = ldData.colorTheme;
      panel.Children.Add(DialogParts.Row("Title", tbTitle));
      panel.Children.Add(DialogParts.Row("Show title", chkShowTitle));
      panel.Children.Add(DialogParts.Row("Title font size", tbTitleFontSize));
      panel.Children.Add(DialogParts.Row("Colour theme", cbTheme));
      if (viewSettings && ldData.digitalViewSettings != null)
      {
        tbBoxSize.Text = (gaugeMode ? ldData.digitalViewSettings.gaugeSize : ldData.digitalViewSettings.boxSize).ToString();
        chkShowLabels.IsChecked = ldData.digitalViewSettings.showLabels;
        panel.Children.Add(DialogParts.Row(gaugeMode ? "Gauge size" : "Box size", tbBoxSize));
        panel.Children.Add(DialogParts.Row("Show labels", chkShowLabels));
      }
      if (chartSettings && ldData.chartViewSettings != null)
      {
        ChartViewSettingsType c = ldData.chartViewSettings;
        foreach (string f in new[] { "hh:mm", "hh:mm:ss", "date and time", "number" }) cbAxisXFormat.Items.Add(f);
        cbAxisXFormat.SelectedIndex = c.axisXFormat;
        chkShowLegend.IsChecked = c.showLegend;
        chkXGrid.IsChecked = c.showXGrid;
        chkYGrid.IsChecked = c.showYGrid;
        chkShowEvents.IsChecked = c.ShowEvents;
        chkValueAtMouse.IsChecked = c.showValueAtMouseCoords;
        panel.Children.Add(DialogParts.Row("X axis format", cbAxisXFormat));
        panel.Children.Add(DialogParts.Row("Show legend", chkShowLegend));
        panel.Children.Add(DialogParts.Row("X grid", chkXGrid));
        panel.Children.Add(DialogParts.Row("Y grid", chkYGrid));
        panel.Children.Add(DialogParts.Row("Show events", chkShowEvents));
        panel.Children.Add(DialogParts.Row("Value at mouse", chkValueAtMouse));
      }
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
      this.gaugeMode = gaugeMode;
    }

    private readonly bool gaugeMode;

    private bool Accept()
    {
      if (!int.TryParse(tbTitleFontSize.Text, out int titleFontSize) || titleFontSize <= 0) return false;
      ldData.WindowTitle = tbTitle.Text;
      ldData.showTitle = chkShowTitle.IsChecked == true;
      ldData.titleFontSize = titleFontSize;
      ldData.colorTheme = cbTheme.SelectedIndex < 0 ? 0 : cbTheme.SelectedIndex;
      if (viewSettings && ldData.digitalViewSettings != null)
      {
        if (!int.TryParse(tbBoxSize.Text, out int size) || size < 1) return false;
        if (gaugeMode) ldData.digitalViewSettings.gaugeSize = size;
        else ldData.digitalViewSettings.boxSize = size;
        ldData.digitalViewSettings.showLabels = chkShowLabels.IsChecked == true;
      }
      if (chartSettings && ldData.chartViewSettings != null)
      {
        ChartViewSettingsType c = ldData.chartViewSettings;
        c.axisXFormat = cbAxisXFormat.SelectedIndex < 0 ? 0 : cbAxisXFormat.SelectedIndex;
        c.showLegend = chkShowLegend.IsChecked == true;
        c.showXGrid = chkXGrid.IsChecked == true;
        c.showYGrid = chkYGrid.IsChecked == true;
        c.ShowEvents = chkShowEvents.IsChecked == true;
        c.showValueAtMouseCoords = chkValueAtMouse.IsChecked == true;
      }
      DialogParts.CallOwner(Owner, "UpdateTitle");
      DialogParts.CallOwner(Owner, "SetBackgroundStyle");
      if (viewSettings && ldData.digitalViewSettings != null) DialogParts.CallOwner(Owner, "UpdateDigitalView", ldData);
      if (chartSettings && ldData.chartViewSettings != null) DialogParts.CallOwner(Owner, "UpdateChart", ldData, true);
      return true;
    }
  }
}
