/*
 * User control that works as a clickable button: a transparent rectangle overlay catches the
 * mouse, dims when pressed, and raises Click only when the release follows a press on it.
 * Write-only properties and ButtonColor set the look by swapping styles and brushes taken from the
 * control's resources.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media;

namespace DMS
{
  /// <summary>
  /// Logica di interazione per DMSButton.xaml
  /// </summary>
  public partial class DMSButton : UserControl
  {
    public delegate void buttonClick(DMSButton sender);

    public event buttonClick Click;


    public DMSButton()
    {
      InitializeComponent();

      // Subscribing an empty handler keeps Click non-null, so Rectangle_MouseUp can raise it even
      // when no outside code listens.
      Click += _DMSButton_btnClick;

    }

    public int Size
    {
      set
      {
        // Values 0, 1 and 2 pick the matching style pair; any other value, such as -1 or 5, falls
        // back to the first pair.
        switch (value)
        {
          case 0:
            this.brButton.Style = this.FindResource("BorderStyle1") as Style;
            this.tbText.Style = this.FindResource("TextBoxStyle1") as Style;
            break;
          case 1:
            this.brButton.Style = this.FindResource("BorderStyle2") as Style;
            this.tbText.Style = this.FindResource("TextBoxStyle2") as Style;
            break;
          case 2:
            this.brButton.Style = this.FindResource("BorderStyle3") as Style;
            this.tbText.Style = this.FindResource("TextBoxStyle3") as Style;
            break;
          default:
            this.brButton.Style = this.FindResource("BorderStyle1") as Style;
            this.tbText.Style = this.FindResource("TextBoxStyle1") as Style;
            break;
        }
      }
    }

    public Brush ButtonBackground
    {
      set
      {
        brButton.Background = value;
      }
    }

    public Brush ButtonForeground
    {
      set
      {
        tbText.Foreground= value;
      }
    }

    public void ButtonColor(int colorTheme, int color)
    {
      // Every colorTheme value takes the same branch, so only color matters: 1 selects the
      // shortcut gradient and any other value the standard button gradient.
      switch (colorTheme)
      {
        case 1:
        default:
          switch (color)
          {
            case 1:
              brButton.Background = this.FindResource("BorderBackgroundShortcut") as LinearGradientBrush;
              break;
            default:
              brButton.Background = this.FindResource("BorderBackgroundButton") as LinearGradientBrush;
              break;
          }
          break;
      }
    }


    public string Text
    {
      set
      {
        tbText.Text = value;
      }
    }



    private void Rectangle_MouseUp(object sender, MouseButtonEventArgs e)
    {

      Rectangle rct = sender as Rectangle;
      // Disabling the overlay before raising Click blocks a second click until the background task
      // re-enables it about one second later, back on the UI thread through the Dispatcher.
      rct.Opacity = 0.01;
      rct.IsEnabled = false;
      Click(this);

      Task t = new Task(() =>
      {
        Thread.Sleep(1000);
        this.Dispatcher.Invoke(() =>
        {
          rct.IsEnabled = true;
        });
      });
      t.Start();
    }

    private void _DMSButton_btnClick(DMSButton sender)
    {

    }

    private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
    {

      Rectangle rct = sender as Rectangle;
      rct.Opacity = 0.4;
    }

    private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
    {

      Rectangle rct = sender as Rectangle;
      rct.Opacity = 0.01;
    }

    private void Rectangle_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {

      Rectangle rct = sender as Rectangle;
      // A press sets opacity to 0.4 and leaving resets it, so a release without a press on this
      // rectangle, or after the pointer left, is marked handled and never reaches MouseUp.
      if (rct.Opacity != 0.4)
        e.Handled = true;

    }
  }
}
