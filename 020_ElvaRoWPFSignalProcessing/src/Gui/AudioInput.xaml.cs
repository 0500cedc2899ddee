/*
 * Fills the combo box with the recording devices and uses the control's DataContext as the audio
 * input model. Whenever the DataContext changes, an AudioInput that was bound before has its input
 * switched off.
 */
using ElvaRo.WPF.SignalProcessing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
  /// <summary>
  /// Audio input UI control.
  /// </summary>
  public partial class AudioInput : UserControl
  {
    /// <summary>Constructs AudioInput.</summary>
    public AudioInput()
    {
      this.InitializeComponent();
      this.comboBoxRecordingDevices.ItemsSource = ElvaRo.WPF.SignalProcessing.AudioInput.GetRecordingDevices();
    }

    /// <summary>Gets or sets the input.</summary>
    [Browsable(true)]
    public ElvaRo.WPF.SignalProcessing.AudioInput Input
    {
      // Returns null when the DataContext is unset or is not an AudioInput.
      get => this.DataContext as ElvaRo.WPF.SignalProcessing.AudioInput;
      set => this.DataContext = value;
    }

    /// <summary>
    /// Both branches do the same thing: an old AudioInput context gets IsInputEnabled set to false,
    /// whatever the new value is. An old value that is not an AudioInput is ignored.
    /// </summary>
    private void userControlAI_DataContextChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      ElvaRo.WPF.SignalProcessing.AudioInput oldValue = e.OldValue as ElvaRo.WPF.SignalProcessing.AudioInput;
      if (e.NewValue is ElvaRo.WPF.SignalProcessing.AudioInput)
      {
        if (oldValue == null)
          return;
        oldValue.IsInputEnabled = false;
      }
      else
      {
        if (oldValue == null)
          return;
        oldValue.IsInputEnabled = false;
      }
    }
  }
}
