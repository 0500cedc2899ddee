using System.Windows.Controls;

namespace Ralrarex.Plugins.Devices.MultiAdapter.Groups;

/// <summary>
/// Interaction logic for CommunicationModeView.xaml
/// </summary>
public partial class CommunicationModeView : UserControl
{
    public CommunicationModeView()
    {
        // Loads the XAML layout; without this call the view renders empty.
        InitializeComponent();
    }
}
