using ElvaRo.WPF.SignalProcessing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
  /// <summary>
  /// Audio output UI control.
  /// </summary>
  public partial class AudioOutput : UserControl
  {
    /// <summary>Constructs AudioOutput.</summary>
    public AudioOutput()
    {
      this.InitializeComponent();
      this.comboBoxPlaybackDevices.ItemsSource = ElvaRo.WPF.SignalProcessing.AudioOutput.GetPlaybackDevices();
      this.sliderBalance.ValueChanged += sliderBalance_ValueChanged;
      this.sliderBalance.SmallChange = 1.0;
      this.sliderBalance.LargeChange = 10.0;
    }

    /// <summary>Gets or sets the output.</summary>
    [Browsable(true)]
    public ElvaRo.WPF.SignalProcessing.AudioOutput Output
    {
      // gridBase inherits the control's DataContext unless the setter has given it one of its own.
      get => this.gridBase.DataContext as ElvaRo.WPF.SignalProcessing.AudioOutput;
      set => this.gridBase.DataContext = value;
    }

    private void sliderBalance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      // Values in [-10, 10] snap to centre unless left Shift is held, e.g. a drag to 7 becomes 0
      // and 12 stays. Setting 0 again raises no further change.
      if (Keyboard.IsKeyDown(Key.LeftShift) || sliderBalance.Value < -10.0 || sliderBalance.Value > 10.0)
        return;
      this.sliderBalance.Value = 0.0;
    }

    private void viewUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // The control's context is the data source; it is handed on to the output component
      // that the grid shows, once Output has been set.
      if (this.Output != null)
        this.Output.DataContext = e.NewValue;
    }
  }
}
