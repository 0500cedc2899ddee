/*
 * Holds label texts, a threshold and a scale factor for one statistics tool; Clone copies all five
 * fields into a new instance.
 */
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting.Internal
{
  internal class StatisticsToolOption
  {
    public string Text = "";
    public string MinText = "MIN";
    public string MaxText = "MAX";
    public double Threshold = double.MinValue;
    public double Factor = 1;

    public StatisticsToolOption()
    {
      Reset();
    }

    /// <summary>
    /// Restores only Threshold and Factor; Text, MinText and MaxText keep their current values.
    /// </summary>
    public void Reset()
    {
      Threshold = double.MinValue;
      Factor = 1;
    }

    internal StatisticsToolOption Clone()
    {
      return new StatisticsToolOption()
      {
        Text = Text,
        Threshold = Threshold,
        MinText = MinText,
        MaxText = MaxText,
        Factor = Factor
      };
    }
  }
}
