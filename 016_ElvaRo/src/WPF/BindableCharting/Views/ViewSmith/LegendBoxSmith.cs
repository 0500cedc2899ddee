namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
  using System;
  using System.ComponentModel;
  using System.Windows;

  using ElvaRo.WPF.BindableCharting;
  using ElvaRo.WPF.BindableCharting.TypeConverters;
  using ElvaRo.WPF.BindableCharting.SeriesPolar;
  using ElvaRo.WPF.BindableCharting.SeriesSmith;
  using ElvaRo.Common.InternalExtensions;
  using ElvaRo.Common.InternalEnums;
  using ElvaRo.WPF.BindableCharting.Views.ViewRound;

  /// <summary>
  /// LegendBox shows the series names and line/point styles in a box.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("LegendBox shows the series names and line/point styles in a box.")]
  public class LegendBoxSmith : LegendBoxRound
  {
    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner"></param>
    public LegendBoxSmith(IChartNode owner)
      : base(owner)
    {
      // Both constructors end in Construct so any shared setup is in one place.
      Construct();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public LegendBoxSmith()
      : base()
    {
      Construct();
    }

    /// <summary>
    /// Empty; the base class does all construction.
    /// </summary>
    private void Construct()
    {
    }

    /// <summary>
    /// Dispose all unmanaged data.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
    #endregion

    /// <summary>
    /// Converts to string.
    /// </summary>
    public override string ToString()
    {
      // Empty text, so nothing is shown when a property grid or designer displays this object.
      return "";
    }
  }
}
