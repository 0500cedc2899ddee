// Stand-in for dmslib (outside DMS code, not in the repo): the box of the digital view that shows the
// current value of one channel with its name and unit, or, for a channel whose unit is a text
// list, the value as a whole number. A value that is not valid is shown greyed; an alarm turns the
// box red.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using dct;

namespace dmslib
{
  public class ucValueBox : UserControl
  {
    public Grid gdAll = new Grid();
    private readonly Border border = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(3) };
    private readonly TextBlock tbName = new TextBlock { TextAlignment = TextAlignment.Center };
    private readonly TextBlock tbValue = new TextBlock { TextAlignment = TextAlignment.Center, FontWeight = FontWeights.Bold };
    private readonly TextBlock tbUnit = new TextBlock { TextAlignment = TextAlignment.Center };
    private readonly bool isTextUnit;
    private int decimals = 4;
    private bool valueIsValid = false;
    private Brush channelBrush = Brushes.WhiteSmoke;

    public float CurrentValue { get; private set; }

    public ucValueBox(JobType job, ChannelViewType channel, LngDictionary dictionary, bool isTextUnit)
    {
      this.isTextUnit = isTextUnit;
      tbName.Text = channel.channelNameUser;
      tbUnit.Text = isTextUnit ? "" : dictionary.ExcludeTranslation(channel.channelUnitNameUser, channel.channelUnitName);
      tbValue.Text = "-";
      ToolTip = job.name + " / " + channel.unitNameUser;
      StackPanel panel = new StackPanel { Margin = new Thickness(4) };
      panel.Children.Add(tbName);
      panel.Children.Add(tbValue);
      panel.Children.Add(tbUnit);
      border.Child = panel;
      gdAll.Children.Add(border);
      Content = gdAll;
      InitOrRefreshBox(1, false, 0, false);
    }

    /// <summary>size scales the box (1 is the smallest); the gauge style draws a round face.</summary>
    public void InitOrRefreshBox(int size, bool gaugeMode, int boxStyle, bool multiSource)
    {
      int s = Math.Max(1, size);
      Width = 120 + 40 * (s - 1);
      Height = gaugeMode || boxStyle == (int)DigitalViewSettingsType.BoxStyleEnum.Gauges ? Width : 70 + 20 * (s - 1);
      border.CornerRadius = new CornerRadius(gaugeMode ? Width / 2 : 3);
      tbValue.FontSize = 18 + 6 * (s - 1);
      tbUnit.Visibility = multiSource || !isTextUnit ? Visibility.Visible : Visibility.Collapsed;
    }

    public void ChannelColor(Brush brush)
    {
      channelBrush = brush;
      border.Background = brush;
    }

    public void ValueDecimals(int digits)
    {
      decimals = digits;
    }

    public bool ValueIsValid
    {
      get { return valueIsValid; }
      set { valueIsValid = value; tbValue.Opacity = value ? 1 : 0.4; }
    }

    public void SetValue(float value)
    {
      CurrentValue = value;
      tbValue.Text = isTextUnit ? ((int)value).ToString(CultureInfo.CurrentCulture) : ConvertDouble.ToString(value, decimals);
    }

    public void ShowAlarm(bool on)
    {
      border.Background = on ? Brushes.Red : channelBrush;
    }

    /// <summary>Shows the alarm limits as the box's tool tip.</summary>
    public void AlarmSettings(AlarmSettingsType alarm)
    {
      string text = "";
      if (alarm.minAlarmEnabled) text += "min " + alarm.valueMin.ToString(CultureInfo.CurrentCulture) + " ";
      if (alarm.maxAlarmEnabled) text += "max " + alarm.valueMax.ToString(CultureInfo.CurrentCulture);
      border.ToolTip = text.Length > 0 ? text : null;
    }
  }
}
