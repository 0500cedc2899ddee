/*
 * Window that builds a license request file: it prefills company and username from an existing
 * license file, limits the length of each box, and on save asks for a destination through a save
 * dialog, writes the file and closes.
 */
using dct;
using dmslib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;


namespace DMS
{
  /// <summary>
  /// Logica di interazione per buyLicense.xaml
  /// </summary>
  public partial class BuyLicense : Window
  {
    private string mainDirectory = "";

    public BuyLicense(string mainDirectory)
    {
      InitializeComponent();
      this.mainDirectory = mainDirectory;
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The path joins the main directory, the configuration folder and the license filename from
      // the main window's data; with no file there the boxes stay empty.
      string filename = System.IO.Path.Combine(mainDirectory, Globals.configFolder, MainWindow.Instance.mainData.licenseFilename);
      LIF lif = new LIF();
      if (System.IO.File.Exists(filename))
      {
        LIF.DataType data = lif.Read(filename);
        tbCompany.Text = data.Company;
        tbUsername.Text = data.Username;
      }
    }
    private void CreateLicenseRequestFile(string company, string username)
    {
      LIF lif = new LIF();
      System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
      // The default name joins the entered values, so company X and user Y give License_X_Y.lic.
      dlg.FileName = "License_" + company + "_" + username + ".lic";
      dlg.DefaultExt = ".lic"; // Required file extension 
      dlg.Filter = "Text documents (.lic)|*.lic"; // Optional file extensions

      // Show save file dialog box
      System.Windows.Forms.DialogResult result = dlg.ShowDialog();

      // Process save file dialog box results
      if (result == System.Windows.Forms.DialogResult.OK)
      {
        // Save document
        lif.Create("", dlg.FileName, company, username);
      }
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void tb_KeyDown(object sender, KeyEventArgs e)
    {
      TextBox tb = sender as TextBox;
      // At 50 or more characters every key press in the box is marked handled.
      if (tb.Text.Length >= 50)
        e.Handled = true;
    }

    private void btnSaveFile_Click(object sender, RoutedEventArgs e)
    {
      CreateLicenseRequestFile(tbCompany.Text, tbUsername.Text);

      // The window closes whether the dialog was confirmed or cancelled.
      this.Close();
    }
  }
}
