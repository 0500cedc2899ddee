// Stand-in for dmslib (outside DMS code, not in the repo): the dialog for the surface and wellbore volumes of
// a well and their units. It edits the OldWellParameters that it is given.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class EnterWellParameters : Window
  {
    private readonly WellParameters.OldWellParameters wellParameters;
    private readonly TextBox tbSurface = new TextBox { Width = 100 };
    private readonly TextBox tbWellbore = new TextBox { Width = 100 };
    private readonly ComboBox cbSurfaceUnit = new ComboBox { Width = 80, IsEditable = true };
    private readonly ComboBox cbWellboreUnit = new ComboBox { Width = 80, IsEditable = true };

    public EnterWellParameters(UnitConverter unitConverter, LngDictionary dictionary, WellParameters.OldWellParameters wellParameters)
    {
      this.wellParameters = wellParameters ?? new WellParameters.OldWellParameters();
      DialogParts.NewDialog(this, dictionary.Translate("WellParameters"));
      foreach (string unit in unitConverter.Units.Select(u => u.name))
      {
        cbSurfaceUnit.Items.Add(unit);
        cbWellboreUnit.Items.Add(unit);
      }
      tbSurface.Text = this.wellParameters.SurfaceVolume.ToString();
      tbWellbore.Text = this.wellParameters.WellboreVolume.ToString();
      cbSurfaceUnit.Text = this.wellParameters.SurfaceVolumeUnit;
      cbWellboreUnit.Text = this.wellParameters.WellboreVolumeUnit;
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row(dictionary.Translate("SurfaceVolume"), Pair(tbSurface, cbSurfaceUnit)));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("WellboreVolume"), Pair(tbWellbore, cbWellboreUnit)));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private static StackPanel Pair(UIElement a, UIElement b)
    {
      StackPanel p = new StackPanel { Orientation = Orientation.Horizontal };
      p.Children.Add(a);
      p.Children.Add(b);
      return p;
    }

    private bool Accept()
    {
      if (!ConvertDouble.TryConvertToDouble(tbSurface.Text, out double surface) || !ConvertDouble.TryConvertToDouble(tbWellbore.Text, out double wellbore)) return false;
      if (surface < 0 || wellbore <= 0) return false;
      wellParameters.SurfaceVolume = surface;
      wellParameters.WellboreVolume = wellbore;
      wellParameters.SurfaceVolumeUnit = cbSurfaceUnit.Text;
      wellParameters.WellboreVolumeUnit = cbWellboreUnit.Text;
      return true;
    }

    public bool ShowWindow()
    {
      return ShowDialog() == true;
    }
  }
}
