using System.Windows;
using System.Windows.Controls;

namespace DMS
{
  /// <summary>
  /// Logica di interazione per closeSymbol.xaml
  /// </summary>
  public partial class CloseSymbol : UserControl
  {
    /// <summary>
    /// The Transparent fill makes the whole area take mouse hits.
    /// </summary>
    public CloseSymbol()
    {
      InitializeComponent();
    }
  }
}
