// Stand-in for dmslib (outside DMS code, not in the repo): the settings dialog of a view window: title,
// whether it shows, and the colour theme. On OK it updates the settings and asks the owning window
// to redraw through its public UpdateTitle and UpdateWindow.
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class Settings : Window
  {
    private readonly LDData ldData;
    private readonly TextBox tbTitle = new TextBox { Width = 200 };
    private readonly CheckBox chkShowTitle = new CheckBox();
    private readonly ComboBox cbTheme = new ComboBox { Width = 120 };

    public Settings(LDData ldData, LngDictionary dictionary)
    {
      this.ldData = ldData;
      DialogParts.NewDialog(this, dictionary.Translate("Settings"));
      tbTitle.Text = ldData.WindowTitle;
      chkShowTitle.IsChecked = ldData.showTitle;
      for (int i = 0; i < MyGlobals.ColorThemeCount; i++) cbTheme.Items.Add(dictionary.Translate("ColorTheme" + i));
      cbTheme.SelectedIndex = ldData.colorTheme;
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Title"), tbTitle));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("ShowTitle"), chkShowTitle));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("ColorTheme"), cbTheme));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private bool Accept()
    {
      ldData.WindowTitle = tbTitle.Text;
      ldData.showTitle = chkShowTitle.IsChecked == true;
      ldData.colorTheme = cbTheme.SelectedIndex < 0 ? 0 : cbTheme.SelectedIndex;
      DialogParts.CallOwner(Owner, "UpdateTitle");
      DialogParts.CallOwner(Owner, "UpdateWindow");
      return true;
    }
  }
}
