/*
 * Defines the event arguments for the change raised before a Smith chart pan.
 */
namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
  using System.Windows.Controls;
  using System.Windows;
  using ElvaRo.WPF.Charting;

  public class BeforePanningSmithEventArgs : ViewRound.BeforePropChangeEventArgs<PointSmith>
  {
  }

}
