using System.Windows;

namespace DMS
{
  /// <summary>
  /// The DMS main window, reduced to what its dialogs read: the one instance and its DMS
  /// configuration.
  /// </summary>
  public partial class MainWindow : Window
  {
    public static MainWindow Instance = null;

    public dmslib.MainData mainData = null;

    public MainWindow(dmslib.MainData mainData)
    {
      Instance = this;
      this.mainData = mainData;
      InitializeComponent();
    }
  }
}
