// Stand-in for dmslib (outside DMS code, not in the repo): the replay control window. Restart raises
// PLAY (also called Stop: the view reads again from the start), Pause raises PAUSE, Play raises
// CONTINUE (also called Start); the slider sets the speed.
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class Replay : Window
  {
    public enum Buttons
    {
      PLAY = 0,
      Stop = 0,
      PAUSE = 1,
      Pause = 1,
      CONTINUE = 2,
      Start = 2
    }

    public delegate void ButtonPressed(Buttons btn);
    public delegate void SpeedChanged(int speed);
    public delegate void WindowClosing();

    public event ButtonPressed buttonPressed;
    public event SpeedChanged speedChanged;
    public event WindowClosing windowClosing;

    public Replay(double top, double left)
    {
      Title = "Replay";
      Top = top;
      Left = left;
      Width = 300;
      SizeToContent = SizeToContent.Height;
      WindowStartupLocation = WindowStartupLocation.Manual;
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
      buttons.Children.Add(NewButton("|<", Buttons.PLAY));
      buttons.Children.Add(NewButton("||", Buttons.PAUSE));
      buttons.Children.Add(NewButton(">", Buttons.CONTINUE));
      Slider speed = new Slider { Minimum = 10, Maximum = 1000, Value = 30 };
      speed.ValueChanged += (s, e) => speedChanged?.Invoke((int)e.NewValue);
      panel.Children.Add(buttons);
      panel.Children.Add(speed);
      Content = panel;
      Closing += (s, e) => windowClosing?.Invoke();
    }

    private Button NewButton(string text, Buttons id)
    {
      Button b = new Button { Content = text, Width = 40, Margin = new Thickness(3) };
      b.Click += (s, e) => buttonPressed?.Invoke(id);
      return b;
    }
  }
}
